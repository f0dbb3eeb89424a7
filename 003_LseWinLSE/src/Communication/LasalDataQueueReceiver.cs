using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;
using System;
namespace LseWin.LSE.Communication
{
    /// <summary>
    /// Handles all communication regarding data queue functions for ST5 Controller
    /// </summary>
    public class LasalDataQueueReceiver : ILasalDataQueueReceiver
    {
        private const ushort FC_GETALARMCONFIG = 1;
        private const ushort FC_ALARM_QUIT = 3;
        private const ushort FC_ALARM_QUITGROUP = 4;
        private const ushort FC_GETUNREGALARMID = 6;
        private const ushort FC_GETALARMCONFIGUNREG = 7;

        private const ushort FC_OPEN = 200;
        private const ushort FC_CLOSE = 201;
        private const ushort FC_GETDAT = 202;
        private const ushort FC_SETACTUAL = 203;
        private const ushort FC_READNO = 204;
        private const ushort FC_VERSION = 205;

        /// <summary>
        /// Referenz to the used project
        /// </summary>
        protected ILasalProject project;

        /// <summary>
        /// Handle of the buffer in the plc. (returned by fc open)
        /// </summary>
        protected uint handle;

        /// <summary>
        /// Lasal variables id. (from lasal server (see OnlineEvnofen.Lasal32))
        /// </summary>
        protected uint lasalid;

        /// <summary>
        /// Station in CANopen segment.
        /// </summary>
        protected uint station;

        /// <summary>
        /// Connected with plc?
        /// </summary>
        protected bool onlinestate;

        /// <summary>
        /// Lasal server variable. (LSE variable)
        /// </summary>
        protected IVarLabel varlabel;

        /// <summary>
        /// Index of last buffered record.
        /// If validation is not used. This is the number of bufferd records.
        /// </summary>
        public uint ValidationIndex { get; private set; }

        /// <summary>
        /// Size of one record in byte.
        /// This matches the size of the used supersocket in bytes.
        /// </summary>
        public uint EntrySize { get; private set; }

        /// <summary>
        /// Maximum number of recores for this fifo.
        /// </summary>
        public uint EntryCount { get; private set; }

        /// <summary>
        /// Version of field control.
        /// </summary>
        public uint Version { get; private set; }

        /// <summary>
        /// Creates a new ST5 lasal data queue handler.
        /// </summary>
        /// <param name="main">LSE project</param>
        public LasalDataQueueReceiver(ILasalProject main)
        {
            project = main;

            ValidationIndex = 0;
            EntrySize = 0;
            onlinestate = false;

            // uint.MaxValue marks that no buffer handle has been returned by Open yet.
            handle = uint.MaxValue;
            lasalid = 0;
            station = 123;
            varlabel = null;

            Version = 0;
        }

        /// <summary>
        /// Returns the id of the own application.
        /// </summary>
        /// <returns>Application id</returns>
        public virtual uint GetApplicationId()
        {
            return project.UserConfig.ApplicationId;
        }

        /// <summary>
        /// Called from Read(uint, uint) to recieve a single record.
        /// </summary>
        /// <param name="data">Record data</param>
        /// <param name="offset">Offset from data to recieve.Data++</param>
        /// <param name="index">Index of Record.</param>
        /// <param name="overflow">True if a buffer overflow happend.</param>
        public virtual void RecieveSingleRecord(byte[] data, uint offset, uint index, bool overflow)
        {
        }

        /// <summary>
        /// Connects with lasal controller and opens communication so that data can be recieved.
        /// </summary>
        /// <param name="plc_ClsServerName">Class server name from lasal server.</param>
        /// <param name="plc_StationNumber">Station in CANopen segment.</param>
        /// <param name="use_Validation">If true the index of the next record will be automatically validated.</param>
        /// <param name="start_at_zero">instead of start with ValidationIndex start with 0</param>
        /// <returns>True if successful</returns>
        public bool Open(string plc_ClsServerName, uint plc_StationNumber, bool use_Validation, bool start_at_zero)
        {
            if (!onlinestate)
            {
                lasalid = 0;

                SRLVarInfo info;
                IVarLabel info_label = new VarLabel(plc_ClsServerName, plc_StationNumber, project);

                if (project.VariableList.GetLasalId(out info, (uint)info_label.Value))
                {
                    lasalid = info.dwAddr;

                    if (lasalid != 0)
                    {
                        varlabel = info_label;
                    }
                }

                // The controller is only asked for the variable address when the project variable
                // list gave no usable id. A zero address from either source means the buffer
                // cannot be opened.
                if (lasalid == 0 && project.Connection.Online(plc_StationNumber))
                {
                    byte[] str;
                    LasalStringLib.StrCpy(out str, plc_ClsServerName);

                    if (project.Connection.GetVarInfo(plc_StationNumber, out info, str))
                    {
                        lasalid = info.dwAddr;
                    }
                }

                if (lasalid != 0)
                {
                    ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_OPEN);
                    cmd.AddConstant(GetApplicationId());
                    cmd.AddConstant((uint)(use_Validation ? 1 : 0));

                    IRESULT_Stream result;

                    if (project.Connection.Execute(plc_StationNumber, out result, cmd))
                    {
                        // The reply must hold five 32-bit parameters plus a 2-byte header, so at
                        // least 22 bytes, before handle, index, size and count are taken. A
                        // shorter reply leaves the receiver offline.
                        if (result.GetResultLengthInByte() >= 5 * 4 + 2)
                        {
                            uint tmp;

                            // Parameter 2 is not read here. Only handle (0), validation index (1),
                            // entry size (3) and entry count (4) are used.
                            result.GetParameter(out handle, 0);

                            result.GetParameter(out tmp, 1);
                            // With start_at_zero the index from the controller is dropped, so the
                            // caller reads from record 0 again and does not resume after the last
                            // validated record.
                            ValidationIndex = start_at_zero ? 0 : tmp;

                            result.GetParameter(out tmp, 3);
                            EntrySize = tmp;

                            result.GetParameter(out tmp, 4);
                            EntryCount = tmp;

                            station = plc_StationNumber;
                            onlinestate = true;
                        }

                        // This runs whenever Execute succeeds, even after a short reply.
                        // GetVersion itself does nothing unless onlinestate has just been set.
                        GetVersion();
                    }
                }
            }

            return onlinestate;
        }

        /// <summary>
        /// Connects with lasal controller and opens communication so that data can be recieved.
        /// </summary>
        /// <param name="plc_ClsServerName">Class server name from lasal server.</param>
        /// <param name="plc_StationNumber">Station in CANopen segment.</param>
        /// <param name="use_Validation">If true the index of the next record will be automatically validated.</param>
        /// <returns>True if successful</returns>
        public bool Open(string plc_ClsServerName, uint plc_StationNumber, bool use_Validation)
        {
            return Open(plc_ClsServerName, plc_StationNumber, use_Validation, false);
        }

        /// <summary>
        /// Closes communication.
        /// After this it is not possible to Read(uint, uint).
        /// </summary>
        public void Close()
        {
            if (onlinestate)
            {
                ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_CLOSE);
                cmd.AddConstant(handle);

                IRESULT_Stream result;

                project.Connection.Execute(station, out result, cmd);

                // The receiver goes offline even when the close command fails, so Close is never
                // retried on the controller.
                onlinestate = false;
            }
        }

        private void GetVersion()
        {
            if (onlinestate)
            {
                ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_VERSION);
                cmd.AddConstant(handle);

                IRESULT_Stream result;

                if (project.Connection.Execute(station, out result, cmd) &&
                    (result.GetResultLengthInByte() >= 6))
                {
                    uint tmp;

                    // Version gates alarm features. GetUnregisteredAlarms does nothing below 2,
                    // and Version stays 0 if this command fails.
                    result.GetParameter(out tmp, 0);

                    Version = tmp;
                }
            }
        }

        /// <summary>
        /// Read records from the queue on plc.
        /// </summary>
        /// <param name="startindex">First index to recieve.</param>
        /// <param name="no">Number of records to recieve.</param>
        /// <returns>Number of records recieved.</returns>
        public uint Read(uint startindex, uint no)
        {
            uint record_count = 0;

            if (onlinestate && no > 0)
            {
                ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_GETDAT);
                cmd.AddConstant(handle);
                cmd.AddConstant(startindex);
                cmd.AddConstant(no);

                IRESULT_Stream result;

                if (project.Connection.Execute(station, out result, cmd) && result.GetResultLengthInByte() >= 10)
                {
                    DataStream data_result = result;

                    byte[] data = data_result.GetData();

                    uint tmp;

                    result.GetParameter(out tmp, 0);
                    // Parameter 0 is the first index the controller actually delivers. The gap to
                    // the requested start is counted as received, so skipped records still move
                    // the caller forward. Example: start 10 and returned 13 counts 3 before any
                    // data is handed on.
                    record_count = tmp - startindex;
                    startindex = tmp;

                    result.GetParameter(out tmp, 1);

                    bool overflow = false;

                    // The top bit of the count word flags a buffer overflow, and the lower 31 bits
                    // are the record count. Example: 0x80000004 means overflow with 4 records.
                    if ((tmp & 0x80000000) == 0x80000000)
                    {
                        overflow = true;
                        tmp &= 0x7FFFFFFF;
                    }

                    // A reply with more records than requested is dropped entirely, so no data
                    // beyond the requested range is handed on.
                    if (tmp <= no)
                    {
                        // Record data starts after the 14-byte header. Each later record follows
                        // at EntrySize steps, for example 14, 14+EntrySize, and so on.
                        uint dataoffset = 14;

                        while (tmp > 0)
                        {
                            RecieveSingleRecord(data, dataoffset, startindex, overflow);

                            // The overflow flag is passed only with the first record of a batch.
                            overflow = false;

                            no--;
                            tmp--;
                            startindex++;
                            record_count++;
                            dataoffset += EntrySize;
                        }
                    }
                }
            }

            return record_count;
        }

        /// <summary>
        /// Calls Read(uint, uint) into loop until no == 0.
        /// </summary>
        /// <param name="startindex">First index to recieve.</param>
        /// <param name="no">Number of records to recieve.</param>
        /// <returns>Number of records recieved.</returns>
        public uint ReadLoop(uint startindex, uint no)
        {
            uint record_count = 0;

            if (onlinestate && no > 0)
            {
                uint continuousfail = 0;

                while (no > 0)
                {
                    // Each pass asks for what is still missing, starting after the records already
                    // counted.
                    uint count = Read(startindex + record_count, no);

                    if (count == 0)
                    {
                        continuousfail++;

                        // After six reads in a row with no records, the loop stops and returns
                        // what it has counted so far.
                        if (continuousfail > 5)
                        {
                            no = 0; //this will end the loop
                        }
                    }
                    else
                    {
                        continuousfail = 0;
                    }

                    // If one read reports more than is still wanted, it is not counted and the
                    // loop ends. This also keeps no from wrapping below zero.
                    if (count > no)
                    {
                        no = 0;
                        count = 0;
                    }

                    record_count += count;
                    no -= count;
                }
            }

            return record_count;
        }

        /// <summary>
        /// Tries to recieve all buffered records on plc.
        /// </summary>
        /// <returns></returns>
        public bool ReadAllBuffered()
        {
            double dvalue;

            if (onlinestate && project.VariableList.GetValue(out dvalue, varlabel, false, false))
            {
                uint value = (uint)dvalue;
                uint index = 0;

                // The controller holds at most EntryCount records, so only the newest ones are
                // read. Example: value 1200 with EntryCount 1000 reads indices 200 to 1199.
                if (value > EntryCount)
                {
                    index = value - EntryCount;
                    value = EntryCount;
                }

                // Success means every requested record was counted, skipped indices included.
                if (ReadLoop(index, value) == value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Validates the specified index.
        /// </summary>
        /// <param name="index">Index to validate</param>
        /// <returns>True if successful</returns>
        public bool Validate(uint index)
        {
            bool result_ = false;

            if (onlinestate)
            {
                ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_SETACTUAL);
                cmd.AddConstant(handle);
                cmd.AddConstant(index);

                IRESULT_Stream result;

                if (project.Connection.Execute(station, out result, cmd))
                {
                    if (result.GetResultLengthInByte() >= 6)
                    {
                        result_ = true;

                        // ValidationIndex changes only after the controller confirms the command
                        // with a reply of at least 6 bytes.
                        ValidationIndex = index;
                    }
                }
            }

            return result_;
        }

        /// <summary>
        /// Returns the number of records currently buffered on the controller.
        /// </summary>
        /// <param name="no">Number of buffered records</param>
        /// <returns>True if fc succesful</returns>
        public bool GetNumberOfEntriesInPlc(out uint no)
        {
            if (onlinestate)
            {
                double tmp;

                //try to read it from server variable (is faster)
                if (project.VariableList.GetValue(out tmp, varlabel, true, false))
                {
                    no = (uint)tmp;

                    return true;
                }

                //else new fc every time
                ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_READNO);

                IRESULT_Stream result;

                if (project.Connection.Execute(station, out result, cmd) && result.GetResultLengthInByte() >= 6)
                {
                    result.GetParameter(out no, 0);

                    return true;
                }
            }

            no = 0;

            return false;
        }

        /// <summary>
        /// Returns all unregistered alarms.
        /// </summary>
        /// <param name="mem_station">Stations used in project.</param>
        /// <returns>True if successful</returns>
        public bool GetUnregisteredAlarms(uint[] mem_station)
        {
            if (onlinestate && Version >= 2)
            {
                uint debug = 0;
                uint fetch_no = 0;

                do
                {
                    ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_GETUNREGALARMID);
                    cmd.AddConstant(handle);
                    cmd.AddConstant(fetch_no);

                    // This is reset before each request, so a failed or skipped request ends the
                    // loop unless a new value is read.
                    fetch_no = uint.MaxValue;

                    // At most 1000 requests are made. After that fetch_no stays uint.MaxValue and
                    // the loop ends.
                    if (debug < 1000)
                    {
                        debug++;

                        IRESULT_Stream result;

                        if (project.Connection.Execute(station, out result, cmd))
                        {
                            //0:more available (else uint.MaxValue)
                            //6:first fetched (0 or new 0)
                            //10:number of returned ids (all new)
                            if (result.GetParameter(out fetch_no, 0))
                            {
                                byte valid_no;
                                // Reply layout: offset 6 holds the continuation value, offset 10 a
                                // byte with the id count, and 32-bit ids follow from offset 11.
                                if (((DataStream)result).Read08(out valid_no, 10))
                                {
                                    uint data = 11;

                                    while (valid_no > 0)
                                    {
                                        uint id;

                                        if (((DataStream)result).Read32(out id, data))
                                        {
                                            uint server_nr = project.VariableList.GetServerNoByLasalId(id, mem_station);

                                            if (project.VariableList.IsVarNoValid(server_nr))
                                            {
                                                project.AlarmConfigList.AddUnregisteredAlarm(server_nr);
                                            }
                                        }

                                        // The offset moves on even when an id cannot be read, so
                                        // the ids that follow keep their positions.
                                        data += 4;
                                        valid_no--;
                                    }
                                }
                            }
                            else
                            {
                                fetch_no = uint.MaxValue;
                            }
                        }
                    }
                }
                while (fetch_no != uint.MaxValue);
            }

            // This always returns true, even when offline, when Version is below 2, or when
            // commands fail.
            return true;
        }

        /// <summary>
        /// Returns the alarm configuration from controller.
        /// </summary>
        /// <param name="alano">Lasal Nr. of alarm</param>
        /// <param name="alamode">Alarm mode and attribute</param>
        /// <param name="alapara">Array of variables for lasal paremeter</param>
        /// <param name="lasalid">Lasal variable id from lasal</param>
        /// <param name="alarmserver_station">Station in CANopen segment of alarm server</param>
        /// <param name="unreg">True if alarm is not registered with server</param>
        /// <returns>True if fc successful</returns>
        public bool GetAlarmConfiguration(out uint alano, out uint alamode, out IVarLabel[] alapara, SRLVarInfo lasalid, uint alarmserver_station, bool unreg)
        {
            if (onlinestate)
            {
                ICMD_Stream cmd = new ICMD_Stream(this.lasalid, unreg ? FC_GETALARMCONFIGUNREG : FC_GETALARMCONFIG);
                cmd.AddConstant(lasalid.dwAddr);

                IRESULT_Stream result;

                if (project.Connection.Execute(station, out result, cmd) && result.GetResultLengthInByte() >= 7)
                {
                    ushort nr;
                    ((DataStream)result).Read16(out nr, 6);

                    ushort mode_attrib;
                    ((DataStream)result).Read16(out mode_attrib, 8);

                    byte paracount;
                    ((DataStream)result).Read08(out paracount, 10);

                    // A zero parameter count leaves alapara null rather than an empty array.
                    IVarLabel[] para = null;

                    if (paracount > 0)
                    {
                        para = new IVarLabel[paracount];

                        uint addr = 11;

                        for (uint i = 0; i < paracount; i++)
                        {
                            uint id;
                            ((DataStream)result).Read32(out id, addr);

                            uint server_no = project.VariableList.GetVarNoByLasalId(id, alarmserver_station);

                            // A parameter with no matching server variable becomes an inactive
                            // label, so the array keeps one entry per parameter.
                            if (server_no == uint.MaxValue)
                            {
                                para[i] = new VarLabel(VarLabelIma.VL_INACTIVE, 0);
                            }
                            else
                            {
                                para[i] = new VarLabel(VarLabelIma.VL_SERVER, server_no);
                            }

                            addr += 4;
                        }
                    }

                    alano = nr;
                    alamode = mode_attrib;
                    alapara = para;

                    return true;
                }
            }

            alano = 0;
            alamode = 0;
            alapara = null;

            return false;
        }

        /// <summary>
        /// Quits the given alarm.
        /// </summary>
        /// <param name="alano">Number of given alarm</param>
        /// <returns>True if successful</returns>
        public bool QuitAlarm(uint alano)
        {
            if (onlinestate)
            {
                ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_ALARM_QUIT);
                cmd.AddConstant(handle);
                cmd.AddConstant(alano);

                IRESULT_Stream result;

                if (project.Connection.Execute(station, out result, cmd) && result.GetResultLengthInByte() >= 3)
                {
                    byte quit;

                    ((DataStream)result).Read08(out quit, 6);

                    return (quit != 0);
                }
            }

            return false;
        }

        /// <summary>
        /// Quits the given alarm group.
        /// </summary>
        /// <param name="alagroup">Number of given alarm groupt</param>
        /// <returns>True if successful</returns>
        public bool QuitAlarmGroup(uint alagroup)
        {
            if (onlinestate)
            {
                ICMD_Stream cmd = new ICMD_Stream(lasalid, FC_ALARM_QUITGROUP);
                cmd.AddConstant(handle);
                cmd.AddConstant(alagroup);

                IRESULT_Stream result;

                if (project.Connection.Execute(station, out result, cmd) && result.GetResultLengthInByte() >= 3)
                {
                    byte quit;

                    ((DataStream)result).Read08(out quit, 6);

                    return (quit != 0);
                }
            }

            return false;
        }
    }
}
