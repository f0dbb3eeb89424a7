using System;
using System.Linq;
using System.Text;

namespace LseWin.LSE.Variables
{
  using LseWin.LSE.Project;
  using LseWin.LSE.Variables;
  using LseWin.LSE.Properties;
  using LseWin.LSE.Miscellaneous;
  using LseWin.LSE.Units;

  /// <summary>
  /// Passes variable access straight to the project's variable list.
  /// </summary>
  public class LasalVariableService : ILasalVariableService
  {
    private ILasalProject project;

    public LasalVariableService(ILasalProject main)
    {
      this.project = main;
    }

    /// <summary>
    /// informs other LASAL objects that the contents of at least one variable 
    /// has changed since the last opportunity to update (set when changes in 
    /// stations occur or any variable is written by the application). 
    /// </summary>
    /// <remarks>
    /// This flag mechanism is used to cause watch items to repaint. When writing a 
    /// variable from within a watch callback this flag should be restored, otherwise 
    /// screen update might not work correct. By default the flag is set to true.
    /// </remarks>
    /// <value>if true, a related change has been occurred</value>
    public bool DataChanged
    {
      set
      {
        project.VariableList.DataChanged = value;
      }
    }

    /// <summary>
    /// Retrieves the variable number that corresponds with a label.
    /// </summary>
    /// <param name="varno">returns the variable number</param>
    /// <param name="label">name of the variable</param>
    /// <param name="station">station which contains the variable or uint.MaxValue for the local station</param>
    /// <returns>true, if the variable exists and could be returned, false otherwise</returns>
    public bool GetVarNo(out uint varno, string label, uint station)
    {
      return project.VariableList.GetVarNo(out varno, label, station);
    }

    /// <summary>
    /// The number of an existing variable is searched, which represents a given number.
    /// </summary>
    /// <param name="varcrc">the crc value</param>
    /// <returns>the variable number of the variable. uint.maxValue, if the crc value is invalid</returns>
    public uint GetVarNoByCrc(int varcrc)
    {
      return project.VariableList.GetVarNoByCrc(varcrc);
    }

    /// <summary>
    /// The number of an existing variable is searched, which has a given LASAL ID number.
    /// </summary>
    /// <param name="lasalid">the LASAL ID number (bdbx list index)</param>
    /// <param name="station">station which contains the variable or uint.MaxValue for the local station</param>
    /// <returns>the variable number. uint.maxValue, if the LASAL ID number is invalid</returns>
    public uint GetVarNoByLasalId(uint lasalid, uint station)
    {
      return project.VariableList.GetVarNoByLasalId(lasalid, station);
    }

    /// <summary>
    /// generates a CRC value from the variable name and station number
    /// </summary>
    /// <param name="label">name of the variable</param>
    /// <param name="station">station which contains the variable or uint.MaxValue for the local station</param>
    /// <returns>the crc value</returns>
    public int MakeVariableCrc(string label, uint station)
    {
      return project.VariableList.MakeVariableCrc(label, station);
    }

    /// <summary>
    /// result is the current value of the variable with number varno. 
    /// </summary>
    /// <param name="dest">returns the variable value</param>
    /// <param name="varno">the variable number</param>
    /// <param name="add_to_reflist">if true, this access is considered to yield a reference</param>
    /// <param name="cheat">if true, a cheat callback might be invoked</param>
    /// <returns>true, if the variable exists and the value can be returned, false otherwise</returns>
    public bool GetValue(out double dest, uint varno, bool add_to_reflist, bool cheat)
    {
      return project.VariableList.GetValue(out dest, varno, add_to_reflist, cheat);
    }

    /// <summary>
    /// result is the payload of the variable addressed by vl.
    /// </summary>
    /// <param name="dest">returns the variable value</param>
    /// <param name="vl">defines the variable</param>
    /// <param name="add_to_reflist">if true, this access is considered to yield a reference</param>
    /// <param name="cheat">if true, a cheat callback might be invoked</param>
    /// <returns>true, if the variable exists and the value can be returned, false otherwise</returns>
    public bool GetValue(out double dest, IVarLabel vl, bool add_to_reflist, bool cheat)
    {
      return project.VariableList.GetValue(out dest, vl, add_to_reflist, cheat);
    }

    /// <summary>
    /// special get methode, which retrieves the value bypassing any prevent writing access option. 
    /// </summary>
    /// <param name="dest">returns the variable value</param>
    /// <param name="varno">the variable number</param>
    /// <returns>true, if the variable exists and the value can be returned, false otherwise</returns>
    /// <remarks>Use this method carefully!</remarks>
    public bool GetValueForced(out double dest, uint varno)
    {
      return project.VariableList.GetValueForced(out dest, varno);
    }

    /// <summary>
    /// Special get method, which bypasses any access control options (read only, writing prevention)
    /// </summary>
    /// <param name="dest">returns the variable value</param>
    /// <param name="vl">defines the variable</param>
    /// <returns>true, if the variable exists and the value can be returned, false otherwise</returns>
    /// <remarks>Use this method carefully!</remarks>
    public bool GetValueForced(out double dest, IVarLabel vl)
    {
      return project.VariableList.GetValueForced(out dest, vl);
    }


    /// <summary>
    /// set the value of a variable, payload of the variable addressed by vl.
    /// If writing is blocked due to retentive variables or setpoint restriction,
    /// this function returns stating successful writing, but the variable ist not updated.
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <param name="source">the new variable value</param>
    /// <returns>true, if succeeded, false otherwise.</returns>
    public bool SetValue(IVarLabel vl, double source)
    {
      return project.VariableList.SetValue(vl, source);
    }

    /// <summary>
    /// set the value of a variable. If writing is blocked due to retentive 
    /// variables or setpoint restriction, this function returns stating successful 
    /// writing, but the variable ist not updated.
    /// </summary>
    /// <param name="varno">the variable number</param>
    /// <param name="source">the new variable value</param>
    /// <returns>true, if succeeded, false otherwise.</returns>
    public bool SetValue(uint varno, double source)
    {
      return project.VariableList.SetValue(varno, source);
    }

    /// <summary>
    /// checks if source is inside the limits of the addressed variable, limits 
    /// are apply patched by the set up. 
    /// </summary>
    /// <param name="varno">the variable number</param>
    /// <param name="source">the new variable value</param>
    /// <returns>true, if succeeded, false, if the value is out of range.</returns>
    public bool CheckLimit(uint varno, double source)
    {
      return project.VariableList.CheckLimit(varno, source);
    }

    /// <summary>
    /// checks if source is inside the limits of the addressed variable, limits 
    /// are apply patched by the set up. 
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <param name="source">the new variable value</param>
    /// <returns>true, if succeeded, false, if the value is out of range.</returns>
    public bool CheckLimit(IVarLabel vl, double source)
    {
      return project.VariableList.CheckLimit(vl, source);
    }

    /// <summary>
    /// retrieves the limit values of a variable
    /// </summary>
    /// <param name="lolimit">returns the minimum value</param>
    /// <param name="hilimit">returns the maximum value</param>
    /// <param name="varno">the variable number</param>
    /// <returns>true, if the variable exists, false otherwise</returns>
    public bool GetLimit(out double lolimit, out double hilimit, uint varno)
    {
      return project.VariableList.GetLimit(out lolimit, out hilimit, varno);
    }

    /// <summary>
    /// determines the limits of variable varno. 
    /// </summary>
    /// <param name="lolimit">returns the minimum value</param>
    /// <param name="hilimit">returns the maximum value</param>
    /// <param name="vl">defines the variable</param>
    /// <returns>true, if the variable exists, false otherwise</returns>
    public bool GetLimit(out double lolimit, out double hilimit, IVarLabel vl)
    {
      return project.VariableList.GetLimit(out lolimit, out hilimit, vl);
    }

    /// <summary>
    /// determines the limits as given by the variable mask, if existent.
    /// </summary>
    /// <param name="lolimit">returns the minimum value</param>
    /// <param name="hilimit">returns the maximum value</param>
    /// <param name="varno">the variable number</param>
    /// <returns>true, if the variable exists, false otherwise</returns>
    public bool GetDefaultLimit(out double lolimit, out double hilimit, uint varno)
    {
      return project.VariableList.GetDefaultLimit(out lolimit, out hilimit, varno);
    }

    /// <summary>
    /// determines the limits as given by the variable mask, if existent.
    /// </summary>
    /// <param name="lolimit">returns the minimum value</param>
    /// <param name="hilimit">returns the maximum value</param>
    /// <param name="vl">defines the variable</param>
    /// <returns>true, if the variable exists, false otherwise</returns>
    public bool GetDefaultLimit(out double lolimit, out double hilimit, IVarLabel vl)
    {
      return project.VariableList.GetDefaultLimit(out lolimit, out hilimit, vl);
    }

    /// <summary>
    /// Evaluates the current contents of a specified string variable. The 
    /// result is dest.
    /// </summary>
    /// <param name="dest">returns the string</param>
    /// <param name="varno">the variable number</param>
    /// <param name="add_to_reflist">if true, this access is considered to yield a reference</param>
    /// <returns>true, if the variable exists and the string can be returned, false otherwise.</returns>
    public bool GetString(out string dest, uint varno, bool add_to_reflist)
    {
      return project.VariableList.GetString(out dest, varno, add_to_reflist);
    }

    /// <summary>
    /// Evaluates the current contents of a specified string variable. The 
    /// result is dest.
    /// </summary>
    /// <param name="dest">returns the string</param>
    /// <param name="vl">defines the variable</param>
    /// <param name="add_to_reflist">if true, this access is considered to yield a reference</param>
    /// <returns>true, if the variable exists and the string can be returned, false otherwise.</returns>
    public bool GetString(out string dest, IVarLabel vl, bool add_to_reflist)
    {
      return project.VariableList.GetString(out dest, vl, add_to_reflist);
    }

    /// <summary>
    /// Writes source into the specified string variable payload.
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <param name="source">the string to write</param>
    /// <param name="unicode">if false, the string is written using UTF-8 encoding. Otherwise UTF-16</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    public bool SetString(IVarLabel vl, string source, bool unicode)
    {
      return project.VariableList.SetString(vl, source, unicode);
    }

    /// <summary>
    /// Writes source into the specified string variable (payload). The 
    /// maximum length is given in the variable mask and is automatically checked. 
    /// If writing is blocked due to retentive variables or setpoint restriction, 
    /// this function returns stating successful writing, but the variable ist not 
    /// updated.
    /// </summary>
    /// <param name="varno">the variable number</param>
    /// <param name="source">the string to write</param>
    /// <param name="unicode">if false, the string is written using UTF-8 encoding. Otherwise UTF-16</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    public bool SetString(uint varno, string source, bool unicode)
    {
      return project.VariableList.SetString(varno, source, unicode);
    }

    /// <summary>
    /// Writes the string to the variable as is done for SetStr
    /// but uses unicode encoding, or UTF-8 if there are only ASCII characters.
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <param name="source">the string to write</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    /// <remarks>The string is limited to an ASCII subset (32 &lt;= code &lt;= 127)</remarks>
    public bool SetString(IVarLabel vl, string source)
    {
      return project.VariableList.SetString(vl, source);
    }

    /// <summary>
    /// Writes source into the specified string variable (payload). The 
    /// maximum length is given in the variable mask and is automatically checked. 
    /// If writing is blocked due to retentive variables or setpoint restriction, 
    /// this function returns stating successful writing, but the variable ist not 
    /// updated.
    /// </summary>
    /// <param name="varno">the variable number</param>
    /// <param name="source">the string to write</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    /// <remarks>The string is limited to an ASCII subset (32 &lt;= code &lt;= 127)</remarks>
    public bool SetString(uint varno, string source)
    {
      return project.VariableList.SetString(varno, source);
    }

    /// <summary>
    /// checks the given value against the value range as given in the variable attributes.
    /// If the check succeds, the values payload will be updated with the given value.
    /// </summary>
    /// <param name="dst">defines the variable to write</param>
    /// <param name="value">the new variable value</param>
    /// <param name="binary">not used in LasalNet</param>
    /// <returns>the result of the operation</returns>
    public SetVarResult CheckAndSetValue(IVarLabel dst, double value, bool binary)
    {
      return project.VariableList.CheckAndSetValue(dst, value, binary);
    }

    /// <summary>
    /// tries to write the string into the given variable
    /// </summary>
    /// <param name="dst">the variable as destination to write</param>
    /// <param name="text">the string to write</param>
    /// <param name="unicode">if true, text would be read as Unicode, otherwise as UTF-8.</param>
    /// <returns>the result of the operation</returns>
    public SetVarResult CheckAndSetString(IVarLabel dst, string text, bool unicode)
    {
      return project.VariableList.CheckAndSetString(dst, text, unicode);
    }

    /// <summary>
    /// retrieves the unit object assosiated to a variable
    /// </summary>
    /// <param name="varno">number of the variable</param>
    /// <returns>the variables unit, null, if no unit is defined</returns>
    public ILasalUnit GetUnit(uint varno)
    {
      return project.VariableList.GetUnit(varno);
    }

    /// <summary>
    /// retrieves the unit object assosiated to a variable
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <returns>the variables unit, null, if no unit is defined</returns>
    public ILasalUnit GetUnit(IVarLabel vl)
    {
      return project.VariableList.GetUnit(vl);
    }

    /// <summary>
    /// checks if a variable number addresses an existing variable.
    /// (a variable number greater or equal to 0x40000000 would not be valid).
    /// This does not check, if the variable exists physically in the plc.
    /// </summary>
    /// <param name="varno">variable number to check</param>
    /// <returns>true, if the variable number is valid, false otherwise</returns>
    public bool IsVarNoValid(uint varno)
    {
      return project.VariableList.IsVarNoValid(varno);
    }

    /// <summary>
    /// returns an instance of an existing variable
    /// </summary>
    /// <param name="varno">the variables number</param>
    /// <returns>the variables interface</returns>
    public ILasalVariable Get(uint varno)
    {
      return project.VariableList.Get(varno);
    }

    /// <summary>
    /// returns an instance of an existing variable
    /// </summary>
    /// <param name="vl">variable number, lasal id number or CRC-32 of the name with station addressing the variable</param>
    /// <returns>the variables interface</returns>
    public ILasalVariable Get(IVarLabel vl)
    {
      return project.VariableList.Get(vl);
    }

    /// <summary>
    /// discovers the amount of existing variables
    /// </summary>
    /// <returns>the amount of existing variables</returns>
    public uint GetAmount()
    {
      return project.VariableList.GetAmount();
    }


    /// <summary>
    /// registers a callback method, which will be invoked when a given variable is being written
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <param name="callbackmethod">the method to call</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    public bool WatchAdd(IVarLabel vl, VariableChangeDelegate callbackmethod)
    {
      return project.VariableList.WatchList.Add(callbackmethod, vl, false);
    }

    /// <summary>
    /// registers a callback method which should be invoked,
    /// e.g. when an expression containing variables in expressions in displayed in text fields.
    /// </summary>
    /// <param name="vl">defines the expression</param>
    /// <param name="callbackmethod">the method to call</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    public bool WatchAddDependency(IVarLabel vl, VariableChangeDelegate callbackmethod)
    {
      return project.VariableList.WatchList.Add(callbackmethod, vl, true);
    }

    /// <summary>
    /// deletes a callback registration
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <param name="callbackmethod">the method currently used by the callback registration</param>
    public void WatchDel(IVarLabel vl, VariableChangeDelegate callbackmethod)
    {
      project.VariableList.WatchList.Del(callbackmethod, vl);
    }

    /// <summary>
    /// delete all callback registration for a given variable
    /// </summary>
    /// <param name="vl">defines the variable</param>
    public void WatchDel(IVarLabel vl)
    {
      project.VariableList.WatchList.Del(vl);
    }


    /// <summary>
    /// delete all callback registration for a given method
    /// </summary>
    /// <param name="callbackmethod">the method currently used by a callback registration</param>
    public void WatchDel(VariableChangeDelegate callbackmethod)
    {
      project.VariableList.WatchList.Del(callbackmethod);
    }

    /// <summary>
    /// creates a variable label by a given variable number
    /// </summary>
    /// <param name="varno">variable number of a variable</param>
    /// <returns>the variable label for the given variable</returns>
    public IVarLabel GetVarLabel(uint varno)
    {
      // The label is built without checking that the variable exists.
      return new VarLabel(VarLabelIma.VarNo, varno);
    }

    /// <summary>
    /// retrieves the name and station of a variable
    /// </summary>
    /// <param name="name">returns the variable name</param>
    /// <param name="station">returns the variables station number. uint.MaxValue is used for the local station</param>
    /// <param name="varno">the variable number</param>
    /// <returns>true, if the variable exists, false otherwise</returns>
    public bool GetNameAndStation(out string name, out uint station, uint varno)
    {
      // On failure the outputs are set to null and uint.MaxValue.
      ILasalVariable var = project.VariableList.Get(varno);
      if( var != null && project.VariableList.GetLabel(out name, varno))
      {
        station = var.Station;
        return true;
      }
      station = uint.MaxValue;
      name = null;
      return false;
    }

    /// <summary>
    /// retrieves the name and station of a variable
    /// </summary>
    /// <param name="name">returns the variable name</param>
    /// <param name="station">returns the variables station number. uint.MaxValue is used for the local station</param>
    /// <param name="vl">defines the variable</param>
    /// <returns>true, if the variable exists, false otherwise</returns>
    public bool GetNameAndStation(out string name, out uint station, IVarLabel vl)
    {
      uint varno = uint.MaxValue;
      if (vl != null)
      {
        // The label is converted in place, which changes the caller's object; any addressing that
        // does not end up as a variable number fails.
        vl.Convert(project);
        if (vl.Ima == VarLabelIma.VarNo)
          varno = (uint)vl.Value;
      }
      return GetNameAndStation(out name, out station, varno);
    }

    /// <summary>
    /// checks if a variable exists
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <returns>true, if the variable exists, false otherwise</returns>
    public bool IsVariableValid(IVarLabel vl)
    {
      // Only variable number and CRC addressing are checked; any other addressing counts as
      // invalid.
      if (vl != null)
      {
        if (vl.Ima == VarLabelIma.VarNo)
          return IsVariableValid((uint)vl.Value);
        if (vl.Ima == VarLabelIma.CRC)
          return IsVariableValid(GetVarNoByCrc((int)vl.Value));
      }
      return false;
    }

    /// <summary>
    /// checks if the variable exists.
    /// </summary>
    /// <param name="varno">the variable number</param>
    /// <returns>true, if it exists, false otherwise</returns>
    public bool IsVariableValid(uint varno)
    {
      ILasalVariable var = project.VariableList.Get(varno);
      return var != null && var.IsVariableValid();
    }

    /// <summary>
    /// Choose a particular variable, which would be named data:"label", to be retentive.
    /// </summary>
    /// <param name="label">name of the variable</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    public bool SetRetentive(string label)
    {
      return project.VariableList.SetRetentive(label);
    }

    /// <summary>
    /// retrieves the state flags of a variable
    /// </summary>
    /// <param name="visible">returns the visible flag</param>
    /// <param name="writeprotected">returns the write protection</param>
    /// <param name="varno">the variable number</param>
    public void GetStateFlags(out bool visible, out bool writeprotected, uint varno)
    {
      project.VariableList.GetStateFlags(out visible, out writeprotected, varno);
    }

    /// <summary>
    /// check the value of chkbit for the variable referenced by varno
    /// </summary>
    /// <param name="varno">variable number of the variable</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    public bool CheckChkBit(uint varno)
    {
      return project.VariableList.CheckChkBit(varno);
    }

    /// <summary>
    /// checks the variables type to be a float
    /// </summary>
    /// <param name="varno">the variables number</param>
    /// <returns>true, if it is a float, false for an integer type</returns>
    public bool IsFloat(uint varno)
    {
      return project.VariableList.IsFloat(varno);
    }

    /// <summary>
    /// checks the variables type to be a float
    /// </summary>
    /// <param name="vl">defines the variable</param>
    /// <returns>true, if it is a float, false for an integer type</returns>
    public bool IsFloat(IVarLabel vl)
    {
      return project.VariableList.IsFloat(vl);
    }

    /// <summary>
    /// reads a list of variables, access is optimzed
    /// </summary>
    /// <param name="dest">returns the values, array is as big as "no" mentioned</param>
    /// <param name="varno">variable numbers</param>
    /// <param name="no">amount of variables to get</param>
    /// <param name="add_to_reflist">if true, this access is considered to yield a reference</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    /// <remarks>
    /// all variables of one station are retrieved at once
    /// </remarks>
    public bool GetValueList(out double[] dest, uint[] varno, uint no, bool add_to_reflist)
    {
      return project.VariableList.GetValueList(out dest, varno, no, add_to_reflist);
    }


    /// <summary>
    /// writes a list of variables, access is optimzed
    /// </summary>
    /// <param name="varno">variable numbers</param>
    /// <param name="value">variable values</param>
    /// <param name="no">amount of variables to set</param>
    /// <returns>true, if succeeded, false otherwise</returns>
    /// <remarks>
    /// all variables of one station are written at once
    /// </remarks>
    public bool SetValueList(uint[] varno, double[] value, uint no)
    {
      return project.VariableList.SetValueList(varno, value, no);
    }
  }

}
