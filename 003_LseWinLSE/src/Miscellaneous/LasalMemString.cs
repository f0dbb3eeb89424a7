using System;

namespace LseWin.LSE.Miscellaneous
{
    /// <summary>
    /// Block of fixed-width ASCII texts (the group labels of the variable file). Layout as for
    /// LseFile.Skip_TEXTBUFFER: a byte width w, a 32-bit value not used here, a 32-bit count n,
    /// then n fields of w bytes, each ending at its first zero.
    /// </summary>
    internal class LasalMemString
    {
        private string[] mem_text;

        public LasalMemString()
        {
            mem_text = null;
        }

        public bool Read(LseFile file)
        {
            byte width;
            uint unused, n;
            mem_text = null;
            if (file.Read08(out width) && file.Read32(out unused) && file.Read32(out n) && file.CheckRead(n * width))
            {
                string[] texts = new string[n];
                for (uint i = 0; i < n; i++)
                {
                    byte[] field;
                    file.Read(out field, width);
                    int len = Array.IndexOf(field, (byte)0);
                    if (len < 0)
                    {
                        len = field.Length;
                    }
                    char[] chr = new char[len];
                    for (int c = 0; c < len; c++)
                    {
                        chr[c] = (char)field[c];
                    }
                    texts[i] = new string(chr);
                }
                mem_text = texts;
                return file.GetState();
            }
            file.SetError(LseFile.ErrorState.FileSyntaxError);
            return false;
        }
    }
}
