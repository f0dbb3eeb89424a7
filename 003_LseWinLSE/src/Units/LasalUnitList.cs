/*
 * Loads the unit table from a project file: a 16-bit count, that many units and then a label list,
 * or a 9-byte skip when the count is 0.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
namespace LseWin.LSE.Units
{
	class LasalUnitList : ArbitraryList, ILasalUnitList
	{
		public ILasalFormula Formula
		{
			get;
			set;
		}

		internal LasalUnitList(ILasalProject main)
			: base(main)
		{
			Formula = new LasalFormula(main);
		}

		internal bool Read(LseFile file)
		{
			ushort hLaenge;
			if (file.Read16(out hLaenge))
			{
				mem_element = new ILasalUnit[hLaenge];
				if (hLaenge > 0)
				{
					for (uint x = 0; x < hLaenge; x++)
					{
						var elem = new LasalUnit(project);
						elem.Read(file);

						mem_element[x] = elem;
					}

					ReadLabelList(file);
				}
				else
				{
					file.Skip(9);
				}
			}

			// Only a good file state leads to MakeTable; otherwise the list is disposed.
			if (file.GetState())
			{
				MakeTable();
				return true;
			}

			Dispose();
			return false;
		}

	}
}
