using System;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Units;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;


namespace LseWin.LSE.Variables
{
    /// <summary>
    /// One controller variable: identity (label, station, CRC keys), limits, format and scheme
    /// indices, texts, and read, write and convert operations.
    /// </summary>
    public interface ILasalVariable : IListMember, IDisposable
    {
        /// <summary>
        /// uint value with a setter.
        /// </summary>
        uint Scope { get; set; }

        /// <summary>
        /// Settable flag. Callers check it before using the variable.
        /// </summary>
        bool Killed { get; set; }

        /// <summary>
        /// Raw bytes. GetVarNo accepts a byte[] label as well as a string.
        /// </summary>
        byte[] Label { get; set; }

        /// <summary>
        /// Get-only; fixed for the variable's lifetime through this interface.
        /// </summary>
        uint Station { get; }

        /// <summary>
        /// Type from OnlineEvnofen.Lasal32. IsTypeString and IsTypeNumeric query it.
        /// </summary>
        VarType Vartype { get; }

        uint Classid { get; }

        /// <summary>
        /// Ushort format code.
        /// </summary>
        ushort Format { get; set; }

        bool LeadingZero { get; set; }

        /// <summary>
        /// IVarLabel, so a limit may be a constant or another variable.
        /// </summary>
        IVarLabel LoLimit { get; set; }

        /// <summary>
        /// IVarLabel, like LoLimit.
        /// </summary>
        IVarLabel HiLimit { get; set; }

        /// <summary>
        /// Signed 32-bit. Per ILasalVariableList.MakeVariableCrc, bit 31 acts as the sign.
        /// </summary>
        int Crc32 { get; set; }

        /// <summary>
        /// Get-only. Combines the CRC32 with the station into a 64-bit key, the same key
        /// ILasalSRam.OnChange receives.
        /// </summary>
        ulong Crc64 { get; }

        /// <summary>
        /// Ushort index into the state schemes.
        /// </summary>
        ushort IndexStatescheme { get; set; }

        /// <summary>
        /// Ushort index into the unit list; see ILasalUnitService.Get(uint).
        /// </summary>
        ushort IndexUnit { get; set; }

        ushort IndexUnitscheme { get; set; }

        ushort IndexMenu { get; set; }

        /// <summary>
        /// Ushort bit offset.
        /// </summary>
        ushort BitOffset { get; set; }

        uint IndexHostname { get; set; }

        IAnyPara Text1 { get; set; }

        IAnyPara Text2 { get; set; }

        IAnyPara Text3 { get; set; }

        IAnyPara Text4 { get; set; }

        /// <summary>
        /// Ushort access number.
        /// </summary>
        ushort Accessno { get; set; }

        ushort UserConfig { get; set; }

        /// <summary>
        /// Settable chkbit link. See IChkBitLinkM for the rule against overloading when its Varno
        /// is used.
        /// </summary>
        IChkBitLinkM ChkBit { get; set; }

        /// <summary>
        /// Array of linked varlabels. May be null or empty; RoamLinkVl looks a link up by
        /// LinkVlType.
        /// </summary>
        ILinkVl[] MemLinkvl { get; set; }

        byte Physic { get; set; }

        uint Reftime { get; set; }

        uint Statistic_Group { get; set; }

        uint Statistic_Parameter { get; set; }

        bool SubElement { get; set; }

        bool VarGlobal { get; set; }

        /// <summary>
        /// Child variable numbers. AddChild adds one; the array may be empty.
        /// </summary>
        uint[] Childs { get; set; }

        /// <summary>
        /// Get-only; ILasalUnit.Recalculate takes this flag as is_float.
        /// </summary>
        bool IsFloat { get; }

        bool OnlyAscii { get; set; }

        /// <summary>
        /// Project the variable belongs to
        /// </summary>
        ILasalProject Project { get; }

        /// <summary>
        /// Custom callback method
        /// </summary>
        /// <param name="newdata">value data after processing</param>
        /// <returns>false = halts downstream processing, true = continues</returns>
        bool CallbackDataChange(uint newdata);

        /// <summary>
        /// Kopiert die interne Error-Result-Queue des ServerTasks in das Variablen.Objekt, 
        /// zu Debugging-Zwecken.
        /// Entwicklungsfunktion.
        /// Soll die "letzten" ResultPackete der im RefList-Task erkannten
        /// Fehlerergebnisse im so genannte Error-Queue. 
        /// </summary>
        void InvalidateResult();

        /// <summary>
        /// Adding opereation as child to variable.
        /// </summary>
        /// <param name="varno">index number of variable to add</param>
        void AddChild(uint varno);

        /// <summary>
        /// Bult the request structur to the server task. Send var info to the ServerTask.
        /// </summary>
        ILasalVariableResult AddRefList(uint varno, bool staticreflist);

        /// <summary>
        /// Checks one value against the limits. ILasalVariableList.CheckLimit does the same by
        /// variable number.
        /// </summary>
        bool CheckLimit(double val);

        /// <summary>
        /// Returns the default limits; GetLimit returns the current ones.
        /// </summary>
        void GetDefaultLimit(out double lolim, out double hilim);

        /// <summary>
        /// Reads the SRLVarInfo identity; SetLasalId writes it back.
        /// </summary>
        void GetLasalId(out SRLVarInfo lid);

        void SetLasalId(SRLVarInfo lid);

        /// <summary>
        /// Returns the current limits; false means they could not be determined.
        /// </summary>
        bool GetLimit(out double lolim, out double hilim);

        /// <summary>
        /// Same shape as GetLimit, with limits derived through digit settings.
        /// </summary>
        bool GetLimitDigit(out double lolim, out double hilim);

        /// <summary>
        /// Query Text from Server
        /// </summary>
        /// <param name="dest">Destination Text</param>
        /// <returns>true => Success,  false => Error</returns>
        bool GetString(out string dest);

        /// <summary>
        /// Query Text from Server
        /// </summary>
        /// <param name="vtxno">type from text, whitch will query from server<para>
        /// TXT_Variable            BASX-32
        /// TXT_Unit                BASX-33
        /// TXT_OutOfRange          BASX-34
        /// TXT_ActOutOfRange       BASX-35
        /// TXT_SetOutOfRange       BASX-36
        /// TXT_ActLowerLimited     BASX-37
        /// TXT_ActUpperLimited     BASX-38
        /// TXT_SetLowerLimited     BASX-39
        /// TXT_SetUpperLimited     BASX-40
        /// TXT_ChkBitError         BASX-156
        /// TXT_ChkBitError2        BASX-160
        /// TXT_MemLinkVar          BASX-159
        /// 
        /// BASX-53     Unnamed
        /// BASX-64     %d. Bit
        /// BASX-74     nicht quittierbarer Fehler
        /// BASX-75     ChkBit überflüssig
        /// BASX-157    ChkBit(s) löschen
        /// BASX-166    Bit kann nicht gesetzt werden
        /// /// </para>
        /// </param>
        /// <returns>Text</returns>
        string GetServerText(uint vtxno);

        /// <summary>
        /// Query Text from Server
        /// </summary>
        /// <param name="vtxno">type from text, whitch will query from server</param>
        /// <param name="languageid">language specification. Example: ENGLISH, GERMEN FRENCH CHINESE etc...</param>
        /// <returns>Text</returns>
        string GetServerText(uint vtxno, uint languageid);

        /// <summary>
        /// Query the unit of the variable. Respects the labeled scheme overlaying
        /// </summary>
        /// <param name="scheme_overlay">Varlabel contains link and unit-scheme-link-Label</param>
        /// <returns>unit</returns>
        ILasalUnit GetUnit(IVarLabel scheme_overlay);

        /// <summary>
        /// Query the unit of the variable. Respects the labeled scheme overlaying
        /// </summary>
        /// <param name="scheme_overlay">Varlabel contains link and unit-scheme-link-Label</param>
        /// <returns>unit</returns>
        string GetUnitText(IVarLabel scheme_overlay);

        /// <summary>
        /// Query the unit of the variable. Respects the labeled scheme overlaying
        /// </summary>
        /// <param name="scheme_overlay">Varlabel contains link and unit-scheme-link-Label</param>
        /// <param name="languageid">language specification. Example: ENGLISH, GERMEN FRENCH CHINESE etc...</param>
        /// <returns>unit</returns>
        string GetUnitText(IVarLabel scheme_overlay, uint languageid);

        /// <summary>
        /// Query the value of the variable
        /// </summary>
        /// <param name="dest">value</param>
        /// <returns>true => Success,  false => Error</returns>
        bool GetValue(out double dest, bool cheat, bool make_valid_result);

        /// <summary>
        /// Overloading. Universal interfaces-Method for
        /// Procnet-Code.
        /// In this Implementation, Variable<para>
        /// - Call SetString()</para>
        /// </summary>
        /// <param name="text">value source</param>
        /// <param name="unicode">Client string is unicode</param>
        /// <returns>true => Success,  false => Error</returns>
        bool SetString(string text, bool unicode);

        /// <summary>
        /// Overloading. Universal interfaces-Method for
        /// Procnet-Code.
        /// In this Implementation, Variable<para>
        /// - Call SetString()</para>
        /// </summary>
        /// <param name="val">value source</param>
        /// <param name="bitno">Numerical bit 0..63 to set value</param>
        /// <returns>true => Success,  false => Error</returns>
        bool SetValue(double val, int bitno);

        /// <summary>
        /// Variable marked to delete from ref-list.
        /// </summary>
        void DeleteRefreshList();

        /// <summary>
        /// Opens the connection, convert the value , write retentive flag, close connection.
        /// </summary>
        /// <returns>true if ok</returns>
        bool SetRetentive();

        /// <summary>
        /// Conert variable value to PLC Code.
        /// </summary>
        /// <param name="dest">physical value for processing</param>
        /// <param name="val">Value for Backconversion</param>
        /// <returns>true => Success, false => Not exactly</returns>
        bool ConvertToPlcData(out uint dest, ref double val);

        /// <summary>
        /// Conert variable value from PLC Code to servertool code.
        /// Converts  *visualisation data* to *task value*, not to local ui - values.
        /// *visualisation data* is not the same as *physical data* because of Lassal-Conventions.
        /// </summary>
        /// <param name="dest">physical value for processing</param>
        /// <param name="src">visualisation data / variable value</param>
        /// <returns>true => Success, false => Not exactly</returns>
        bool ConvertToVisData(out double dest, uint src);

        /// <summary>
        /// Tested, if variable result is a string.
        /// </summary>
        /// <returns>true: Variable is a string</returns>
        bool IsTypeString();

        /// <summary>
        /// Tested, if variable result is a number.
        /// </summary>
        /// <returns>true: Variable is a number</returns>
        bool IsTypeNumeric();

        /// <summary>
        /// Executer for native functions in plc
        /// </summary>
        bool Execute(out IRESULT_Stream rx, ushort functionnumber, byte[] data, uint datalength);

        /// <summary>
        /// PrePosts or stores the variable value result
        /// </summary>
        ILasalVariableResult PrepaireData();

        /// <summary>
        /// Minimal kommunikation. Using services
        /// </summary>
        bool MakeLasalID(byte[] name);

        /// <summary>
        /// Reports whether this variable object is usable. ILasalVariableList.IsVarNoValid checks
        /// by number instead.
        /// </summary>
        bool IsVariableValid();

        /// <summary>
        /// Service. To watching at name for retentive
        /// (also scheme-overlayd varlabels)
        /// </summary>
        /// <returns>True if is retentive, false ist not retentive</returns>
        bool IsLocalRetentive();

        /// <summary>
        /// Query state representation scheme for visibility and write protection.
        /// </summary>
        /// <param name="visible">visiblitiy result</param>
        /// <param name="writeprotected">write protection result</param>
        void GetStateFlags(out bool visible, out bool writeprotected);

        /// <summary>
        /// Connecting this variable to the anonymous, auto-operating Plc-Code.
        /// Connection Type/Instance + Station.
        /// </summary>
        /// <param name="vltype">Type/Instance from data in plc</param>
        IVarLabel RoamLinkVl(LinkVlType vltype);
    }
}
