/*
 * Reads one language entry from the file in this order: a type byte, an ASCII Windows name, an
 * image index, the display name, an optional image, and a count-prefixed list of font scheme
 * values. Create sets a syntax error on the file when reading fails.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Images;

namespace LseWin.LSE.TextList
{
	class LasalLanguageInfo : ILasalLanguageInfo
	{
		public string Name { get; set; }
		public string WinName { get; set; }
		public ILasalImage Image { get; set; }
		public uint[] FontSchemeInfo { get; set; }

		private bool Read(LseFile file)
		{
			if (file.GetState())
			{
				byte t_city;
				file.Read08(out t_city);
				uint size;
				file.Read32(out size);
				string win_name;
				file.ReadASCII(out win_name, size);
				WinName = win_name;
				uint imaindex;
				file.Read32(out imaindex);
				file.Read32(out size);
				// A type byte of 2 reads the display name as Unicode; any other value reads it as
				// ASCII. The Windows name is read as ASCII in both cases.
				if (t_city == 2)
				{
					file.ReadUNI(out win_name, size);
				}
				else
				{
					file.ReadASCII(out win_name, size);
				}
				Name = win_name;

				// The same byte is reused as the image-present flag.
				t_city = 0;
				file.Read08(out t_city);
				if (t_city != 0)
				{
					Image = LasalImage.Create(file);
					if (Image != null)
					{
						// The image is labelled "@_" plus the index read earlier: index 3 gives
						// "@_3".
						Image.SetLabelOfMember("@_" + imaindex.ToString());
					}
				}
				uint count;
				file.Read32(out count);
				FontSchemeInfo = null;
				// A count of 0 leaves FontSchemeInfo null, not an empty array.
				if (count > 0)
				{
					FontSchemeInfo = new uint[count];
					for (uint i = 0; i < count; i++)
					{
						file.Read32(out FontSchemeInfo[i]);
					}
				}
			}
			return file.GetState();
		}

		public static LasalLanguageInfo Create(LseFile file)
		{
			if (file.GetState())
			{
				var llist = new LasalLanguageInfo();
				if (llist.Read(file))
				{
					return llist;
				}
			}
			// Reached both when the file was already in error and when the read fails.
			file.SetError(LseFile.ErrorState.FileSyntaxError);
			return null;
		}
	}
}
