/*
 * Holds a pair of functions read from a file, one for the positive edge and one for the negative
 * edge. Create returns null unless the read succeeds and at least one of the two is present. Call
 * dispatches on the edge flag, and Overload forwards to both functions.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Picture;

namespace LseWin.LSE.Properties
{
	public class LseFunctPosNeg : ILseFunctPosNeg
	{
		private ILseFunct funct_pos;
		private ILseFunct funct_neg;

		public LseFunctPosNeg()
		{
			funct_pos = null;
			funct_neg = null;
		}

		/// <summary>
		/// Each non-null function is deep-copied, so the copy has its own function objects.
		/// </summary>
		protected LseFunctPosNeg(LseFunctPosNeg src)
		{
			funct_pos = null;
			funct_neg = null;
			if (src.funct_pos != null)
			{
				funct_pos = src.funct_pos.DeepCopy();
			}
			if (src.funct_neg != null)
			{
				funct_neg = src.funct_neg.DeepCopy();
			}
		}

		public ILseFunctPosNeg DeepCopy()
		{
			return new LseFunctPosNeg(this);
		}

		private bool Read(LseFile file)
		{
			if (file.GetState())
			{
				// The positive function is read before the negative one, matching the file layout.
				funct_pos = LseFunct.Create(file);
				funct_neg = LseFunct.Create(file);
			}
			return file.GetState();
		}

		private bool IsValid()
		{
			if (funct_neg != null || funct_pos != null)
			{
				return true;
			}
			return false;
		}

		static public LseFunctPosNeg Create(LseFile file)
		{
			var structure = new LseFunctPosNeg();
			if (structure.Read(file))
			{
				if (file.GetState() && structure.IsValid())
				{
					return structure;
				}
			}
			return null;
		}

		public ILseFunct Get(bool edge)
		{
			// false selects the negative-edge function and true the positive one.
			if (edge == false)
			{
				return funct_neg;
			}
			return funct_pos;
		}

		public bool Call(bool edge, ILasalProject main, ILasalPicture picture)
		{
			var fun = Get(edge);
			if (fun != null)
			{
				fun.Call(main, picture);
				// true only means a function existed and was called; it says nothing of what the
				// call did.
				return true;
			}
			return false;
		}

		public bool Overload(uint loader, ILasalProject main)
		{
			bool overload = false;
			// If the loader variable number is not valid, nothing is overloaded and false is
			// returned.
			if (main.VariableList.IsVarNoValid(loader))
			{
				// Both functions are overloaded even if the first already succeeded; the result is
				// true if either did.
				if (funct_pos != null)
				{
					if (funct_pos.Overload(loader, main))
					{
						overload = true;
					}
				}
				if (funct_neg != null)
				{
					if (funct_neg.Overload(loader, main))
					{
						overload = true;
					}
				}
			}
			return overload;
		}
	}
}
