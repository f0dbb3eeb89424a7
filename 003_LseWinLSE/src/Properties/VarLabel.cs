/*
 * Refers to a value source as a kind (Ima) plus a number: a variable number, a CRC label standing
 * for a variable not yet resolved, an interface value, or invalid. Create reads one from a project
 * file, and Overload and Convert turn labels into variable numbers once the variable list can
 * resolve them. GetStateFlags derives visibility and write protection from the kind. Two labels
 * are equal when kind and value match.
 */
using System;

namespace LseWin.LSE.Properties
{
  public class VarLabel : IVarLabel
  {
    public VarLabelIma Ima { get; set; }
    public double Value { get; set; }

    public VarLabel(VarLabelIma ima, double value)
    {
      Ima = ima;
      Value = value;
    }

    /// <summary>
    /// State 2 gives Interface with any value, and state 1 with a non-negative value gives
    /// Variable; anything else is Invalid with value 0, so state 1 with -3 is Invalid.
    /// </summary>
    public VarLabel(ushort state, double value)
    {
      if (state == 2)
      {
        Ima = VarLabelIma.Interface;
        Value = value;
      }
      else if (state == 1 && value >= 0)
      {
        Ima = VarLabelIma.Variable;
        Value = value;
      }
      else
      {
        Ima = VarLabelIma.Invalid;
        Value = 0;
      }
    }

    /// <summary>
    /// A name that resolves gives its variable number. While the variable list is not yet
    /// initialized, the label keeps the CRC of name and station for later resolution; otherwise it
    /// is Invalid.
    /// </summary>
    public VarLabel(string servername, uint station, Project.ILasalProject main)
    {
      uint var_no;
      if (main.VariableList.GetVarNo(out var_no, servername, station))
      {
        Ima = VarLabelIma.Variable;
        Value = var_no;
      }
      else if (!main.VariableList.IsInitialized)
      {
        Ima = VarLabelIma.Label;
        Value = main.VariableList.MakeVariableCrc(servername, station);
      }
      else
      {
        Ima = VarLabelIma.Invalid;
        Value = var_no;
      }
    }

    protected VarLabel(VarLabel src)
    {
      Ima = src.Ima;
      Value = src.Value;
    }

    public virtual IVarLabel DeepCopy()
    {
      return new VarLabel(this);
    }

    private bool IsValid()
    {
      if (Ima != VarLabelIma.Invalid)
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Layout is one type byte; type 1 is followed by a 16-bit state and a 32-bit value, and type 0
    /// means no label. Type 0, state 0 or an invalid result return null without error, while a
    /// failed read or any other type byte also sets FileSyntaxError.
    /// </summary>
    public static VarLabel Create(LseWin.LSE.Miscellaneous.LseFile file)
    {
      byte bimatyp;
      if (file.Read08(out bimatyp))
      {
        if (bimatyp == 1)
        {
          ushort value_w;
          uint value_dw;
          if (file.Read16(out value_w) && file.Read32(out value_dw))
          {
            if (value_w != 0)
            {
              // The 32-bit value is reinterpreted as signed, so 0xFFFFFFFF becomes -1 and, with
              // state 1, yields Invalid and therefore null.
              VarLabel rtn = new VarLabel(value_w, (int)value_dw);
              if (rtn.IsValid())
              {
                return rtn;
              }
            }
            return null;
          }
        }
        else if (bimatyp == 0)
        {
          return null;
        }
      }

      file.SetError(LseWin.LSE.Miscellaneous.LseFile.ErrorState.FileSyntaxError);
      return null;
    }

    /// <summary>
    /// Returns true only when the variable list remaps the number for this loader; a Label is first
    /// looked up by CRC and becomes a Variable on success, while Interface and Invalid labels are
    /// left unchanged.
    /// </summary>
    public bool Overload(UInt32 loader, LseWin.LSE.Project.ILasalProject main)
    {
      if (Ima == VarLabelIma.Variable)
      {
        uint varNo = (uint)(Value);
        if (main.VariableList.Overload(ref varNo, loader))
        {
          Value = varNo;
          return true;
        }
      }
      else if (Ima == VarLabelIma.Label)
      {
        uint varNo = main.VariableList.GetVarNoByCrc((int)(Value));
        if (main.VariableList.Overload(ref varNo, loader))
        {
          Ima = VarLabelIma.Variable;
          Value = varNo;
          return true;
        }
      }
      return false;
    }

    public override bool Equals(object obj)
    {
      VarLabel other = obj as VarLabel;
      if (other != null)
      {
        if (other.Ima == Ima && other.Value == Value)
        {
          return true;
        }
      }
      return false;
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Interface labels are always visible and write-protected; Variable and Label ask the variable
    /// list, a Label via its CRC. A null project or an Invalid label ends hidden and
    /// write-protected.
    /// </summary>
    public void GetStateFlags(out Boolean visible, out Boolean writeprotected, Project.ILasalProject main)
    {
      switch (Ima)
      {
        case VarLabelIma.Variable:
          if (main != null)
          {
            main.VariableList.GetStateFlags(out visible, out writeprotected, (uint)Value);
            return;
          }
          break;
        case VarLabelIma.Label:
          if (main != null)
          {
            main.VariableList.GetStateFlags(out visible, out writeprotected, main.VariableList.GetVarNoByCrc((int)Value));
            return;
          }
          break;
        case VarLabelIma.Interface:
          writeprotected = true;
          visible = true;
          return;
      }
      writeprotected = true;
      visible = false;
    }

    public Boolean IsWriteprotected(Project.ILasalProject main)
    {
      Boolean visible, writeprotected;
      this.GetStateFlags(out visible, out writeprotected, main);
      return writeprotected;
    }

    public Boolean IsVisible(Project.ILasalProject main)
    {
      Boolean visible, writeprotected;
      this.GetStateFlags(out visible, out writeprotected, main);
      return visible;
    }


    /// <summary>
    /// Acts only on a Label once the list is initialized and then returns true even when the CRC is
    /// unknown; in that case the label becomes Invalid with value 0.
    /// </summary>
    public Boolean Convert(Project.ILasalProject main)
    {
      if ((main != null) && (Ima == VarLabelIma.Label) && (main.VariableList.IsInitialized))
      {
        uint var_no = main.VariableList.GetVarNoByCrc((int)this.Value);
        if (main.VariableList.IsVarNoValid(var_no))
        {
          this.Ima = VarLabelIma.Variable;
          this.Value = var_no;
        }
        else
        {
          this.Value = 0;
          this.Ima = VarLabelIma.Invalid;
        }
        return true;
      }
      return false;
    }
  }
}
