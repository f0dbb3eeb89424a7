namespace LseWin.LSE.Miscellaneous
{
    /// <summary>
    /// Block of fixed-width ASCII texts (the group labels of the variable file), laid out as for
    /// LseFile.Skip_TEXTBUFFER. Nothing reads the texts, so Read passes over the block.
    /// </summary>
    internal class LasalMemString
    {
        public bool Read(LseFile file)
        {
            return file.Skip_TEXTBUFFER();
        }
    }
}
