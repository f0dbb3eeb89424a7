using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.FontList
{
    /// <summary>
    /// The project's soft fonts. Payload of the list file: a 16-bit count, per font a 13-byte
    /// ASCII font file name (relative to the project path) and 32-bit style bits
    /// (LasalFontAttrib), then the label list. A font is keyed by its label, so the fonts are
    /// made once the labels are read.
    /// </summary>
    internal class LasalFontList : ArbitraryList, ILasalFontList
    {
        public LasalFontList(ILasalProject main) : base(main)
        {
        }

        private bool Read(LseFile file, string projectPath)
        {
            ushort amount;
            if (file.Read16(out amount))
            {
                string[] ne = new string[amount];
                uint[] attrib = new uint[amount];
                mem_element = new IListMember[amount];
                for (ushort i = 0; i < amount; i++)
                {
                    file.ReadASCII(out ne[i], 13);
                    file.Read32(out attrib[i]);
                    mem_element[i] = new LasalFont(project, null);
                }
                if (ReadLabelList(file))
                {
                    for (ushort i = 0; i < amount; i++)
                    {
                        string label = mem_element[i].GetLabelOfMember();
                        mem_element[i] = LasalFont.Create(project, projectPath, (ne[i] != null && ne[i].Length > 0) ? ne[i] : null, attrib[i], label);
                    }
                }
            }
            return file.GetState();
        }

        public bool ReadFile(ref uint filecrc, string projectPath, string dpne)
        {
            LseFile file = new LseFile(project);
            file.OpenLse(dpne);
            filecrc = file.LseCrc32;

            bool retval = Read(file, projectPath);
            file.Close();

            if (retval)
            {
                MakeTable();
                return true;
            }
            Dispose();
            return false;
        }
    }
}
