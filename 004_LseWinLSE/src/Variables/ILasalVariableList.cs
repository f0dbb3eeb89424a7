using LseWin.LSE.Properties;
using LseWin.LSE.Units;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;


namespace LseWin.LSE.Variables
{
    /// <summary>
    /// The full variable list. Most operations come in pairs, one by uint variable number and one
    /// by IVarLabel, which resolves to a number.
    /// </summary>
    public interface ILasalVariableList
    {
        /// <summary>
        /// App must be started
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Variable with changed Data, but before processing
        /// </summary>
        bool DataChanged { get; set; }


        /// <summary>
        /// Extracted crc - id
        /// </summary>
        uint LseCrc { get; }

        /// <summary>
        /// Get-only access to the watch list.
        /// </summary>
        ILasalVariableWatchList WatchList { get; }

        /// <summary>
        /// True= Activate static reflist from list. Overloaded methods will not ve applies.
        /// Wixel-Elements must support correctly.
        /// </summary>
        bool UseStaticRefreshList { get; set; }

        /// <summary>
        /// Closing CommunicationElement
        /// </summary>
        void OnEnd();

        /// <summary>
        /// Access from service via interface, because static cross linking
        /// </summary>
        void AddedToRefreshList(uint varno, bool staticreflist);

        /// <summary>
        /// Make a request to server.
        /// </summary>
        /// <param name="varinfo">result</param>
        /// <param name="varno">variable index number</param>
        /// <returns>n/a</returns>
        bool GetLasalId(out SRLVarInfo varinfo, uint varno);

        /// <summary>
        /// Variable marked to delete from ref-list. WIXEL Function Do not use
        /// </summary>
        /// <param name="staticreflist"></param>
        void DeleteRefreshList(bool staticreflist);

        /// <summary>
        /// Query the variable complete by index number
        /// </summary>
        /// <param name="varno">index number</param>
        /// <returns>instance</returns>
        ILasalVariable Get(uint varno);

        /// <summary>
        /// Query the variable complete by label instance
        /// </summary>
        /// <param name="vl">label with index number</param>
        /// <returns>instance</returns>
        ILasalVariable Get(IVarLabel vl);
        /// <summary>
        /// Number of variables. Valid variable numbers lie below this value.
        /// </summary>
        uint GetAmount();

        /// <summary>
        /// Query VisData
        /// </summary>
        /// <param name="dest">[out] value</param>
        /// <param name="varno">index number variabl ein service</param>
        /// <returns>true: success, false: no success</returns>
        bool GetValueForced(out double dest, uint varno);

        /// <summary>
        /// Query VisData
        /// </summary>
        /// <param name="dest">[out] value</param>
        /// <param name="vl">with index number number</param>
        /// <returns>true: success, false: no success</returns>
        bool GetValueForced(out double dest, IVarLabel vl);

        /// <summary>
        /// Query important state result
        /// </summary>
        /// <param name="visible">true = visible</param>
        /// <param name="writeprotected">true = write protected</param>
        /// <param name="varno">index number of variable in List</param>
        void GetStateFlags(out bool visible, out bool writeprotected, uint varno);

        /// <summary>
        /// Query was used for call back for change events.
        /// <para>
        /// Query afterwards if was there a change, then call callback-methods to
        /// informing a changed variable state, with varno e.q. a variable-change-notification</para>
        /// </summary>
        /// <returns>true = was changed</returns>
        bool OnInitialized();

        /// <summary>
        /// Service. After change elemnts working.
        /// </summary>
        void OnChanged();

        /// <summary>
        /// Manual opernig from Lasalvariable's. Execute Prepair-Data-Step, e.q
        /// initiate Result-Overload, write value to overload.
        /// </summary>
        /// <param name="varno">variable</param>
        /// <returns>result</returns>
        ILasalVariableResult PrepaireData(uint varno);

        /// <summary>
        /// Adding var-result to refresh list (class result)
        /// </summary>
        ILasalVariableResult AddToReflist(uint varno);

        /// <summary>
        /// VarLabel.Crc32- format; CRC
        /// May add varnumber to result; Cyclic refresh list (SRL_GETOBJEKTLIST) as the method-name says
        /// </summary>
        /// <param name="dst">[out] crc32 value</param>
        /// <param name="varno">index number</param>
        bool GetLabel(out byte[] dst, uint varno);

        /// <summary>
        /// VarLabel.Crc32- format; CRC
        /// </summary>
        /// <param name="dst">[out] crc32 value</param>
        /// <param name="varno">index number</param>
        bool GetLabel(out string dst, uint varno);

        /// <summary>
        /// Query of label. May adds varlebel to result; Cyclic refresh list (SRL_GETOBJEKTLIST)
        /// as the method-name says
        /// </summary>
        /// <param name="dst">label</param>
        /// <param name="var">variable</param>
        /// <returns>labelname</returns>
        bool GetLabel(out string dst, ILasalVariable @var);

        /// <summary>
        /// Query from Varno-Index
        /// </summary>
        /// <param name="varno">result - varno as index number</param>
        bool GetVarNo(out uint varno, byte[] label, uint station);

        /// <summary>
        /// Query from Varno-Index
        /// </summary>
        /// <param name="varno">result - varno as index number</param>
        /// <param name="label">Zero terminated label name</param>
        /// <param name="station">station number</param>
        bool GetVarNo(out uint varno, string label, uint station);

        /// <summary>
        /// Varlabel refering the communication crc - variable instance name
        /// Calculate Crc32. Return: low-cost lookup index in varinfo (varno)
        /// </summary>
        uint GetVarNoByCrc(int varcrc);

        /// <summary>
        /// Calculate Crc32 (Varlabel). Returns Crc32 SIGNED integer-Value. Every label from
        /// allocation list with differnt named and dedicated station receives an own 32 bit value. Bit32
        /// is used as sign-bit (+/-)
        /// </summary>
        /// <param name="label">source, used for calculation, 0-Terminated</param>
        /// <param name="station">station used for calculation; 0 = unspecific station</param>
        int MakeVariableCrc(string label, uint station);

        /// <summary>
        /// Crc64 compatible method to encode a int crc32 and an uint-Station number
        /// to get a unique variable generation running process
        /// </summary>
        /// <param name="crc32">int-Value: 32Bit</param>
        /// <param name="station">uint-Value: 32Bit</param>
        /// <returns>Uniqu lasalid  = loword(crc32) << 32 + station, 64 Bit dor process id key</returns>
        /// Query Varno by station and LasalId
        /// 
        /// To get the unique, deterministic key for identifying any
        /// process and data element in the server, query for Lasalid.
        /// The *getLpc-Id* Crc32 is used to distinct variables in singe
        /// stations, wehras the station id is used to STATION-DISTINCT variables
        /// (user-task-communication-uniqu-interpreted-variables-hostname-defaultbaudrates...).
        /// Look into *ILasalVariable*-Interface;
        uint GetVarNoByLasalId(uint lasalid, uint station);

        /// <summary>
        /// Service
        /// </summary>
        uint GetServerNoByLasalId(uint lasalid, uint[] mem_station);

        /// <summary>>
        /// Query VisData-List
        /// </summary>
        /// <param name="varno">in, reference => read-only</param>
        /// <param name="dest">[out] value</param>
        /// <param name="no">amount of retrieve</param>
        /// <param name="add_to_reflist">add to reflist</param>
        /// <returns>true: success, false: no success</returns>
        bool GetValueList(out double[] dest, uint[] varno, uint no, bool add_to_reflist);

        /// <summary>
        /// Setvalue from varlabellist
        /// </summary>
        bool SetValueList(uint[] varno, double[] value, uint no);

        /// <summary>
        /// Pushes a changed raw value for a variable number.
        /// </summary>
        void CallbackDataChange(uint varno, uint data);

        /// <summary>
        /// cheat is passed through unchanged. add_to_reflist decides whether the read also
        /// registers the variable for cyclic refresh.
        /// </summary>
        bool GetValue(out double dest, IVarLabel vl, bool add_to_reflist = true, bool cheat = false);

        /// <summary>
        /// Query VisData
        /// </summary>
        /// <param name="dest">[out] value</param>
        /// <param name="varno">Varnumber</param>
        /// <param name="add_to_reflist">&nbsp;true = add to reflist, false = optional bypass reflist  </param>
        /// <returns>true: success, false: no success</returns>
        bool GetValue(out double dest, uint varno, bool add_to_reflist, bool cheat);

        /// <summary>
        /// Writes without the pre and post processing that SetValue performs. bitno selects one bit
        /// of the value.
        /// </summary>
        bool SetValueWithoutPrePost(uint varno, double source, int bitno);

        /// <summary>
        /// Writes through the full path, including pre and post processing.
        /// </summary>
        bool SetValue(IVarLabel vl, double source);

        /// <summary>
        /// Same as the IVarLabel overload, by number.
        /// </summary>
        bool SetValue(uint varno, double source);

        /// <summary>
        /// Checks limit
        /// </summary>
        /// <param name="varno"></param>
        /// <param name="source"></param>
        /// <returns>true (in)saccesful</returns>
        bool CheckLimit(uint varno, double source);

        /// <summary>
        /// Checks limit
        /// </summary>
        /// <param name="vl"></param>
        /// <param name="source"></param>
        /// <returns>true (in)saccesful</returns>
        bool CheckLimit(IVarLabel vl, double source);

        /// <summary>
        /// Query actual limit. Values are visualisation source !
        /// </summary>
        /// <param name="lolimit">source source</param>
        /// <param name="hilimit">source source</param>
        /// <returns>true = ok</returns>
        bool GetLimit(out double lolimit, out double hilimit, uint varno);

        /// <summary>
        /// Query actual limit. Values are visualisation source !
        /// </summary>
        /// <param name="lolimit">source source</param>
        /// <param name="hilimit">source source</param>
        /// <returns>true = ok</returns>
        bool GetLimit(out double lolimit, out double hilimit, IVarLabel vl);

        /// <summary>
        /// Query actual limit. Values are visualisation source !
        /// </summary>
        /// <param name="lolimit">source source</param>
        /// <param name="hilimit">source source</param>
        /// <param name="varno">variable index</param>
        /// <returns>query state</returns>
        bool GetDefaultLimit(out double lolimit, out double hilimit, uint varno);

        /// <summary>
        /// Query actual limit. values are visualisation source !
        /// </summary>
        /// <param name="lolimit">source source</param>
        /// <param name="hilimit">source source</param>
        /// <param name="vl">varlabel</param>
        /// <returns>query state</returns>
        bool GetDefaultLimit(out double lolimit, out double hilimit, IVarLabel vl);

        /// <summary>
        /// Query result text
        /// </summary>
        /// <param name="dest">result</param>
        /// <param name="varno">index</param>
        /// <returns>asse ok</returns>
        bool GetString(out string dest, uint varno, bool add_to_reflist);

        /// <summary>
        /// Query result text
        /// </summary>
        /// <param name="dest">result</param>
        /// <param name="vl">varlabel</param>
        /// <returns>asse ok</returns>
        bool GetString(out string dest, IVarLabel vl, bool add_to_reflist);

        /// <summary>
        /// String write without pre and post processing.
        /// </summary>
        bool SetStringWithoutPrePost(uint varno, string source, bool unicode);

        /// <summary>
        /// The unicode flag states whether the client string is Unicode.
        /// </summary>
        bool SetString(IVarLabel vl, string source, bool unicode);

        /// <summary>
        /// Number-based variant of the unicode overload.
        /// </summary>
        bool SetString(uint varno, string source, bool unicode);
        /// <summary>
        /// Without the unicode flag; the implementation picks the encoding.
        /// </summary>
        bool SetString(uint varno, string source);
        /// <summary>
        /// Label-based variant without the unicode flag.
        /// </summary>
        bool SetString(IVarLabel vl, string source);

        /// <summary>
        /// Overloning a variableno with an in-string-labelname
        /// </summary>
        bool Overload(ref uint varno, uint loader);

        /// <summary>
        /// Overloning a variableno with an in-string-labelname
        /// </summary>
        bool Overload(ref string name, uint loader);


        /// <summary>
        /// Query ServerTest from Variable
        /// </summary>
        /// <param name="varno">index</param>
        /// <param name="vtxno">Textlist number</param>
        string GetServerText(uint varno, uint vtxno);

        /// <summary>
        /// Checks the variable's chkbit. See IChkBitLinkM for the call rules.
        /// </summary>
        bool CheckChkBit(uint varno);

        /// <summary>
        /// Checks and writes in one step. binary says whether val is a raw value, and the
        /// SetVarResult tells which outcome occurred.
        /// </summary>
        SetVarResult CheckAndSetValue(IVarLabel dst, double val, bool binary);

        /// <summary>
        /// Text counterpart of CheckAndSetValue.
        /// </summary>
        SetVarResult CheckAndSetString(IVarLabel dst, string text, bool unicode);

        /// <summary>
        /// Saves all numeric values; paired with LoadAllNumericValues.
        /// </summary>
        void SaveAllNumericValues();

        /// <summary>
        /// Loads what SaveAllNumericValues stored.
        /// </summary>
        void LoadAllNumericValues();

        /// <summary>
        /// Schreibt ein variablenobjekt retentiv über LwinList.
        /// </summary>
        /// <param name="label">Stringname</param>
        /// <returns>true, wenn erfolgreich persistiert wurde</returns>
        bool SetRetentive(string label);

        /// <summary>
        /// Text of the current enum item of the variable.
        /// </summary>
        string GetEnumItemText(uint varno);

        /// <summary>
        /// Server text in a given language; see ILasalVariable.GetServerText for the text numbers.
        /// </summary>
        string GetServerText(uint varno, uint vtxno, uint languageid);

        /// <summary>
        /// Unit text in the current language.
        /// </summary>
        string GetUnitText(uint varno);
        /// <summary>
        /// Unit text in the given language.
        /// </summary>
        string GetUnitText(uint varno, uint languageid);
        /// <summary>
        /// Unit by variable number.
        /// </summary>
        ILasalUnit GetUnit(uint varno);
        /// <summary>
        /// Unit by varlabel.
        /// </summary>
        ILasalUnit GetUnit(IVarLabel vl);

        /// <summary>
        /// Checks a number before Get, so an out-of-range variable number can be caught first.
        /// </summary>
        bool IsVarNoValid(uint varno);

        /// <summary>
        /// Float check by number.
        /// </summary>
        bool IsFloat(uint varno);
        /// <summary>
        /// Float check by varlabel.
        /// </summary>
        bool IsFloat(IVarLabel vl);

        /// <summary>
        /// Reads the x-index value from the given variable number. false means no value is
        /// available.
        /// </summary>
        bool GetXIndex(out double xindex, uint xindex_varno);

    }
}
