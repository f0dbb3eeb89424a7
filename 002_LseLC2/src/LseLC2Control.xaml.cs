/*
 * Hosts a project UI inside a WPF UserControl and bridges it to an IConnectionLC2 supplied by the
 * caller. OnCreated builds the UI host, wraps the connection in LseLC2Connection, loads and runs
 * the project and reports its size. After that the caller pushes reference-list values through
 * RefListCallBack, PLC state through SetPlcState and window or tool-catalog commands through
 * CmdInterface, and finally calls OnEnd. LseLC2Connection adapts the station-based
 * ILasalConnection to that single connection: it ignores station numbers, forwards variable
 * traffic, and returns fixed values or failure for file, directory and station queries. The
 * control and the adapter share only the connection reference and the PLC state the control
 * forwards.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using LseWin.LSE.Miscellaneous;
using LseWin.LSE.WPF;
using LseWin.LSE.Project;
using LseWin.LSE.Communication;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Variables;
using System.Windows.Input;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;

namespace LseLC2
{
    public partial class LseLC2Control : UserControl, IStartUpLC2
    {
        /// <summary>
        /// Adapter around the connection passed to OnCreated; it is null before OnCreated and after
        /// OnEnd, so SetPlcState does nothing then.
        /// </summary>
        private LseLC2Connection Lc2Connection;
        /// <summary>
        /// Null before OnCreated and after OnEnd; OnInitialized, key handling, RefListCallBack and
        /// CmdInterface all check it before use.
        /// </summary>
        private ILasalProject LasalProject;
        private LseWin.LSE.ILasalUI.ILasalUIHost MainHost;
        /// <summary>
        /// Holds only the first error-type log message, so the dialog in OnCreated shows the
        /// earliest failure rather than the latest one.
        /// </summary>
        private string ErrorBoxText;

        public LseLC2Control()
        {
            // Subscribes to the process-wide unhandled-exception event, so the crash file below is
            // written for exceptions from any code in the AppDomain, not only this control.
            System.AppDomain.CurrentDomain.UnhandledException
                += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            Lc2Connection = null;
            LasalProject = null;
            ErrorBoxText = null;
            InitializeComponent();
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception Ex = e.ExceptionObject as Exception;

            if (Ex != null)
            {
                string appDataLocalDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Overwrites LseCrash.txt in the local application-data folder on each unhandled
                // exception, keeping only the most recent stack trace.
                File.WriteAllText(string.Format("{0}\\LseCrash.txt", appDataLocalDir), Ex.StackTrace.ToString());
            }
        }

        /// <summary>
        /// Setting AlreadyDone reports the touch-editor request as handled by this handler.
        /// </summary>
        void OnOpenTouchEditor(object sender, OpenTouchEditorEventArgs e)
        {
            // lc2 design nur im VOV tool
            e.AlreadyDone = true;
        }

        public bool OnCreated(out uint pixWidth, out uint pixHeight, string objName, string project_dpne, string resource_dp, string temp_dp, IConnectionLC2 con)
        {
            // The host starts at 1024 x 768, and the out parameters receive those values as
            // initial defaults; both are overwritten before either return below.
            MainHost = new LasalUIHost(0, 0, pixWidth = (uint)1024, pixHeight = (uint)768, null);
            MainViewBox.Child = MainHost as UIElement;
            Lc2Connection = new LseLC2Connection(con);
            // When no connection is given, the project receives null instead of the adapter,
            // although the adapter is still created and SetPlcState still reaches it.
            LasalProject = new LasalProject(MainHost, new LasalUIFactory(), null, con == null ? null : Lc2Connection, true, true);
            LasalProject.UserConfig.WorkspaceDirectory = temp_dp;
            LasalProject.OnOpenTouchEditor += new OnOpenTouchEditorDelegate(OnOpenTouchEditor);

            LasalProject.ResourcePath = resource_dp;
            // The log handler is attached before loading, so errors logged during load or run can
            // fill ErrorBoxText for the dialog below.
            LasalProject.OnLogMessage += new OnLogMessageDelegate(OnLogMessage);


            // Loading and running must both succeed; the size reported to the caller is then read
            // back from the host instead of using the initial values.
            if (LasalProject.LoadProjectAndOverrule(project_dpne, objName))
            {
                if (LasalProject.RunProject())
                {
                    pixWidth = (uint)MainHost.Width;
                    pixHeight = (uint)MainHost.Height;
                    return true;
                }
            }

            // On failure a zero size is reported and a modal box shows the first logged error, or
            // a generic text if none was logged; the project object is kept, so OnInitialized
            // still returns true.
            pixWidth = (uint)0;
            pixHeight = (uint)0;
            MessageBox.Show(ErrorBoxText != null ? ErrorBoxText : "unknown error occured", "ERROR: Can't open VOV", MessageBoxButton.OK, MessageBoxImage.Hand);
            return false;
        }

        /// <summary>
        /// Returns false when no project exists or the project did not handle the key; the preview
        /// overrides ignore this result and always pass the event on to the base class.
        /// </summary>
        public bool OnKeyUpDown(KeyEventArgs e, bool press)
        {
            return LasalProject != null && LasalProject.OnKeyUpDown(e, press);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            OnKeyUpDown(e, true);
            base.OnPreviewKeyDown(e);
        }
        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            OnKeyUpDown(e, false);
            base.OnPreviewKeyUp(e);
        }

        void OnLogMessage(object sender, LogMessageEventArgs e)
        {
            // Messages of any other type are ignored, and later errors never replace the first
            // one.
            if (e.MessageType == LogEntryType.LASAL_ERR && ErrorBoxText == null)
                ErrorBoxText = e.Message;
        }

        /// <summary>
        /// Reports success only while a project object exists, that is, after OnCreated and before
        /// OnEnd.
        /// </summary>
        public bool OnInitialized()
        {
            if (LasalProject != null)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Drops the adapter and ends the project; a second call finds no project and returns
        /// false.
        /// </summary>
        public bool OnEnd()
        {
            Lc2Connection = null;
            if (LasalProject != null)
            {
                LasalProject.EndProject();
                LasalProject = null;
                return true;
            }
            return false;
        }
        public void RefListCallBack(uint varno, uint value)
        {
            // Pushes a changed reference-list value into the project's variable list, which maps
            // it through the variable number.
            if (LasalProject != null)
                LasalProject.VariableList.CallbackDataChange(varno, value);
        }
        public void SetPlcState(CpState state)
        {
            if (Lc2Connection != null)
                Lc2Connection.SetPlcState(state);
        }

        /// <summary>
        /// Widens each byte to a char one to one, with no UTF-8 decoding, to build the tool-catalog
        /// string; for example, bytes 0x41 0x42 give "AB". Null data fails without creating a tool
        /// catalog.
        /// </summary>
        private bool LoadSaveToolCat(bool load, byte[] data)
        {
            if (data != null)
            {
                char[] msgs = new char[data.Length];
                for (int i = 0; i < data.Length; i++)
                    msgs[i] = (char)data[i];
                LasalToolCat toolcat = new LasalToolCat(LasalProject);
                if (load)
                    return toolcat.LoadToolCat(new string(msgs));
                else
                    return toolcat.SaveToolCat(new string(msgs), null);
            }
            return false;
        }

        /// <summary>
        /// Dispatches host commands by number. Recognized window commands and 98 and 99 return
        /// true, tool-catalog commands return their load or save result, and unknown commands, or
        /// any command while no project exists, return false. result is null in every case.
        /// </summary>
        public bool CmdInterface(uint cmd, out byte[] result, byte[] data)
        {
            result = null;
            if (LasalProject != null)
            {
                switch (cmd)
                {
                    case (uint)LseWin.LSE.Variables.LasalToolCat.LC2ToolCatCommands.LSE_VISTOOLS_CMD_CLOSE:
                        LasalProject.HideShowWindows(true);
                        return true;
                    case (uint)LseWin.LSE.Variables.LasalToolCat.LC2ToolCatCommands.LSE_VISTOOLS_CMD_OPEN:
                        LasalProject.HideShowWindows(false);
                        return true;

                    case (uint)LseWin.LSE.Variables.LasalToolCat.LC2ToolCatCommands.LSE_VISTOOLS_CMD_SET_SIZE:
                        // data must hold at least 8 bytes: two 32-bit integers in machine byte
                        // order, the first at offset 0 and the second at offset 4; null data is
                        // accepted and ignored.
                        if (data != null)
                            LasalProject.SetNewSize(BitConverter.ToInt32(data, 0), BitConverter.ToInt32(data, 4));
                        return true;
                    case (uint)LseWin.LSE.Variables.LasalToolCat.LC2ToolCatCommands.LSE_VISTOOLS_CMD_SET_POS:
                        if (data != null)
                            LasalProject.SetNewPos(BitConverter.ToInt32(data, 0), BitConverter.ToInt32(data, 4));
                        return true;
                    case (uint)LseWin.LSE.Variables.LasalToolCat.LC2ToolCatCommands.LSE_VISTOOLS_CMD_SET_FOCUS:
                        if (data != null)
                        {
                            // Assembles the handle from the first four bytes, least significant
                            // first: bytes 0x78 0x56 0x34 0x12 give 0x12345678, which is then
                            // stored as an int.
                            uint hwnd = (uint)data[3];
                            hwnd <<= 8;
                            hwnd += (uint)data[2];
                            hwnd <<= 8;
                            hwnd += (uint)data[1];
                            hwnd <<= 8;
                            hwnd += (uint)data[0];
                            LasalProject.Lc2Hwnd = (int)hwnd;
                        }
                        return true;
                    // Commands 98 and 99 are accepted and do nothing.
                    case 98:
                        return true;
                    case 99:
                        return true;
                    case (uint)LseWin.LSE.Variables.LasalToolCat.LC2ToolCatCommands.LSE_VISTOOLS_CMD_SAVE_TOOLCAT:
                        return LoadSaveToolCat(false, data);
                    case (uint)LseWin.LSE.Variables.LasalToolCat.LC2ToolCatCommands.LSE_VISTOOLS_CMD_LOAD_TOOLCAT:
                        return LoadSaveToolCat(true, data);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Adapts ILasalConnection to a single IConnectionLC2. Station numbers are ignored, and most
    /// calls that need the connection return false or default outputs when it is null.
    /// </summary>
    internal class LseLC2Connection : ILasalConnection
    {
        private IConnectionLC2 Lc2Con;
        /// <summary>
        /// Nesting counter behind SuppressDynamic: each true adds one and each false subtracts one.
        /// </summary>
        uint suppress;
        /// <summary>
        /// Set when StartRefList is requested while suppressed, so the start can be performed once
        /// the counter returns to zero; cleared by ClearRefList(reflist).
        /// </summary>
        bool isstart;
        /// <summary>
        /// Stored and returned by the alive-timeout members; nothing in this class acts on it.
        /// </summary>
        int alive_timeout;
        CpState plcState;

        public LseLC2Connection(IConnectionLC2 con)
        {
            suppress = 0;
            isstart = false;
            alive_timeout = 1000;
            // Stays CP_RESTART until the control forwards a state through SetPlcState.
            plcState = CpState.CP_RESTART;
            Lc2Con = con;
            Static = true;
        }

        #region ILasalConnection Members

        public bool Static { get; set; }

        public bool SuppressDynamic
        {
            get
            {
                if (suppress > 0)
                    return true;
                else
                    return false;
            }
            set
            {
                // Each false must follow a matching true; the counter is unsigned, so an unmatched
                // false wraps it to 4294967295, and it then reads as suppressed.
                if (value)
                    suppress++;
                else
                    suppress--;

                // For example, true, StartRefList, true, false, false starts the list at the final
                // false. isstart is not cleared here, so every later return to zero starts the
                // list again until ClearRefList(reflist) runs.
                if (suppress == 0 && isstart)
                    // start debugger RefList
                    StartRefList(0, CpReflist.CpReflist_A);
            }
        }

        public uint GetMaxNumberOfStations()
        {
            // Fixed limit, independent of the connection.
            return 255;
        }

        public bool AddRefList(uint station, uint varno, SRLVarInfo vari, uint reftime, CpReflist reflist)
        {
            // Only varno and vari.dwAddr reach the connection; station and reflist are dropped.
            return (Lc2Con == null ? false : Lc2Con.AddRefList(varno, vari.dwAddr, reftime));
        }

        /// <summary>
        /// Unlike the station overload, this one also forgets a start that is pending because of
        /// suppression.
        /// </summary>
        public void ClearRefList(CpReflist reflist)
        {
            isstart = false;
            if (Lc2Con != null)
                Lc2Con.ClearRefList();
        }

        public bool ClearRefList(uint station, CpReflist reflist)
        {
            return (Lc2Con == null ? false : Lc2Con.ClearRefList());
        }

        public bool Execute(uint station, out IRESULT_Stream rx, ICMD_Stream tx)
        {
            // tx is cast to DataStream so its raw bytes can be sent through the byte-array
            // overload.
            return Execute(station, out rx, ((DataStream)tx).GetData());
        }

        public bool Execute(uint station, out IRESULT_Stream rx, byte[] tx)
        {
            // rx is always a new stream, but it is filled only when the connection call succeeds;
            // on failure it is returned as created.
            rx = new IRESULT_Stream();
            byte[] resultdata;
            if (Lc2Con != null && Lc2Con.Execute(out resultdata, tx))
            {
                ((DataStream)rx).SetData(resultdata);
                return true;
            }
            return false;
        }

        public bool GetVarInfo(uint station, out SRLVarInfo dst, byte[] varname)
        {
            dst = new SRLVarInfo();
            if (Lc2Con != null)
                dst.dwAddr = Lc2Con.GetVarInfo(varname);

            // An address of zero counts as not found, which is also the result when there is no
            // connection.
            if (dst.dwAddr == 0)
                return false;

            return true;
        }

        /// <summary>
        /// The online and offline members are no-ops that report success without touching the
        /// connection.
        /// </summary>
        public void Offline()
        {
        }

        public bool Offline(uint station)
        {
            return true;
        }

        public bool Online(uint station)
        {
            return true;
        }

        public uint Online(string connection)
        {
            return 256;
        }

        public bool ServerRead(uint station, out uint value, SRLVarInfo lasalid, bool call_read_method)
        {
            if (Lc2Con != null)
                return Lc2Con.ServerRead(out value, lasalid.dwAddr, call_read_method);

            value = 0;
            return false;
        }

        /// <summary>
        /// Per-item ServerRead results are ignored, and true is returned whenever a connection
        /// exists; lasalid must hold at least no entries.
        /// </summary>
        public bool ServerListRead(uint station, out uint[] value, uint[] lasalid, uint no, bool call_read_method)
        {
            if (Lc2Con != null)
            {
                value = new uint[no];
                for (uint i = 0; i < no; i++)
                    Lc2Con.ServerRead(out value[i], lasalid[i], call_read_method);
                return true;
            }
            value = null;
            return false;
        }

        public bool ServerWrite(uint station, uint value, SRLVarInfo lasalid, out bool modified_write)
        {
            if (Lc2Con != null)
            {
                return Lc2Con.ServerWrite(value, lasalid.dwAddr, out modified_write);
            }
            modified_write = false;
            return false;
        }

        /// <summary>
        /// As in ServerListRead, per-item results and modified flags are discarded, and success
        /// means only that a connection exists.
        /// </summary>
        public bool ServerListWrite(uint station, uint[] lasalid, uint[] value, uint no)
        {
            if (Lc2Con != null)
            {
                bool b;
                for (uint i = 0; i < no; i++)
                    Lc2Con.ServerWrite(value[i], lasalid[i], out b);
                return true;
            }
            return false;
        }

        /// <summary>
        /// While suppressed, the start is only recorded and reported as successful; the
        /// SuppressDynamic setter performs it once the counter reaches zero.
        /// </summary>
        public bool StartRefList(uint station, CpReflist reflist)
        {
            if (suppress > 0)
            {
                    isstart = true;
                    return true;
            }
            return (Lc2Con == null ? false : Lc2Con.StartRefList());
        }

        public bool StringRead(uint station, out string text, SRLVarInfo lasalid)
        {
            if (Lc2Con != null)
                return Lc2Con.StringRead(out text, lasalid.dwAddr);
            text = null;
            return false;
        }

        public bool StringWrite(uint station, string text, SRLVarInfo lasalid, bool unicode)
        {
            return (Lc2Con == null ? false : Lc2Con.StringWrite(text, lasalid.dwAddr, unicode));
        }

        public bool OnInitialized()
        {
            return true;
        }

        public void OnEnd()
        {
        }

        public void Run()
        {
        }

        public uint GetPlcCrc(uint station)
        {
            return 1234;
        }

        public uint GetLoaderVersion(uint station)
        {
            return 1234;
        }

        public uint GetLasalOsVersion(uint station)
        {
            return 0;
        }

        public ProjectInfo GetLasalProjectInfo(uint station)
        {
            return null;
        }

        public byte[] GetGlobalData(uint station, string name, uint size)
        {
            return null;
        }

        public IBuffer<uint>[] GetStationNumberCollection()
        {
            return null;
        }

        public uint[] GetStationNumberCollection(uint station)
        {
            return null;
        }

        public uint[] GetLocalStationNumberCollection()
        {
            return null;
        }

        public bool IsLocal(uint station)
        {
            return false;
        }

        /// <summary>
        /// This member and the file, directory and search members below fail without touching the
        /// connection, setting their outputs to null, zero or None.
        /// </summary>
        public bool SendFileToPlc(uint station, string dpne, byte[] src, DDeAttribute attr, ProgressInPercentDelegate progress)
        {
            return false;
        }

        public byte[] LoadFileFromPlc(uint station, string dpne, ProgressInPercentDelegate progress)
        {
            return null;
        }

        public byte[] LoadFilePartFromPlc(uint station, string dpne, uint offset, uint length, ProgressInPercentDelegate progress)
        {
            return null;
        }

        public void SendVisuReady()
        {
        }

        public int GetAliveTimeOut(uint station)
        {
            return alive_timeout;
        }

        /// <summary>
        /// The value is stored unchanged, and GetAliveTimeOut returns it for any station.
        /// </summary>
        public bool SetAliveTimeOut(uint station, int timeout_second)
        {
            alive_timeout = timeout_second;
            return true;
        }

        public CpState GetPlcState(uint station)
        {
            return plcState;
        }

        public bool IsAnyExternStationConnected()
        {
            return false;
        }

        public bool AddPlcReceiver(ILasalPlcReciever receiver)
        {
            return false;
        }

        /// <summary>
        /// Exposes the raw host connection as the port id for every station.
        /// </summary>
        public Object GetPortId(uint station)
        {
            return Lc2Con;
        }

        public bool FindFirst(uint station, string namePattern, DDeAttribute include_mask, DDeAttribute exclude_mask, out ILasalDDeInfo info)
        {
            info = null;
            return false;
        }

        public bool FindNext(uint station, out ILasalDDeInfo info)
        {
            info = null;
            return false;
        }

        public bool FindClose(uint station)
        {
            return false;
        }

        public bool GetFileInfoFromPlc(uint station, string dpne, out uint length, out uint date, out uint time, out DDeAttribute attribute)
        {
            length = 0;
            date = 0;
            time = 0;
            attribute = DDeAttribute.None;
            return false;
        }

        public bool GetDriveList(uint station, out char[] list)
        {
            list = null;
            return false;
        }

        public bool DeleteFile(uint station, string dpne, ProgressInPercentDelegate progress)
        {
            return false;
        }

        public bool DeleteDirectory(uint station, string dp, ProgressInPercentDelegate progress)
        {
            return false;
        }

        public bool MakeDirectory(uint station, string dp)
        {
            return false;
        }

        public bool CopyFile(uint station, string dpne_src, string dpne_dst, ProgressInPercentDelegate progress)
        {
            return false;
        }

        public bool CopyDirectory(uint station, string dp_src, string dp_dst, ProgressInPercentDelegate progress)
        {
            return false;
        }

        public bool GetDiskSpace(uint station, string drive, out ulong disc_space, out ulong free_space)
        {
            disc_space = 0;
            free_space = 0;
            return false;
        }

        public bool RenameFileOrDirectory(uint station, string dpne_src, string dpne_dst)
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Called from LseLC2Control.SetPlcState; GetPlcState then returns this value for any
        /// station.
        /// </summary>
        public void SetPlcState(CpState state)
        {
            plcState = state;
        }

        /// <summary>
        /// Operating-system transfer, reset and restart all fail here without contacting the
        /// connection.
        /// </summary>
        public bool SendOpSysToPlc(uint station, String file_name)
        {
            return false;
        }

        public bool ResetPlc(uint station)
        {
            return false;
        }

        public bool RestartPlc(uint station)
        {
            return false;
        }

        /// <summary>
        /// No special data list is provided; callers always receive null.
        /// </summary>
        public uint[] GetDataListSpecial(uint station, uint[] pAddr, uint[] pLen, uint dwCount)
        {
            return null;
        }
    }
}
