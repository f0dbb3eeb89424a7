/*
 * Describes a measuring unit read from the project file: variables giving digit count, decimal
 * places and a scale parameter, a formula code, a fixed-decimal flag, a unit text and, from
 * compiler version 60, a leading-zero setting. Recalculate converts a value in either direction,
 * through a formula delegate from the project's unit list if one exists, otherwise by built-in
 * multiply or divide by the parameter variable plus a power-of-ten shift for integer values.
 * ToString formats through the project library. Variable values are read again from the variable
 * list on every call.
 */
using System;
using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Units
{
  public class LasalUnit : ILasalUnit, IListMember, System.IDisposable
  {
    #region Members
    private ILasalProject project;
    #endregion

    #region Properties
    public IVarLabel Digits { get; private set; }
    public IVarLabel PosDecpt { get; private set; }

    public Double DigitsValue 
    {
      get
      {
        Double lValue = 0.0;
        if (Digits != null)
          project.VariableList.GetValue(out lValue, Digits, true);
        // Negative values, zero and NaN all give 0, since !(x > 0.0) is true for NaN.
        if (!(lValue > 0.0))
          return 0.0;
        return lValue;
      }
    }

    public Double PosDecptValue
    {
      get
      {
        Double lValue = 0.0;
        if (PosDecpt != null)
          project.VariableList.GetValue(out lValue, PosDecpt, true);
        if (!(lValue > 0.0))
          return 0.0;
        return lValue;
      }
    }

    public IVarLabel Parameter { get; private set; }
    public UInt16    Formula { get; private set; }
    public Boolean   FixDecpt { get; private set; }
    public IAnyPara  UnitText { get; private set; }

    public string Label { get; private set; }
    public DefTrueFalse LeadingZero { get; private set; }
    #endregion Properties

    #region Member functions
    #region ListMember functions
    public int GetCrcOfMember() { return Label.GetHashCode(); }

    public string GetLabelOfMember() { return Label; }

    public void SetLabelOfMember(string name) { Label = name; }
    #endregion ListMember

    #region IDisposable
    public void Dispose() { }
    #endregion IDisposable

    internal LasalUnit(ILasalProject main)
    {
      project = main;
      Formula = (UInt16)UnitType.UT_NONE;
      FixDecpt = true;
      LeadingZero = DefTrueFalse.DEFAULT;
    }

    /// <summary>
    /// Fields are read strictly in file order; the leading-zero byte exists only for compiler
    /// version 60 and above.
    /// </summary>
    internal Boolean Read(LseWin.LSE.Miscellaneous.LseFile file)
    {
      Digits = VarLabel.Create(file);
      PosDecpt = VarLabel.Create(file);
      Byte tFormula;
      file.Read08(out tFormula);
      Formula = tFormula;
      Parameter = VarLabel.Create(file);
      file.Read08(out tFormula);
      // Any nonzero byte counts as true.
      FixDecpt = tFormula == 0 ? false : true;
      UnitText = AnyPara.Create(file);
      if (file.CompilerVersion >= 60)
      {
        file.Read08(out tFormula);
        // Masked value 0 gives DEFAULT, exactly UTA_LZ_TRUE gives TRUE, any other masked value
        // gives FALSE; older files keep the DEFAULT set in the constructor.
        switch (tFormula & (Byte)UnitTypeAttr.UTA_LZ_MASK)
        {
          case 0: LeadingZero = DefTrueFalse.DEFAULT; break;
          case (Byte)UnitTypeAttr.UTA_LZ_TRUE: LeadingZero = DefTrueFalse.TRUE; break;
          default: LeadingZero = DefTrueFalse.FALSE; break;
        }
      }
      return file.GetState();
    }

    public string GetText()
    {
      if (UnitText != null) return project.TextPool.Get(UnitText);
      return null;
    }

    public string GetText(UInt32 languageid)
    {
      if (UnitText != null) return project.TextPool.Get(UnitText, languageid);
      return null;
    }

    #region Command Exec
    /// <summary>
    /// direction true divides by the parameter's value and false multiplies; a missing or
    /// unreadable parameter, or a zero scale when dividing, returns false with value untouched.
    /// </summary>
    private Boolean Division(ref Double value, Boolean direction)
    {
      Double lScale;
      if ((Parameter != null) && (project.VariableList.GetValue(out lScale, Parameter, true)))
      {
        if (direction)
        {
          if (lScale == 0.0)
            return false;
          value = value / lScale;
        }
        else 
        {
          value = value * lScale;
        }
        return true;
      }
      return false;
    }

    public Boolean Recalculate(ref Double value, Boolean direction, Boolean is_float)
    {
      ILasalFormula lFormula = project.UnitList.Formula;
      if (lFormula != null)
      {
        // A delegate registered for this formula code replaces all built-in handling, including
        // the decimal shift below.
        FormulaDelegate lFDeleg = lFormula.GetFormulaDelegate(Formula);
        if (lFDeleg != null)
          return lFDeleg(ref value, direction, this);
        // Codes above UT_DIV without a delegate skip scaling but still get the decimal shift;
        // codes up to UT_DIV other than UT_MULT and UT_DIV also skip scaling.
        if (Formula <= (UInt16)UnitType.UT_DIV) 
        {
          switch (Formula)
          {
            // UT_MULT passes the inverted direction, so direction true multiplies by the scale and
            // false divides.
            case (UInt16)UnitType.UT_MULT: { if (Division(ref value, !direction) == false) return false; } break;
            case (UInt16)UnitType.UT_DIV: { if (Division(ref value, direction) == false) return false; } break;
          }
        }
        // Example: PosDecpt 2 with direction true turns 1234 into 12.34, and direction false turns
        // 12.34 back into 1234; a fractional PosDecpt such as 2.7 is truncated to 2.
        if (!is_float) 
        {
          double lPosDecpt = 0.0;
          if (PosDecpt != null)
            project.VariableList.GetValue(out lPosDecpt, PosDecpt, true);
          if (lPosDecpt > 0.0) 
          {
            UInt32 lDivisor = (UInt32)lPosDecpt;
            UInt32 lDivMulti = 1;
            switch (lDivisor)
            {
              case 1: lDivMulti = 10; break;
              case 2: lDivMulti = 100; break;
              case 3: lDivMulti = 1000; break;
              default:
                {
                  lDivMulti = 1;
                  // Larger counts build the power by repeated multiplication, for example 4 gives
                  // 10000.
                  while (lDivisor > 0) { lDivMulti *= 10; lDivisor--; }
                }
                break;
            }  
            if (direction)
              value = value / (Double)lDivMulti;
            else 
              value = value * (Double)lDivMulti;
          }
        }
        return true;
      }
      // Without a formula object in the unit list nothing is converted and value is left
      // unchanged.
      return false;
    }
    #endregion

    public string ToString(Double physical_value, Boolean leading_zero)
    {
      UInt32 decpt = 0;
      // Defaults are 11 digits and 0 decimals when the variables are missing or unreadable; a
      // readable digit count of zero or less becomes 1 and a decimal count of zero or less becomes
      // 0.
      UInt32 digits = 11;
      Double lValue;
      if ((PosDecpt != null) && (project.VariableList.GetValue(out lValue, PosDecpt, true, true)))
        decpt = lValue > 0.0 ? (UInt32)lValue : 0;
      if ((Digits != null) && (project.VariableList.GetValue(out lValue, Digits, true)))
        digits = lValue > 0.0 ? (UInt32)lValue : 1;
      return project.Library.FormatValue(physical_value, digits, decpt, leading_zero, FixDecpt);
    }
    #endregion
  }     
}
