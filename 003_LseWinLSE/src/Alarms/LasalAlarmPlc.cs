/*
 * Carries alarms from a PLC alarm receiver into the project. OnInitialized resolves the class
 * server variable and records its station. It then creates a LasalPlcAlarmReciever with GotAlarm
 * as the callback and builds the alarm configuration list for the stations the connection reports.
 * GotAlarm matches each alarm to a configuration by number, picks a station, calls the optional
 * outside delegate and appends the alarm to the project's alarm buffer. The other public methods
 * forward to the receiver, returning false or doing nothing while none exists, which is the case
 * before OnInitialized succeeds and again after OnEnd.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using LseWin.LSE.Communication;
using LseWin.LSE.Messages;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Variables;


namespace LseWin.LSE.Alarms
{
    public class LasalAlarmPlc : ILasalAlarmPlc
    {

        /// <summary>
        /// Station of the class server variable, set in OnInitialized. Alarms that have no matched
        /// configuration, or whose linked variable does not resolve, get this station.
        /// </summary>
        private uint alarm_station;
        private IVarLabel classsvr;
        /// <summary>
        /// Passed unchanged to the receiver when it is created.
        /// </summary>
        private bool need_validation;
        private ILasalProject project;
        private LasalPlcAlarmReciever reciever;
        private PlcAlarmRecieverDelegate reciever_dlg;
        /// <summary>
        /// Set by PrepaireData in OnInitialized. Until then it is null, and GotAlarm then searches
        /// an empty list.
        /// </summary>
        private List<ILasalAlarmConfig> configlist;
        private bool start_zero;


        // Ctor ///////////////////////////////////////////////////////////////

        public LasalAlarmPlc(ILasalProject main, IVarLabel classsvr, bool validation, PlcAlarmRecieverDelegate rec_dlg, bool start_at_zero)
        {
            this.project        = main;
            this.classsvr       = classsvr;
            this.alarm_station  = 0;
            this.need_validation = validation;
            this.reciever       = null;
            this.reciever_dlg   = rec_dlg;
            this.start_zero     = start_at_zero;
        }

        
        //PRIVAT//////////////////////////////////////////////////////////////////

        // callback ///////////////////////////////////////////////////////////

        private void GotAlarm(ILasalAlarmData plcdata, ILasalAlarmConfig lsedata, uint station, uint index, bool overflow)
        {
            // An alarm without PLC data is dropped: the delegate is not called and nothing goes to
            // the buffer.
            if (plcdata == null) return;


            // The lsedata argument is replaced by the first non-null configuration whose Alano
            // equals the alarm number. If none matches, the passed-in value is kept.
            foreach (ILasalAlarmConfig cfg in configlist ?? new List<ILasalAlarmConfig>())
            {
                if ((cfg != null) && (cfg.Alano == plcdata.Number))
                {
                    lsedata = cfg;
                    break;
                }
            }

            // Station 
            station = alarm_station;
            // The incoming station argument is not used. The station starts as the class server's
            // station and becomes the station of the configuration's linked variable only when
            // that variable is found.
            if (lsedata != null)
            {
                ILasalVariable var;
                var = project.VariableList.Get(lsedata.Link);
                if (var != null)
                {
                    station = var.Station;
                }
            }

            // The outside delegate gets the resolved configuration and station before anything is
            // written to the alarm buffer.
            if (this.reciever_dlg != null)
            {
                this.reciever_dlg(plcdata, lsedata, station, index, overflow);
            }

            // On overflow an error text is added before the alarm message, so the buffer receives
            // two entries for this alarm.
            if (overflow)
            {
                string sz = "Overflow in Alarmbuffer at Station " + station.ToString();
                project.AlarmBuffer.AddMessage(LasalMessageType.Error, sz);
            }

            LasalMessageAlarm xmsg = new LasalMessageAlarm(plcdata, lsedata, station);
            project.AlarmBuffer.AddMessage(xmsg);

            return;


        } //GotAlarm()


        // OnInitialized //////////////////////////////////////////////////////

        public bool OnInitialized()
        {
            // Each early return leaves reciever null, so Validate and the quit methods keep
            // returning false.
            uint[] stations;
            if (project == null) return false;
            if (classsvr == null) return false;

            // Convert resolves the label against the project. Only a label whose Ima is Task is
            // accepted as a class server.
            classsvr.Convert(project);
            if (classsvr.Ima != VarLabelIma.Task) return false;
            ILasalVariable curvar = project.VariableList.Get(classsvr);
            if (curvar == null) return false;

            alarm_station = curvar.Station;
            // The receiver calls back into GotAlarm. It is stored only after its own OnInitialized
            // succeeds, so a failed start leaves no receiver behind.
            LasalPlcAlarmReciever rec = new LasalPlcAlarmReciever(project, classsvr, need_validation, new PlcAlarmRecieverDelegate(GotAlarm), start_zero);
            if (!rec.OnInitialized()) return false;
            reciever = rec;

			// The stations come from the class server's station, and PrepaireData combines them
			// with the receiver to build the configlist that GotAlarm searches.
			stations = project.Connection.GetStationNumberCollection(alarm_station);
            configlist = project.AlarmConfigList.PrepaireData(reciever, stations);

            return true;
        }


        // OnChanged //////////////////////////////////////////////////////////

        public void OnChanged()
        {
            if (this.reciever != null)
            {
                this.reciever.OnChanged();
            }

        } //OnChanged()


        // OnEnd //////////////////////////////////////////////////////////////

        public void OnEnd()
        {
            if (this.reciever != null)
            {
                this.reciever.OnEnd();
            }
            // Cleared even when no receiver existed; after this the object behaves as not
            // initialized.
            this.reciever = null;

        } //OnEnd()


        // Validate ///////////////////////////////////////////////////////////

        public bool Validate(uint record_no)
        {
            if (this.reciever == null) return false;
            return this.reciever.Validate(record_no);
        }


        // QuitAlarmAll ///////////////////////////////////////////////////////

        public bool QuitAlarmAll()
        {
            if (this.reciever == null) return false;
            // uint.MaxValue is passed in place of a single alarm number. QuitAlarmSingle uses the
            // same receiver call with the caller's number.
            return this.reciever.QuitAlarm(uint.MaxValue);
        }


        // QuitAlarmSingle ////////////////////////////////////////////////////

        public bool QuitAlarmSingle(uint alano)
        {
            if (this.reciever == null) return false;
            return this.reciever.QuitAlarm(alano);
        }




        // QuitAlarmGroup /////////////////////////////////////////////////////

        public bool QuitAlarmGroup(uint group)
        {
            if (this.reciever == null) return false;
            return this.reciever.QuitAlarmGroup(group);
        }

    } //class LasalAlarmPlc
} //namespace
