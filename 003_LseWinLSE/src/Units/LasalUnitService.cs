/*
 * Gives access to the project's unit list through the IArbitraryList interface. Results are cast
 * to ILasalUnit and arguments to IListMember. Formula reads and writes go to the unit list's
 * Formula object.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Units
{
    class LasalUnitService : ILasalUnitService
    {

        private ILasalProject project;

        public LasalUnitService(ILasalProject main)
        {
            this.project = main;
        }

        // Get ////////////////////////////////////////////////////////////////

        public ILasalUnit Get(uint index)
        {
            // The as cast gives null for an entry that is not an ILasalUnit.
            return ((IArbitraryList)this.project.UnitList).Get(index) as ILasalUnit;
        }


        public ILasalUnit Get(string label)
        {
            return ((IArbitraryList)this.project.UnitList).Get(label) as ILasalUnit;
        }


        public uint GetIndex(string label)
        {
            return ((IArbitraryList)this.project.UnitList).GetIndex(label);
        }



        public string GetLabel(uint index)
        {
            return ((IArbitraryList)this.project.UnitList).GetLabel(index);
        }


        public uint GetAmount()
        {
            return ((IArbitraryList)this.project.UnitList).GetAmount();
        }



        // XChange ////////////////////////////////////////////////////////////

        public bool XChange(uint index, ILasalUnit src)
        {
            // The direct cast to IListMember throws InvalidCastException for a non-null unit that
            // does not implement it.
            return ((IArbitraryList)this.project.UnitList).XChange(index, (IListMember)src);
        }

        public bool XChange(string label, ILasalUnit src)
        {
            return ((IArbitraryList)this.project.UnitList).XChange(label, (IListMember)src);
        }


        public bool Add(ILasalUnit src)
        {
            return ((IArbitraryList)this.project.UnitList).Add((IListMember)src);
        }


        // formula ////////////////////////////////////////////////////////////

        public bool SetFormula(uint index, FormulaDelegate pmeth)
        {
            // index here is a formula number, not a unit index; the formula table's own range
            // check decides the result.
            return this.project.UnitList.Formula.SetFormulaDelegate(index, pmeth);
        }


        public FormulaDelegate GetFormula(uint index)
        {
            return this.project.UnitList.Formula.GetFormulaDelegate(index);
        }

    } //class LasalUnitService
} //namespace
