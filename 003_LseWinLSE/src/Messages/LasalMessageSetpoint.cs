/*
 * Message describing a setpoint change of a named variable on a station. Its text appends the
 * station, the name, the new value, the old value in parentheses and the unit in brackets to the
 * base timestamp, e.g. "... 3:speed=12.5 (10) [rpm]".
 */
namespace LseWin.LSE.Messages
{
  using LseWin.LSE.Project;
  using LseWin.LSE.Properties;

  internal class LasalMessageSetpoint : LasalMessageBase
  {
    private string varname;
    private uint station;
    private object oldval;
    private object newval;

    public LasalMessageSetpoint(string varname, uint station, object oldval, object newval)
      :base(LasalMessageType.Setpoint)
    {
      this.varname = varname;
      this.station = station;
      this.oldval = oldval;
      this.newval = newval;
    }

    /// <summary>
    /// A double is formatted with the format of variable varno, falling back to ToString when the
    /// library returns null; a string passes through, and any other type shows as "???".
    /// </summary>
    private string Format(ILasalProject main, object value, uint varno)
    {
      if (value is double)
      {
        double val = (double)value;
        string txt = main.Library.FormatValue(val, new VarLabel(VarLabelIma.VarNo, (double)varno));
        if( txt == null )
          txt = value.ToString();
        return txt;
      }
      else if (value is string)
      {
        string txt = (string)value;
        if (txt == null)
          return "";
        return txt;
      }
      return "???";
    }

    public override string GetText(ILasalProject main)
    {
      uint varno;
      main.VariableList.GetVarNo(out varno, varname, station);
      
      string newstr = Format(main, newval, varno);
      string oldstr = Format(main, oldval, varno);
      string unitstr = main.VariableList.GetUnitText(varno);

      string stationstr = station.ToString();
      // uint.MaxValue stands for the local station.
      if (station == uint.MaxValue) stationstr = "local";

      string line = base.GetText(main) + " " + stationstr + ":" + varname + "=" + newstr + " (" + oldstr + ")";
      if (unitstr != null)
        line = line + " [" + unitstr + "]";

      return line;
    }
  }
}
