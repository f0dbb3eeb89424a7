using LseWin.LSE.Properties;
using LseWin.LSE.Units;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;


namespace LseWin.LSE.Variables
{
    /// <summary>
    /// For wrapping the files for use services for GUI's.
    /// </summary>
    public interface ILasalVariableService
    {
        /// <summary>
        /// Service for Wpf
        /// </summary>
        bool DataChanged { set; }

        /// <summary>
        /// Query of variable
        /// </summary>
        /// <returns>Result</returns>
        bool GetVarNo(out uint varno, string label, uint station);

        /// <summary>
        /// Query Varno by Crc32
        /// </summary>
        /// <param name="varcrc">Crc32</param>
        /// <returns>VarNo</returns>
        uint GetVarNoByCrc(int varcrc);

        /// <summary>
        /// Query Varno from Lasal Id
        /// </summary>
        /// <param name="lasalid">lasalid</param>
        /// <param name="station">station</param>
        /// <returns>varno</returns>
        uint GetVarNoByLasalId(uint lasalid, uint station);

        /// <summary>
        /// Query genereal Crc Value form Varname and Station
        /// </summary>
        /// <param name="label">name</param>
        /// <param name="station">station number</param>
        int MakeVariableCrc(string label, uint station);

        /// <summary>
        /// Query physical value
        /// </summary>
        /// <param name="dest">physical value</param>
        /// <param name="varno">variable</param>
        /// <param name="add_to_reflist">&nbsp;true = add to reflist, false = optional bypass reflist  </param>
        bool GetValue(out double dest, uint varno, bool add_to_reflist, bool cheat);

        /// <summary>
        /// Query physical value
        /// </summary>
        /// <param name="dest">physical value</param>
        /// <param name="vl">variable</param>
        /// <param name="add_to_reflist">&nbsp;true = add to reflist, false = optional bypass reflist  </param>
        bool GetValue(out double dest, IVarLabel vl, bool add_to_reflist, bool cheat);

        /// <summary>
        /// Query physical value from server. BYPASS: REFLIST
        /// </summary>
        /// <param name="dest">physical value</param>
        /// <param name="varno">variable</param>
        bool GetValueForced(out double dest, uint varno);

        /// <summary>
        /// Query physical value from server. BYPASS: REFLIST
        /// </summary>
        /// <param name="dest">physical value</param>
        /// <param name="vl">variable</param>
        bool GetValueForced(out double dest, IVarLabel vl);

        /// <summary>
        /// Setting a physical value with *post-condition* scheme function support.
        /// </summary>
        /// <param name="vl">variable</param>
        /// <param name="source">physical value</param>
        /// <returns>query result</returns>
        bool SetValue(IVarLabel vl, double source);

        /// <summary>
        ///  Setting a physical value with *post-condition* scheme function support.
        /// </summary>
        /// <param name="varno">variable</param>
        /// <param name="source">physical value</param>
        /// <returns>query result</returns>
        bool SetValue(uint varno, double source);

        /// <summary>
        /// Query TEXT-result value
        /// </summary>
        /// <param name="dest">destination of value</param>
        /// <param name="varno">variable</param>
        /// <param name="add_to_reflist">&nbsp;true = add to reflist, false = optional bypass reflist  </param>
        /// <returns>query result</returns>
        bool GetString(out string dest, uint varno, bool add_to_reflist);

        /// <summary>
        /// Query TEXT-result value
        /// </summary>
        /// <param name="dest">destination of value</param>
        /// <param name="vl">variable</param>
        /// <param name="add_to_reflist">&nbsp;true = add to reflist, false = optional bypass reflist  </param>
        /// <returns>query result</returns>
        bool GetString(out string dest, IVarLabel vl, bool add_to_reflist);

        /// <summary>
        /// Setting a TEXT-value with *post-condition* scheme function support.
        /// </summary>
        /// <param name="vl">variable</param>
        /// <param name="source">text value</param>
        /// <returns>query result</returns>
        bool SetString(IVarLabel vl, string source, bool unicode);

        /// <summary>
        /// Setting a TEXT-value with *post-condition* scheme function support.
        /// </summary>
        /// <param name="varno">variable</param>
        /// <param name="source">text value</param>
        /// <returns>query result</returns>
        bool SetString(uint varno, string source, bool unicode);

        /// <summary>
        /// Without the unicode flag; the implementation picks the encoding.
        /// </summary>
        bool SetString(IVarLabel vl, string source);
        /// <summary>
        /// Number-based variant of the overload above.
        /// </summary>
        bool SetString(uint varno, string source);

        /// <summary>
        /// Query limit for an variable
        /// </summary>
        /// <param name="lolimit">query</param>
        /// <param name="hilimit">query</param>
        /// <param name="varno">variable</param>
        /// <returns>true = called fine</returns>
        bool GetLimit(out double lolimit, out double hilimit, uint varno);

        /// <summary>
        /// Query limit for an variable
        /// </summary>
        /// <param name="lolimit">query</param>
        /// <param name="hilimit">query</param>
        /// <param name="vl">variable</param>
        /// <returns>true = called fine</returns>
        bool GetLimit(out double lolimit, out double hilimit, IVarLabel vl);

        /// <summary>
        /// Query limit for an variable
        /// </summary>
        /// <param name="lolimit">query</param>
        /// <param name="hilimit">query</param>
        /// <param name="varno">variable</param>
        /// <returns>true = called fine</returns>
        bool GetDefaultLimit(out double lolimit, out double hilimit, uint varno);

        /// <summary>
        /// Query limit for an variable
        /// </summary>
        /// <param name="lolimit">query</param>
        /// <param name="hilimit">query</param>
        /// <param name="vl">variable</param>
        /// <returns>true = called fine</returns>
        bool GetDefaultLimit(out double lolimit, out double hilimit, IVarLabel vl);

        /// <summary>
        /// Check limit
        /// </summary>
        /// <param name="varno">variable</param>
        /// <param name="source">physial value</param>
        /// <returns>true = is in range</returns>
        bool CheckLimit(uint varno, double source);

        /// <summary>
        /// Check limit
        /// </summary>
        /// <param name="vl">variable</param>
        /// <param name="source">physial value</param>
        /// <returns>true = is in range</returns>
        bool CheckLimit(IVarLabel vl, double source);

        /// <summary>
        /// Query Unit-Class
        /// </summary>
        /// <param name="varno">variable</param>
        /// <returns>information class</returns>
        ILasalUnit GetUnit(uint varno);

        /// <summary>
        /// Query Unit-Class
        /// </summary>
        /// <param name="vl">variable</param>
        /// <returns>information class</returns>
        ILasalUnit GetUnit(IVarLabel vl);

        /// <summary>
        /// Query physical values and processing from and befor put in list
        /// </summary>
        /// <param name="dest">physical value</param>
        /// <param name="varno">variable</param>
        /// <param name="add_to_reflist">&nbsp;true = add to reflist, false = optional bypass reflist  </param>
        bool GetValueList(out double[] dest, uint[] varno, uint no, bool add_to_reflist);

        /// <summary>
        /// Set physical values and processing from and befor put in list
        /// </summary>
        /// <param name="varno">variable list</param>
        /// <param name="value">physical value list</param>
        /// <returns>query result bool/all_or_one_none</returns>
        bool SetValueList(uint[] varno, double[] value, uint no);


        /// <summary>
        /// Query for is valid variable numer
        /// </summary>
        /// <returns>tru/valid; false/invalid</returns>
        bool IsVarNoValid(uint varno);

        /// <summary>
        /// Query for is valid variable origin
        /// </summary>
        /// <param name="vl">variable origin</param>
        /// <returns>tru/valid; false/invalid</returns>
        bool IsVariableValid(IVarLabel vl);

        /// <summary>
        /// Query for is valid variable numer
        /// </summary>
        /// <param name="varno">variable</param>
        /// <returns>tru/valid; false/invalid</returns>
        bool IsVariableValid(uint varno);

        /// <summary>
        /// Query variable
        /// </summary>
        /// <param name="varno">variable</param>
        /// <returns>variable instance</returns>
        ILasalVariable Get(uint varno);

        /// <summary>
        /// Query variable
        /// </summary>
        /// <param name="vl">varlabel origin</param>
        /// <returns>variable instance</returns>
        ILasalVariable Get(IVarLabel vl);

        /// <summary>
        /// Query amount og variables
        /// </summary>
        /// <returns>variable</returns>
        uint GetAmount();

        /// <summary>
        /// Query variable name with station
        /// </summary>
        /// <param name="name">variable name</param>
        /// <param name="station">station</param>
        /// <param name="varno">variable</param>
        /// <returns>query result</returns>
        bool GetNameAndStation(out string name, out uint station, uint varno);

        /// <summary>
        /// Attaching own mathing a variable modification. Callback has the signature: void MyMethod(IVarLabel old, IVarLabel new)
        /// </summary>
        /// <param name="vl">label result comprised variable</param>
        /// <param name="callbackmethod">delegate</param>
        /// <returns>true = is done</returns>
        bool WatchAdd(IVarLabel vl, VariableChangeDelegate callbackmethod);

        /// <summary>
        /// Attaching own used for dependency variables and controlling of controls, index and functions
        /// can this methods are usind for  old + new labels
        /// </summary>
        /// <param name="vl">label result comprised variable</param>
        /// <param name="callbackmethod">delegate</param>
        /// <returns>true is done</returns>
        bool WatchAddDependency(IVarLabel vl, VariableChangeDelegate callbackmethod);

        /// <summary>
        /// Clearing delegate from list, VarLabel
        /// </summary>
        /// <param name="vl">label result comprised variable</param>
        /// <param name="callbackmethod">delegate</param>
        void WatchDel(IVarLabel vl, VariableChangeDelegate callbackmethod);

        /// <summary>
        /// Clearing delegate from list, VarLabel
        /// </summary>
        /// <param name="vl">label result comprised variable</param>
        void WatchDel(IVarLabel vl);

        /// <summary>
        /// Clearing delegate from list, VarLabel
        /// </summary>
        /// <param name="callbackmethod">callback detegate</param>
        void WatchDel(VariableChangeDelegate callbackmethod);

        /// <summary>
        /// Query result from label origin to query
        /// </summary>
        /// <param name="varno">varlabel origin</param>
        /// <returns>varlabel origin</returns>
        IVarLabel GetVarLabel(uint varno);

        /// <summary>
        /// Load a numeric variable with the strong requirment to be retentive.
        /// </summary>
        /// <param name="label">name</param>
        /// <returns>sucessful</returns>
        bool SetRetentive(string label);

        /// <summary>
        /// Returns the last remembered and have changed value for with label. This is controling
        /// the visibility or writeprotection. See IVarLabel.Call(stateresultvalue, visible, writeprotected);
        /// In Point of running system, the "first" result before best call.
        /// </summary>
        /// <param name="visible">visibility result boolean</param>
        /// <param name="writeprotected">lock for writing result boolean</param>
        /// <param name="varno">variable</param>
        void GetStateFlags(out bool visible, out bool writeprotected, uint varno);

        /// <summary>
        /// Checks the variable's chkbit; mirrors ILasalVariableList.CheckChkBit.
        /// </summary>
        bool CheckChkBit(uint varno);

        /// <summary>
        /// Checks and writes in one step. binary marks value as raw, and the SetVarResult tells the
        /// outcome.
        /// </summary>
        SetVarResult CheckAndSetValue(IVarLabel dst, double value, bool binary);

        /// <summary>
        /// Text counterpart of CheckAndSetValue.
        /// </summary>
        SetVarResult CheckAndSetString(IVarLabel dst, string text, bool unicode);

        /// <summary>
        /// Float check by varlabel.
        /// </summary>
        bool IsFloat(IVarLabel vl);
        /// <summary>
        /// Float check by number.
        /// </summary>
        bool IsFloat(uint varno);
    }
}
