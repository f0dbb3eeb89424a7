/*
 * Keeps a table of 288 station slots, each either empty or pointing at a LasalOnlinePort, and
 * routes every per-station request to the port in that slot. Stations whose connection text gives
 * the same hash share one port object. Each distinct port is also listed once for broadcast work.
 * A 750 ms timer pings every distinct port and counts failed rounds. The caller's periodic Run
 * turns a change in that count into offline reports and throttled reconnect attempts, finishes
 * deferred suppression work and polls the registered PLC receivers. OnInitialized connects all
 * configured stations, and OnEnd releases receivers and drops every connection.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Timers;
using System.Threading;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;

namespace LseWin.LSE.Communication
{
    internal partial class LasalConnection : ILasalConnection
    {
        /// <summary>
        /// Single-bit file attribute flags that can be OR'ed together; their values match the
        /// standard FAT/Windows hidden, system and archive bits.
        /// </summary>
        public const UInt32 ATTRIB_HIDDEN = 0x00000002;
        public const UInt32 ATTRIB_SYSTEM = 0x00000004;
        public const UInt32 ATTRIB_ARCHIVE = 0x00000020;

        /// <summary>
        /// Size of the slot table; valid station numbers run from 0 to 287, and Online(string)
        /// hands out slots from 256 upward.
        /// </summary>
        private const UInt32 max_station_numbers = 288;
        /// <summary>
        /// Countdown set to 4 when dynamic suppression fully ends; Run decrements it, and the
        /// deferred suppressed lists are processed when it reaches 0.
        /// </summary>
        private UInt32 perform_suppress = 0;
        /// <summary>
        /// Nesting depth of SuppressDynamic; 0 means not suppressed.
        /// </summary>
        private UInt32 suppress = 0;
        /// <summary>
        /// error_counter is raised from the timer callback; Run compares it with error_counter_old
        /// to find new failures since its last pass.
        /// </summary>
        private UInt32 error_counter_old = 0;
        private UInt32 error_counter = 0;

        /// <summary>
        /// Slot table indexed by station number; several slots may hold the same port object, and
        /// null marks a station with no connection.
        /// </summary>
        private LasalOnlinePort [] mem_onlineport = null;
        /// <summary>
        /// One entry per successfully opened port, so broadcast operations and keep-alive reach a
        /// shared port only once; null when no port is open.
        /// </summary>
        private Collection<LasalOnlinePort> mem_port = null;

        private ILasalProject project = null;

        /// <summary>
        /// Created on the first successful connection and stopped and dropped by Offline();
        /// removing single stations leaves it running.
        /// </summary>
        private System.Timers.Timer alive_timer = null;
        /// <summary>
        /// Set by Run when a keep-alive failure is seen and cleared only after a reconnect round in
        /// which every port reports success.
        /// </summary>
        private bool try_to_reconnect = false;
        /// <summary>
        /// Receivers in registration order, notified by Run and ended by OnEnd.
        /// </summary>
        private ILasalPlcReciever [] datareceiver = null;

        /// <summary>
        /// DateTime tick stamps (100 ns units) of the last reconnect attempt and the last receiver
        /// notification, used to throttle Run.
        /// </summary>
        private Int64 reconnectimex = 0, datareceivertimex = 0;


        /// <summary>
        /// Returns the first slot whose port ID equals the hash of the connection text, or
        /// 0xffffffff when none matches. The match uses hash values only, so exact text case
        /// matters.
        /// </summary>
        private UInt32 SeekAlreadyDoneOnlinePort(string connection)
        {
            int chash = connection.GetHashCode();
            for (uint i = 0; i < this.mem_onlineport.Length; i++)
            {
                if (this.mem_onlineport[i] != null)
                    if (this.mem_onlineport[i].GetID() == chash) return i;
            }
            return (uint)0xffffffff;
        }

        /// <summary>
        /// Puts a port into the station slot, either by reusing a port that already serves the same
        /// connection text or by opening a new one. Returns true also when the slot was already
        /// filled, without touching that port's Observe flag.
        /// </summary>
        private bool OnlineIntern(uint station, string connection, bool observe)
        {
            // On the first call the table is created empty, so the reuse search is skipped and a
            // new port is always opened.
            if (this.mem_onlineport == null) this.mem_onlineport = new LasalOnlinePort[max_station_numbers];
            else
            {
                // An occupied slot counts as success with no new connection attempt.
                if (this.mem_onlineport[station] != null) return true;
                uint n = this.SeekAlreadyDoneOnlinePort(connection);
                if (n < this.mem_onlineport.Length)
                {
                    // The slot gets the same object as slot n, so later requests to either station
                    // go over one connection, and mem_port is not extended.
                    this.mem_onlineport[station] = this.mem_onlineport[n];
                    // Observe can only be raised here, never lowered; a sharing station that does
                    // not observe leaves an observing port as it is.
                    if (observe == true)
                        if (this.mem_onlineport[station].Observe == false) this.mem_onlineport[station].Observe = true;
                    return true;
                }
            }

            LasalOnlinePort port = new LasalOnlinePort(this.project);
            // On a failed connect the slot stays null, nothing is added to mem_port, and the table
            // created above remains in place.
            if (port.Online(connection, station))
            {
                port.Observe = observe;
                this.mem_onlineport[station] = port;

                if (this.mem_port == null) this.mem_port = new Collection<LasalOnlinePort>();
                this.mem_port.Add(port);

                // The timer is started once, on the first port that connects successfully; later
                // connections reuse it.
                if (this.alive_timer == null)
                {
                    this.alive_timer = new System.Timers.Timer(750);
                    this.alive_timer.Elapsed += new System.Timers.ElapsedEventHandler(this.KeepAlive);
                    this.alive_timer.Enabled = true;
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread every 750 ms. The counter rises by at most
        /// one per tick, however many ports fail. Run only looks at whether it changed.
        /// </summary>
        private void KeepAlive(Object source, ElapsedEventArgs e)
        {
            if (this.mem_port != null)
            {
                bool err = false;
                foreach(LasalOnlinePort port in mem_port)
                {
                    if (port != null)
                    {
                        if (port.KeepAlive() == false) err = true;
                    }
                }
                if (err == true) this.error_counter++;
            }

            // The hook service is pinged on every tick, even when no port is open.
            if (this.project.HookService != null) this.project.HookService.KeepAlive();
        }

        /// <summary>
        /// Runs each distinct port's deferred suppressed list once Run's countdown expires. It does
        /// nothing if suppression was switched on again during the countdown.
        /// </summary>
        private void DoSuppressedList()
        {
            if (this.suppress != 0) return;
            if (this.mem_port != null)
            {
                foreach (LasalOnlinePort port in mem_port)
                {
                    if (port != null) port.DoSuppressedList();
                }
            }

           
        }

        public LasalConnection(ILasalProject main)
        {
            Static = false;
            this.perform_suppress = 0;
            this.project = main;
            this.suppress = 0;
            this.mem_onlineport = null;
            this.mem_port = null;
            this.alive_timer = null;
            this.error_counter_old = 0;
            this.error_counter = 0;
            this.try_to_reconnect = false;
            this.datareceiver = null;
            this.IsInitialized = false;
            this.reconnectimex = 0;
            this.datareceivertimex = 0;
        }

        public UInt32 GetMaxNumberOfStations()
        {
            return max_station_numbers;
        }

        /// <summary>
        /// Connects a configured station using the connection string and Observe flag from the
        /// project's setup list. It returns false for numbers of 288 or more and for stations
        /// without setup info.
        /// </summary>
        public bool Online(UInt32 station)
        {
            if (station >= max_station_numbers) return false;

            ILasalConnectionInfo info = this.project.SetUpList.GetConnectionInfo(station);
            if (info != null) return this.OnlineIntern(station, info.ConnectionString, info.Observe);
            return false;
        }

        /// <summary>
        /// Connects to a station-less connection string and returns the first free slot from 256
        /// upward, or 0xffffffff on failure. On the first call the table does not exist yet, so 256
        /// is taken. If every slot from 256 to 287 is taken, 0xffffffff is returned without
        /// connecting.
        /// </summary>
        public UInt32 Online(string connection)
        {
            uint station = (uint)0xffffffff;
            if (this.mem_onlineport == null) station = 256;
            else
            {
                for (uint i = 256; i < this.mem_onlineport.Length; i++)
                {
                    if (this.mem_onlineport[i] == null)
                    {
                        station = i;
                        break;
                    }
                }
            }
            if (station == (uint)0xffffffff) return (uint)0xffffffff;
            // The uppercased text is what OnlineIntern hashes, so it can share a port already
            // opened for the same uppercased text; the returned number is then a new slot pointing
            // at that shared port.
            if (this.OnlineIntern(station, connection.ToUpper(), false))
            {
                return station;
            }
            return (uint)0xffffffff;
        }

        /// <summary>
        /// Calls Offline on the port in every filled slot, then drops both tables and stops the
        /// keep-alive timer. Afterwards GetPort returns null for every station until a station is
        /// connected again.
        /// </summary>
        public void Offline()
        {
            if (this.mem_onlineport != null)
            {
                for (int i = 0; i < this.mem_onlineport.Length; i++)
                {
                    if (this.mem_onlineport[i] != null) this.mem_onlineport[i].Offline();
                }
            }
            this.mem_onlineport = null;
            this.mem_port = null;
            if (this.alive_timer != null)
            {
                this.alive_timer.Stop();
                this.alive_timer = null;
            }
        }

        /// <summary>
        /// Frees one station slot and disconnects its port only when no other slot shares it. For
        /// example, with stations 3 and 256 on one port, Offline(3) counts 2 and only clears slot
        /// 3, and a later Offline(256) counts 1 and closes the connection.
        /// </summary>
        public bool Offline(UInt32 station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                uint ccount = 0;
                int chash = port.GetID();
                // Sharing is counted by port ID, the same key OnlineIntern uses to decide on
                // reuse.
                foreach (LasalOnlinePort tp in mem_onlineport)
                {
                    if (tp != null)
                    {
                        if (tp.GetID() == chash) ccount++;
                    }
                }
                mem_onlineport[station] = null;
                // The count includes this station's own slot, so 1 means it was the last user of
                // the port.
                if (ccount == 1)
                {
                    port.Offline();
                    if (mem_port != null)
                    {
                        mem_port.Remove(port);
                        if (mem_port.Count == 0) mem_port = null;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// The per-station methods from here on share one pattern: GetPort finds nothing when the
        /// table is absent, the number is out of range or the slot is empty, and the method then
        /// returns false, null, 0 or a default out value instead of calling the port.
        /// </summary>
        public bool AddRefList(UInt32 station, UInt32 varno, SRLVarInfo vari, UInt32 reftime, CpReflist reflist)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.AddRefList(varno, vari, reftime, reflist);
            }
            return false;
        }

        public bool StartRefList(UInt32 station, CpReflist reflist)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.StartRefList(reflist);
            }
            return false;
        }

        public void StartStaticRefList()
        {
            if (this.mem_port != null)
            {
                foreach (LasalOnlinePort port in mem_port)
                {
                    if (port != null) port.StartRefList(CpReflist.STATICPERMANENT);
                }
            }
        }

        public void ClearRefList(CpReflist reflist)
        {
            if (this.mem_port != null)
            {
                foreach (LasalOnlinePort port in mem_port)
                {
                    if (port != null) port.ClearRefList(reflist);
                }
            }
        }

        public bool ClearRefList(UInt32 station, CpReflist reflist)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.ClearRefList(reflist);
            }
            return false;
        }

        public bool GetVarInfo(UInt32 station, out SRLVarInfo dst, byte [] varname)
        {
            if (station < max_station_numbers)
            {
                LasalOnlinePort port = GetPort(station);
                if (port != null)
                {
                    return port.GetVarInfo(out dst, varname);
                }
            }
            // With no port, dst is a default-constructed SRLVarInfo and the result is false.
            dst = new SRLVarInfo();
            return false;
        }

        public bool ServerRead(UInt32 station, out UInt32 value, SRLVarInfo lasalid, bool call_read_method)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.ServerRead(out value, lasalid, call_read_method);
            }
            value = 0;
            return false;
        }

        public bool ServerListRead(UInt32 station, out UInt32 [] value, UInt32 [] lasalid, UInt32 no, bool call_read_method)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.ServerListRead(out value, lasalid, no, call_read_method);
            }
            value = null;
            return false;
        }

        public bool ServerListWrite(UInt32 station, UInt32 [] lasalid, UInt32 [] value, UInt32 no)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.ServerListWrite(lasalid, value, no);
            }
            return false;
        }

        public bool ServerWrite(UInt32 station, UInt32 value, SRLVarInfo lasalid, out bool modified_write)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.ServerWrite(value, lasalid, out modified_write);
            }
            modified_write = false;
            return false;
        }

        public bool StringRead(UInt32 station, out string text, SRLVarInfo lasalid)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.StringRead(out text, lasalid);
            }
            // With no port, the text is "???" and the result is false.
            text = "???";
            return false;
        }

        public bool StringWrite(UInt32 station, string text, SRLVarInfo lasalid, bool unicode)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.StringWrite(text, lasalid, unicode);
            }
            return false;
        }

        public bool Execute(UInt32 station, out IRESULT_Stream rx, ICMD_Stream tx)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                // A fresh result stream is created for the port to fill on each call; rx is null
                // only when the station has no port.
                rx = new IRESULT_Stream();
                return port.Execute(rx, tx);
            }
            rx = null;
            return false;
        }

        public bool Execute(UInt32 station, out IRESULT_Stream rx, byte[] tx)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                rx = new IRESULT_Stream();
                return port.Execute(rx,tx);
            }
            rx = null;
            return false;
        }

        /// <summary>
        /// Groups station numbers by port object. idmem[j] holds the port for group dst[j], and a
        /// new port's entry is written at index dst.Length just before its group is appended, so
        /// both stay aligned. For example, slots 0→A, 1→A and 5→B give the groups [0,1] and [5].
        /// </summary>
        private void SetMemo(ref object [] idmem, Buffer<Buffer<UInt32>> dst, object id, uint station)
        {
            uint j;
            for (j = 0; j < idmem.Length; j++)
            {
                if (idmem[j] == id)
                {
                    dst[j].Add(station);
                    return;
                }
            }
            // idmem is sized to the slot table, so it holds one entry for each distinct port at
            // most.
            idmem[dst.Length] = id;
            Buffer<UInt32> dist = new Buffer<UInt32>();
            dist.Add(station);
            dst.Add(dist);
        }

        /// <summary>
        /// Returns one buffer of station numbers per distinct port, ordered by the port's lowest
        /// slot and ascending within each group. The result is null when the table does not exist
        /// and may be empty when all slots are free.
        /// </summary>
        public IBuffer<UInt32> [] GetStationNumberCollection()
        {
            IBuffer<UInt32> [] snmc = null;
            Buffer<Buffer<uint>> infosnmc = null;
            if (this.mem_onlineport != null)
            {
                infosnmc = new Buffer<Buffer<uint>>();
                object [] id = new object[this.mem_onlineport.Length];
                for (UInt32 i = 0; i < this.mem_onlineport.Length; i++)
                {
                    LasalOnlinePort port = this.mem_onlineport[i];
                    if (port != null)
                    {
                        SetMemo(ref id, infosnmc, port, i);
                    }
                }
            }
            if (infosnmc != null)
            {
                snmc = new IBuffer<uint>[infosnmc.Length];
                for (UInt32 i = 0; i < snmc.Length; i++)
                {
                    snmc[i] = infosnmc[i];
                }
            }
            return snmc;
        }

        /// <summary>
        /// Lists every slot that holds the same port object as the given station, including the
        /// station itself, in ascending order. The result is null if the station has no port.
        /// </summary>
        public UInt32 [] GetStationNumberCollection(UInt32 station)
        {
            UInt32 [] snmc = null;
            if (this.mem_onlineport != null)
            {
                LasalOnlinePort port = GetPort(station);
                if (port != null)
                {
                    // The scratch array is larger than the 288-slot table, so count cannot exceed
                    // it; the result is copied to an array of the exact length.
                    uint [] content = new uint[1000];
                    uint count = 0;
                    for (uint i = 0; i < this.mem_onlineport.Length; i++)
                    {
                        if (mem_onlineport[i] == port)
                        {
                            content[count] = i;
                            count++;
                        }
                    }
                    snmc = new uint[count];
                    for (UInt32 i = 0; i < count; i++)
                    {
                        snmc[i] = content[i];
                    }
                }
            }
            return snmc;
        }

        /// <summary>
        /// Finds the lowest slot whose port is local and returns all stations sharing that port, or
        /// null if no local port is found.
        /// </summary>
        public UInt32 [] GetLocalStationNumberCollection()
        {
            if (this.mem_onlineport != null)
            {
                for (UInt32 i = 0; i < this.mem_onlineport.Length; i++)
                {
                    LasalOnlinePort port = this.mem_onlineport[i];
                    if (port != null)
                    {
                        if (port.IsLocal()) return GetStationNumberCollection(i);
                    }
                }
            }
            return null;
        }

        public bool IsInitialized
        {
            get;
            private set;
        }

        public bool Static
        {
            get;
            set;
        }

        /// <summary>
        /// Nestable switch: each true must be matched by a later false, because the counter is
        /// unsigned. Ports are updated only when the depth ends at 0 or 1 after the change, so
        /// going from 0 to 1 turns suppression on, going from 1 to 0 turns it off, and deeper
        /// levels change nothing on the ports.
        /// </summary>
        public bool SuppressDynamic
        {
            set
            {
                if (value == true) suppress++;
                else suppress--;
                if (suppress <= 1)
                {
                    bool som = (suppress == 0 ? false : true);
                    if (mem_port != null)
                    {
                        foreach (LasalOnlinePort p in mem_port)
                        {
                            if (p != null) p.SuppressDynamic = som;
                        }
                    }
                    // Leaving suppression arms a countdown so that DoSuppressedList runs on the
                    // fourth following Run call rather than right away.
                    if (som == false) perform_suppress = 4;
                }
            }
            get
            {
                return((suppress == 0 ? false : true));
            }
        }

        /// <summary>
        /// Tries to connect every station number from 0 to 287. Successes are reported in one
        /// OnlineDetected call. Failures are reported in one ConnectionFailed call, but only for
        /// stations whose setup info asks for observation. Stations with no setup info fail
        /// silently. IsInitialized becomes true and true is returned whatever the outcome.
        /// </summary>
        public bool OnInitialized()
        {
            Collection<uint> mem_notfound = null;
            Collection<uint> mem_found = null;
            UInt32 station, station_count = project.Connection.GetMaxNumberOfStations();
            for (station = 0; station < station_count; station++)
            {
                if (this.Online(station) == false)
                {
                    ILasalConnectionInfo info = this.project.SetUpList.GetConnectionInfo(station);
                    if (info != null && info.Observe == true)
                    {
                        if (mem_notfound == null) mem_notfound = new Collection<uint>();
                        mem_notfound.Add(station);
                    }
                }
                else
                {
                    if (mem_found == null) mem_found = new Collection<uint>();
                mem_found.Add(station);
                }
            }
            if (mem_found != null)
            {
                if (mem_found.Count > 0) this.project.OnlineDetected(mem_found);
            }
            if (mem_notfound != null)
            {
                if (mem_notfound.Count > 0) this.project.ConnectionFailed(mem_notfound);
            }
            this.IsInitialized = true;
            return true;
        }

        /// <summary>
        /// Ends every receiver before the connections go down. It then clears IsInitialized, so
        /// AddPlcReceiver refuses new receivers until OnInitialized runs again.
        /// </summary>
        public void OnEnd()
        {
            if (this.datareceiver != null)
            {
                foreach (ILasalPlcReciever r in this.datareceiver)
                {
                    if (r != null) r.OnEnd();
                }
                this.datareceiver = null;
            }
            this.Offline();
            this.IsInitialized = false;
        }

        /// <summary>
        /// Central lookup used by all per-station methods; it returns null for a missing table, a
        /// number beyond the table or an empty slot.
        /// </summary>
        public LasalOnlinePort GetPort(UInt32 station)
        {
            if (this.mem_onlineport != null)
            {
                if (station < this.mem_onlineport.Length) return this.mem_onlineport[station];
            }
            return null;
        }

        /// <summary>
        /// Returns the port itself as an identity token, so two stations sharing a connection
        /// return the same reference; null means no port.
        /// </summary>
        public object GetPortId(UInt32 station)
        {
            return GetPort(station);
        }

        /// <summary>
        /// 0 is returned both for a missing port and when the port reports 0.
        /// </summary>
        public UInt32 GetPlcCrc(UInt32 station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.PlcCrc;
            return 0;
        }

        public UInt32 GetLoaderVersion(UInt32 station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.PlcLoaderVersion;
            return 0;
        }

        public UInt32 GetLasalOsVersion(UInt32 station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.GetLasalOsVersion();
            return 0;
        }

        public ProjectInfo GetLasalProjectInfo(UInt32 station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.GetLasalProjectInfo();
            return null;
        }

        public byte [] GetGlobalData(UInt32 station, string name, UInt32 size)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.GetGlobalData(name, size);
            return null;
        }

        


        /// <summary>
        /// Local stations are never reported as being in error, whatever their port's Error flag
        /// says.
        /// </summary>
        public bool IsPlcError(UInt32 station)
        {
            if (IsLocal(station) == false)
            {
                LasalOnlinePort port = GetPort(station);
                if (port != null) return port.Error;
            }
            return false;
        }

        public CpState GetPlcState(UInt32 station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.PlcState;
            return CpState.UnKnown;
        }

        public bool IsLocal(UInt32 station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.IsLocal();
            return false;
        }

        public bool SendFileToPlc(UInt32 station, string dpne, byte [] src, DDeAttribute attrib, ProgressInPercentDelegate progress)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.SendFileToPlc(dpne, src, attrib, progress);
            return false;
        }

        public byte [] LoadFileFromPlc(UInt32 station, string dpne, ProgressInPercentDelegate progress)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.LoadFileFromPlc(dpne, progress);
            return null;
        }

        public byte [] LoadFilePartFromPlc(UInt32 station, string dpne, UInt32 offset, UInt32 length, ProgressInPercentDelegate progress)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.LoadFilePartFromPlc(dpne, offset, length, progress);
            return null;
        }

        /// <summary>
        /// Appends every slot holding this port object to memst, creating the collection only when
        /// at least one slot matches.
        /// </summary>
        private void GetStationNumberCollection(ref Collection<uint> memst, LasalOnlinePort port)
        {
            if (this.mem_onlineport != null)
            {
                for (uint i = 0; i < this.mem_onlineport.Length; i++)
                {
                    if (mem_onlineport[i] == port)
                    {
                        if (memst == null) memst = new Collection<uint>();
                        memst.Add(i);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one reconnect round over each distinct port and returns true when any port reports
        /// a problem; Run then asks the project for a soft reset.
        /// </summary>
        private bool TryToReconnect()
        {
            bool problem = false, allok = true;
            Collection<LasalOnlinePort> applyport = null;
            if (mem_port != null)
            {
                bool pr, found_online;
                
                

                foreach(LasalOnlinePort port in mem_port)
                {
                    if (port != null)
                    {
                        // pr and found_online are read for every port, even when its reconnect
                        // returned false.
                        if (port.TryToReconnect(out pr, out found_online) == false) allok = false;
                        if (found_online == true)
                        {
                            if (applyport == null) applyport = new Collection<LasalOnlinePort>();
                            applyport.Add(port);
                        }
                        if (pr == true) problem = true;
                    }
                }
            }
            // The retry flag is cleared only if every port succeeded; with no ports open, allok
            // stays true and the flag is cleared as well.
            if (allok == true) this.try_to_reconnect = false;
            // Stations coming back online are announced only in a round without problems; in a
            // problem round the soft reset is done instead and no OnlineDetected report is made.
            if (problem == false && applyport != null && applyport.Count > 0)
            {
                Collection<uint> memst = null;
                foreach (LasalOnlinePort port in applyport)
                {
                    if (port != null) GetStationNumberCollection(ref memst, port);
                }
                if (memst != null)
                {
                    this.project.OnlineDetected(memst);
                }
            }
            return problem;
        }

        /// <summary>
        /// Periodic driver, meant to be called repeatedly by the owner. It works in this order:
        /// finish deferred suppression, react to new keep-alive failures, retry connections, then
        /// notify receivers.
        /// </summary>
        public void Run()
        {
            if (this.perform_suppress > 0)
            {
                this.perform_suppress--;
                if (this.perform_suppress == 0) this.DoSuppressedList();
            }
            // Any change in the failure count since the last Run marks reconnecting as needed and
            // reports all stations whose port is in error. That report is sent even when the list
            // turns out empty.
            if(this.error_counter != this.error_counter_old)
            {
                this.error_counter_old= this.error_counter;
                this.try_to_reconnect = true;
                Collection<UInt32> station_error_detected = new Collection<UInt32>();
                for (UInt32 i = 0; i < max_station_numbers; i++)
                {
                    if (this.IsPlcError(i) == true) station_error_detected.Add(i);
                }
                this.project.OfflineDetected(station_error_detected);
            }
            if (this.try_to_reconnect == true)
            {
                DateTime dt = DateTime.Now;
                // 20,000,000 ticks is 2 s, so reconnect rounds run at most every 2 seconds. The
                // first round runs immediately because the stamp starts at 0.
                if (dt.Ticks - reconnectimex > 20000000)
                {
                    this.reconnectimex = DateTime.Now.Ticks;
                    if (this.TryToReconnect() == true)
                    {
                        this.project.SoftReset();
                    }
                }
            }
            if (this.datareceiver != null)
            {
                DateTime dt = DateTime.Now;
                // 2,000,000 ticks is 0.2 s, so receivers are polled at most five times per second.
                if (dt.Ticks - this.datareceivertimex > 2000000)
                {
                    this.datareceivertimex = DateTime.Now.Ticks;
                    foreach (ILasalPlcReciever r in this.datareceiver)
                    {
                        if (r != null) r.OnChanged();
                    }
                }
            }
        }

        public void SendVisuReady()
        {
            if (this.mem_port != null)
            {
                foreach (LasalOnlinePort port in this.mem_port)
                {
                    if (port != null) port.SendVisuReady();
                }
            }
        }


        /// <summary>
        /// -1 means the station has no port.
        /// </summary>
        public int GetAliveTimeOut(uint station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.GetAliveTimeOut();
            return -1;
        }

        public bool SetAliveTimeOut(uint station, int timeout_second)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null) return port.SetAliveTimeOut(timeout_second);
            return false;
        }

        /// <summary>
        /// Checks the ports slot by slot, so a shared port may be asked more than once. Returns at
        /// the first port that reports an extern connection.
        /// </summary>
        public bool IsAnyExternStationConnected()
        {
            if(this.mem_onlineport != null)
            {
                foreach (LasalOnlinePort port in this.mem_onlineport)
                {
                    if (port != null)
                    {
                        if (port.IsExternConnected() == true) return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts a receiver only after OnInitialized and only if the receiver's own OnInitialized
        /// succeeds. Registering the same receiver twice makes it notified twice.
        /// </summary>
        public bool AddPlcReceiver(ILasalPlcReciever receiver)
        {
            if (this.IsInitialized == false) return false;
            if (receiver == null) return false;
            if (receiver.OnInitialized() == false) return false;
            if (this.datareceiver == null)
            {
                this.datareceiver = new ILasalPlcReciever[1];
                this.datareceiver[0] = receiver;
            }
            else
            {
                // The array grows by exactly one element for each added receiver, which keeps the
                // registration order.
                ILasalPlcReciever [] dummy = new ILasalPlcReciever[this.datareceiver.Length + 1];
                this.datareceiver.CopyTo(dummy, 0);
                dummy[this.datareceiver.Length] = receiver;
                this.datareceiver = dummy;
            }
            return true;
        }

        public bool FindFirst(uint station, string namePattern, DDeAttribute include_mask, DDeAttribute exclude_mask, out ILasalDDeInfo info)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.FindFirst(namePattern, include_mask, exclude_mask, out info);
            }
            info = null;
            return false;
        }


        public bool FindNext(uint station, out ILasalDDeInfo info)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.FindNext(out info);
            }
            info = null;
            return false;
        }

        public bool FindClose(uint station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.FindClose();
            }
            return false;
        }

        public bool GetDriveList(uint station, out char [] list)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.GetDriveList(out list);
            }
            list = null;
            return false;
        }

        public bool DeleteFile(uint station, string dpne, ProgressInPercentDelegate progress)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.DeleteFile(dpne, progress);
            }
            return false;
        }

        public bool DeleteDirectory(uint station, string dp, ProgressInPercentDelegate progress)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.DeleteDirectory(dp, progress);
            }
            return false;
        }

        public bool MakeDirectory(uint station, string dp)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.MakeDirectory(dp);
            }
            return false;
        }

        public bool CopyFile(uint station, string dpne_src, string dpne_dst, ProgressInPercentDelegate progress)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.CopyFile(dpne_src, dpne_dst, progress);
            }
            return false;
        }

        public bool CopyDirectory(uint station, string dp_src, string dp_dst, ProgressInPercentDelegate progress)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.CopyDirectory(dp_src, dp_dst, progress);
            }
            return false;
        }

        public bool GetDiskSpace(uint station, string drive, out ulong disc_space, out ulong free_space)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.GetDiskSpace(drive, out disc_space, out free_space);
            }
            disc_space = 0;
            free_space = 0;
            return false;
        }

        public bool RenameFileOrDirectory(uint station, string dpne_src, string dpne_dst)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.RenameFileOrDirectory(dpne_src, dpne_dst);
            }
            return false;
        }

        public bool SendOpSysToPlc(uint station, string file_name)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.SendOpSysToPlc(file_name);
            }
            return false;
        }

        public bool ResetPlc(uint station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.ResetPlc();
            }
            return false;
        }

        public bool RestartPlc(uint station)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.RestartPlc();
            }
            return false;
        }

        /*********  r2_d_u4_array_mem *********/

        public uint [] GetDataListSpecial(UInt32 station, UInt32 [] pAddr, UInt32 [] pLen, UInt32 dwCount)
        {
            LasalOnlinePort port = GetPort(station);
            if (port != null)
            {
                return port.GetDataListSpecial(pAddr, pLen, dwCount);
            }
            return null;
        }
    }
}
