/*
 * Reads a block of text lines from an LSE file and serves them by index. Create returns an
 * instance only when the read succeeds. Otherwise it disposes the instance, marks the file with a
 * syntax error and returns null. Get returns null for indexes past the end.
 */
using System.Collections.Generic;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.TextList
{
    internal class LasalTextList
    {
        private List<string> memText;
        public LasalTextList()
        {
            this.memText = null;
        }

        public void Dispose()
        {
            if (this.memText != null)
            {
                this.memText.Clear();
                this.memText = null;
            }
        }

		/// <summary>
		/// Header: a line-end mode byte, a 32-bit line count and a 32-bit reserved value that is
		/// not used. Mode 2 reads Unicode lines, mode 1 reads ASCII lines, and any other mode sets
		/// a syntax error.
		/// </summary>
		private bool Read(LseFile file)
		{
			if (file.GetState())
			{
			    byte lineend;
				file.Read08(out lineend);
			    uint amount;
				file.Read32(out amount);
			    uint reserve;
				file.Read32(out reserve);
				memText = new List<string>((int)amount);
			    string temp;
				if (lineend == 2)
				{
					for (uint i = 0; i < amount; i++)
					{
						file.ReadUNI_Linefeed(out temp);
						memText.Add(temp);
					}
				}
				else if (lineend == 1)
				{
					for (uint i = 0; i < amount; i++)
					{
						file.ReadASCII_Linefeed(out temp);
						memText.Add(temp);
					}
				}
				else
					file.SetError(LseFile.ErrorState.FileSyntaxError);
				if (file.GetState())
					return true;
			}
			return false;
		}

		public static LasalTextList Create(LseFile file)
		{
			if (file.GetState())
			{
                LasalTextList m = new LasalTextList();
				if (m.Read(file) && file.GetState())
					return m;
				m.Dispose();
			}
			file.SetError(LseFile.ErrorState.FileSyntaxError);
			return null;
		}

		/// <summary>
		/// Needs a list from a successful Create; after Dispose memText is null.
		/// </summary>
		public uint GetAmount()
		{
			return (uint)memText.Count;
		}

		public string Get(uint index)
		{
			if (memText != null && index < memText.Count)
			{
				return (memText[(int)index]);
			}
			return null;
		}
	}
}
