/*
 * Holds the project's variable table as an array of ILasalVariable indexed by variable number,
 * where each entry's Scope names its parent entry or is out of range for a root. ReadFile parses
 * the table from an LSE file, then links children to parents, optionally relabels root objects on
 * extern connections and builds a CRC index for lookups by station and label. OnInitialized must
 * follow a successful ReadFile: it resolves each variable's Lasal id, reusing a StationInfo cache
 * file when station CRCs and the server list still match, otherwise querying stations, and then
 * applies queued retentive flags. Most public accessors range-check a variable number and forward
 * to the entry, and the IVarLabel overloads first turn a ByProject or ByCrcTag label into that
 * number. Refresh-list membership is recorded in two lists, each guarded by its own lock.
 */
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.HostNames;
using LseWin.LSE.Variables;
using LseWin.LSE.Project;
using LseWin.LSE.Messages;
using LseWin.LSE.Communication;
using LseWin.LSE.Properties;
using LseWin.LSE.Units;

namespace LseWin.LSE.Variables
{
    /// <summary>
    /// Nearly every member treats a null mem_Varinfo as an empty table and answers with false,
    /// null, uint.MaxValue or widest-range defaults instead of throwing, so calls made before
    /// ReadFile succeeds are harmless no-ops.
    /// </summary>
    class LasalVariableList : ILasalVariableList
    {
        /// <summary>
        /// Set true at the end of OnInitialized, even when no table was loaded, and set false again
        /// by the constructor and OnEnd.
        /// </summary>
        public bool IsInitialized { get; private set; }
        /// <summary>
        /// Header pair for the StationInfo cache: SaveStationInfo writes both, and CheckStationInfo
        /// ignores the whole file unless both match exactly.
        /// </summary>
        private const uint file_id = 0x18B4D2F0;
        private const uint file_version = 2;
        /// <summary>
        /// Header pair for the NumValues file written by SaveAllNumericValues; LoadAllNumericValues
        /// accepts only a version that is not above this one.
        /// </summary>
        private const uint simu_file_id = 0x8B7D24FA;
        private const uint simu_file_version = 0;
        /// <summary>
        /// Labels queued by SetRetentive(string) before initialization; InsertRetentiveFlag
        /// consumes them and sets this to null, after which further SetRetentive(string) calls
        /// return false.
        /// </summary>
        private ArrayList retentive_memo;
        /// <summary>
        /// The variable table; the array index is the variable number used throughout, and Scope
        /// values refer to indices in this same array.
        /// </summary>
        private ILasalVariable[] mem_Varinfo;
        /// <summary>
        /// Built only after ReadFile succeeds, from the final Crc32 of each entry; while null,
        /// every lookup by label or CRC fails.
        /// </summary>
        private LasalCrc32IndexTable crcTable;
        private LasalMemString groupLabel;
        /// <summary>
        /// lse_crc is the loaded file's CRC, XORed with the overrule name's CRC when one is given;
        /// it is written into the StationInfo cache and compared on the next start to decide
        /// whether cached ids are reusable.
        /// </summary>
        public uint LseCrc { get { return lse_crc; } }
        private uint lse_crc;
        private ILasalProject project;
        private ILasalVariableWatchList watch_list;

        /// <summary>
        /// Separate lock objects let the static and the dynamic refresh lists be filled and cleared
        /// independently of each other.
        /// </summary>
        private object LockStaticRefList = new object();
        private object LockDynamicRefList = new object();
        /// <summary>
        /// A counter rather than a flag: each set to true adds one and each set to false subtracts
        /// one, so callers must pair every true with a false for the property to fall back to
        /// false.
        /// </summary>
        private uint use_static_reflist;
        public bool UseStaticRefreshList
        {
            get
            {
                // Any nonzero count means at least one caller still wants values registered in the
                // static refresh list.
                if (use_static_reflist != 0)
                    return true;
                return false;
            }
            set
            {
                if (value == true)
                    use_static_reflist++;
                else
                    use_static_reflist--;
            }
        }

        private bool data_change;
        public ILasalVariableWatchList WatchList
        {
            get
            {
                // Created lazily on first access, so OnChanged, which reads the field and not this
                // property, does nothing until someone has used WatchList.
                if (watch_list == null)
                    watch_list = new LasalVariableWatchList(project);
                return watch_list;
            }
        }
        /// <summary>
        /// Read-and-clear: a getter call that sees a pending change resets it, so after one set
        /// only the first reader gets true.
        /// </summary>
        public bool DataChanged
        {
            get
            {
                if (data_change == false) return false;
                data_change = false;
                return true;
            }
            set
            {
                data_change = value;
            }
        }

        /// <summary>
        /// Only stores the project and empty state; nothing is usable until ReadFile has loaded the
        /// table.
        /// </summary>
        public LasalVariableList(ILasalProject main)
        {
            retentive_memo = new ArrayList();
            IsInitialized = false;
            use_static_reflist = 0;
            project = main;
            mem_Varinfo = null;
            crcTable = null;
            groupLabel = null;
        }
        /// <summary>
        /// Reads the variable section: a count, that many variable records, then one scope word per
        /// variable, a spare byte, a group count and a text table id, then one ASCII label per
        /// variable, then four trailing fields. For example, a count of 3 yields three
        /// LasalVariable records followed by three scope words and three labels. Success is judged
        /// only by the file state at the end, so any failed read discards the table.
        /// </summary>
        private bool Read(ref LseFile file)
        {
            uint varno;
            if (file.Read32(out varno))
            {
                mem_Varinfo = new ILasalVariable[varno];
                for (uint i = 0; i < varno; i++)
                {
                    var new_var = new LasalVariable(project);
                    new_var.Read(ref file);
                    mem_Varinfo[i] = new_var;
                }
                // Scopes come after all records, so every parent entry already exists when a scope
                // is stored; values at or beyond the count mark roots.
                uint temp;
                for (uint i = 0; i < varno; i++)
                {
                    file.Read32(out temp);
                    mem_Varinfo[i].Scope = temp;
                }

                uint groupVarno, texttableId;
                byte spare;
                file.Read08(out spare);
                file.Read32(out groupVarno);
                file.Read32(out texttableId);
                // Labels are only read when the group count equals the variable count; otherwise
                // the syntax error makes GetState fail below and the whole table is dropped.
                if (groupVarno == varno)
                {
                    byte[] mem_name;
                    for (uint i = 0; i < varno; i++)
                    {
                        file.ReadASCII(out mem_name);
                        mem_Varinfo[i].Label = mem_name;
                    }
                }
                else
                    file.SetError(LseFile.ErrorState.FileSyntaxError);

                // These reads keep only their side effect of advancing the file past the trailing
                // fields, so ReadFile's following UnitList.Read starts at the right position.
                uint textid;
                file.Read32(out textid);
                byte hash;
                file.Read08(out hash);
                file.Read32(out textid);
                file.Read32(out textid);
            }
            if (file.GetState())
            {
                return true;
            }

            // On failure both fields are cleared, so callers see an empty table rather than a
            // half-filled one.
            mem_Varinfo = null;
            groupLabel = null;
            return false;
        }

        /// <summary>
        /// Runs after InsertChilds because it tests Childs, and before the CRC table is built
        /// because it rewrites every entry's Crc32.
        /// </summary>
        private void OverruleAllObjects(string overrule_objectname)
        {
            if (overrule_objectname != null && mem_Varinfo != null)
            {
                // Each char is cast straight to a byte, so the label bytes are the low eight bits
                // of each character.
                int n = overrule_objectname.Length;
                byte[] mk_label = new byte[n];
                for (int i = 0; i < n; i++)
                {
                    mk_label[i] = (byte)overrule_objectname[i];
                }
                // Mixing the name's CRC into lse_crc makes a cache saved under another overrule
                // name fail the server-list check in CheckStationInfo.
                lse_crc ^= LasalUtils.Crc32(0, mk_label);

                for (uint i = 0; i < mem_Varinfo.Length; i++)
                {
                    ILasalVariable varinfo = Get(i);
                    // Only roots whose Scope is exactly uint.MaxValue, that have children and are
                    // objects on an extern connection get the new label.
                    if (varinfo != null && varinfo.Scope == uint.MaxValue && varinfo.Childs != null)
                    {
                        if (varinfo.Vartype == VarType.Obj)
                        {
                            var con = project.SetUpList.GetConnectionInfo(varinfo.Station);
                            if (con != null && con.IsExternConnection)
                            {
                                // Each relabeled root gets its own copy of the byte array rather
                                // than sharing one buffer.
                                varinfo.Label = (byte[])mk_label.Clone();
                            }
                        }
                    }
                }
                // Relabeling a root changes the full path label of every descendant, so the CRC of
                // every entry is recomputed from its station and full label, not only those of the
                // roots.
                for (uint i = 0; i < mem_Varinfo.Length; i++)
                {
                    ILasalVariable varinfo = Get(i);
                    byte[] label;
                    if (varinfo != null && GetLabel(out label, i))
                    {
                        varinfo.Crc32 = (int)LasalUtils.Crc32(varinfo.Station, label);
                    }
                }
            }
        }

        /// <summary>
        /// Parse order is variable table, unit list, group label, a count that must equal the
        /// variable count followed by four bytes per variable, then host names. filecrc is set from
        /// the file even when parsing fails, and UnitList is replaced as soon as the table is read.
        /// Post-processing runs only when every step succeeded.
        /// </summary>
        public bool ReadFile(ref uint filecrc, string dpne, ref LasalUnitList UnitList, ref LasalHostNameList HostName,
            string overrule_objectname)
        {
            bool state = false;
            var lsefile = new LseFile(project);
            lsefile.OpenLse(dpne);
            filecrc = lsefile.LseCrc32;
            if (Read(ref lsefile))
            {
                lse_crc = lsefile.LseCrc32;
                UnitList = new LasalUnitList(project);
                if (UnitList.Read(lsefile))
                {
                    groupLabel = new LasalMemString();
                    uint dummy;
                    if (groupLabel.Read(lsefile) && lsefile.Read32(out dummy))
                    {
                        // A count different from the table length marks the file as malformed, so
                        // state stays false and no child links or CRC table are built.
                        if (dummy == mem_Varinfo.Length)
                        {
                            // Skips one four-byte value per variable to reach the host name
                            // section.
                            lsefile.Skip(dummy * 4);
                            HostName = LasalHostNameList.Create(lsefile, project);
                            state = lsefile.GetState();
                        }
                        else
                            lsefile.SetError(LseFile.ErrorState.FileSyntaxError);
                    }
                }
            }
            // The file is closed before post-processing, which works on the in-memory table only.
            lsefile.Close();
            if (state)
            {
                // Order matters: child links first, then relabeling and CRC recomputation, and the
                // CRC index last so it sees the final Crc32 values.
                InsertChilds(mem_Varinfo, 0);
                OverruleAllObjects(overrule_objectname);
                crcTable = new LasalCrc32IndexTable(mem_Varinfo);
            }
            return state;
        }

        /// <summary>
        /// Appends each entry's index to its parent's child list, in ascending index order. For
        /// example, an entry 5 with Scope 2 causes mem_var[2].AddChild(5). Entries whose Scope is
        /// out of range are roots and are skipped; running this twice over the same range would add
        /// every child twice.
        /// </summary>
        static private void InsertChilds(ILasalVariable[] mem_var, uint start)
        {
            if (mem_var != null)
            {
                for (uint i = start; i < mem_var.Length; i++)
                {
                    ILasalVariable varinfo = mem_var[i];
                    if (varinfo != null && varinfo.Scope < mem_var.Length)
                    {
                        mem_var[varinfo.Scope].AddChild(i);
                    }
                }
            }
        }

        /// <summary>
        /// Writes file_id, file_version, the station count, one CRC per station, lse_crc, the
        /// variable count and a size, type and address triple per variable. CheckStationInfo reads
        /// the same layout back, so the two must change together. Nothing is written when the
        /// project gives no path.
        /// </summary>
        private void SaveStationInfo()
        {
            string dpne = project.GetRuntimeFileDPNE("StationInfo");
            if (dpne != null)
            {
                var fs = new FileSave();
                fs.Open(dpne);
                fs.Write32(file_id);
                fs.Write32(file_version);

                //stations
                uint plc = project.Connection.GetMaxNumberOfStations();
                fs.Write32(plc);
                for (uint i = 0; i < plc; i++)
                {
                    uint val = project.Connection.GetPlcCrc(i);
                    fs.Write32(val);
                }

                // serverlist
                fs.Write32(lse_crc);
                // The count precedes the triples so the reader can reject a cache whose table size
                // differs.
                fs.Write32((uint)mem_Varinfo.Length);
                for (uint i = 0; i < mem_Varinfo.Length; i++)
                {
                    SRLVarInfo id;
                    mem_Varinfo[i].GetLasalId(out id);
                    fs.Write32(id.dwSize);
                    fs.Write32(id.dwType);
                    fs.Write32(id.dwAddr);
                }
                fs.Close();
            }
        }

        /// <summary>
        /// Fills one action byte per station index: 1 requests the full server-list read, 2 the
        /// fast path, chosen only when the project is not VoV and the station's loader version is
        /// at least 0x225C.
        /// </summary>
        private void SetStationDefault(ref byte[] buf)
        {
            if (buf != null)
            {
                for (uint i = 0; i < buf.Length; i++)
                {
                    buf[i] = 1;  // full ReadServerList
                    if (!project.VoV && project.Connection.GetLoaderVersion(i) >= 0x225C)
                        buf[i] = 2; // fast implicit ReadServerList
                }
            }
        }

        /// <summary>
        /// messtxt keeps the first non-null message: the setter only stores when assigning null or
        /// when nothing is stored yet. For example, after null, then "vbi-file not present", then
        /// "incompatible vbi-file", the text remains "vbi-file not present".
        /// </summary>
        string messtxt;
        string MessageText
        {
            get { return messtxt; }
            set { if (value == null || messtxt == null) messtxt = value; }
        }
        /// <summary>
        /// Returns one action byte per station, or null when nothing needs querying. A station gets
        /// 0 when its cached CRC matches, but those zeros survive only when the cached ids were
        /// applied; if the cache is rejected, every station falls back to the defaults. Null is
        /// returned only when the cache was applied and no station CRC differed. With no runtime
        /// path, the defaults are returned without any message.
        /// </summary>
        private byte[] CheckStationInfo()
        {
            bool count_diff = false;
            bool cache_applied = false;
            // Sized by the current station count, so station numbers index it directly.
            var station = new byte[project.Connection.GetMaxNumberOfStations()];
            // set default values
            SetStationDefault(ref station);

            string dpne = project.GetRuntimeFileDPNE("StationInfo");
            if (dpne != null)
            {
                var fl = new FileLoad();
                if (fl.Open(dpne))
                {
                    uint ident;
                    fl.Read32(out ident);
                    // A wrong identifier or version leaves cache_applied false, which later resets
                    // all stations to their defaults.
                    if (ident == file_id)
                    {
                        fl.Read32(out ident);
                        if (ident == file_version)
                        {
                            // stations
                            uint plc;
                            fl.Read32(out plc);
                            // A changed station count skips every station CRC and the server list,
                            // so the cache cannot be applied.
                            if (plc != project.Connection.GetMaxNumberOfStations())
                            {
                                MessageText = "no of connections has changed";
                            }
                            else
                            {
                                for (uint i = 0; i < plc; i++)
                                {
                                    fl.Read32(out ident);
                                    if (ident == project.Connection.GetPlcCrc(i))
                                    {
                                        // Station i matches the cache and needs no query, provided
                                        // the cached ids are applied further down.
                                        station[i] = 0;
                                    }
                                    else
                                    {
                                        MessageText = "crc of any plc has changed";
                                        count_diff = true;
                                    }
                                }
                                // serverlist
                                fl.Read32(out ident);
                                // The stored lse_crc must equal the current one, which also
                                // reflects the overrule name, before any cached id is trusted.
                                if (ident != lse_crc)
                                {
                                    MessageText = "lse-serverlist has changed";
                                }
                                else
                                {
                                    fl.Read32(out plc);
                                    if (plc != mem_Varinfo.Length)
                                    {
                                        MessageText = "lse-serverlist has changed";
                                    }
                                    else
                                    {
                                        // Cached size, type and address triples are applied to the
                                        // variables in table order, matching the order
                                        // SaveStationInfo wrote them.
                                        for (uint i = 0; i < plc; i++)
                                        {
                                            fl.Read32(out ident);
                                            SRLVarInfo id;
                                            id.dwSize = ident;
                                            fl.Read32(out ident);
                                            id.dwType = ident;
                                            fl.Read32(out ident);
                                            id.dwAddr = ident;
                                            mem_Varinfo[i].SetLasalId(id);
                                        }
                                        // Marks the cache as usable; only a failed Close
                                        // afterwards can still revoke it.
                                        cache_applied = true;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageText = "vbi-file not present";
                }
                // A false return from Close voids the cache even though ids were already copied
                // into the variables.
                if (!fl.Close())
                {
                    MessageText = "error in vbi-file";
                    cache_applied = false;
                }
                if (!cache_applied)
                {
                    MessageText = "incompatible vbi-file";
                    // set default values
                    SetStationDefault(ref station);
                }
                else
                {
                    // Null tells OnInitialized that every station matched and no id must be
                    // fetched; with any differing station, the array is returned and only stations
                    // not marked 0 are handled again.
                    if (!count_diff)
                        return null;
                }
            }
            return station;
        }

        /// <summary>
        /// Writes a length byte followed by the label bytes and advances index past them. The check
        /// index + count + 3 &lt; dst.Length keeps room for the two bytes SendMission appends. For
        /// example, with a 250-byte buffer, index 3 and a 10-byte label, 16 &lt; 250 holds, so the
        /// length goes to byte 3, the label to bytes 4 to 13, and index becomes 14. On failure
        /// nothing is written and index is unchanged.
        /// </summary>
        private bool AddToken(ref byte[] dst, ref uint index, byte[] src)
        {
            if (src != null && dst != null)
            {
                uint count = (uint)src.Length;
                // The length byte is a single byte, so a label longer than 255 bytes would not be
                // encoded correctly.
                if ((index + count + 3) < dst.Length)
                {
                    dst[index++] = (byte)count;
                    for (uint i = 0; i < count; i++)
                    {
                        dst[index++] = src[i];
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Stores an id taken from a fast-path reply: the address is the returned id, the size is
        /// 0, and the type is 1 for groups and 0 otherwise.
        /// </summary>
        private void InsertLasalID(uint varno, uint lasalid)
        {
            var var = Get(varno);
            SRLVarInfo id;
            id.dwAddr = lasalid;
            id.dwSize = 0;
            id.dwType = (uint)(var.Vartype == VarType.Group ? 1 : 0);
            var.SetLasalId(id);
        }
        /// <summary>
        /// Completes and sends one request and applies the reply. Two closing bytes are appended,
        /// then the total length is written little-endian into bytes 0 and 1, overwriting what
        /// GetFastID put there. For example, with index 14 the bytes 14 and 15 become 0 and 8,
        /// index becomes 16, tx[0] is 16 and tx[1] is 0. Returns true only if the reply holds
        /// exactly no entries.
        /// </summary>
        private bool SendMission(ref byte[] tx, uint index, uint no, uint[] varnobuf, uint station)
        {
            bool retVal = false;
            tx[index++] = 0;
            tx[index++] = 8;
            tx[0] = (byte)(index % 256);
            tx[1] = (byte)(index / 256);
            IRESULT_Stream result;
            if (project.Connection.Execute(station, out result, tx))
            {
                if (result != null)
                {
                    uint list_no = 0;
                    // Each reply entry takes 6 bytes after a 2-byte part, so for example a length
                    // of 20 gives (20 - 2) / 6 = 3 entries.
                    uint len = result.GetResultLengthInByte();
                    if (len > 2)
                    {
                        list_no = (len - 2) / 6;
                    }

                    // A reply whose entry count differs from the number of tokens sent is ignored
                    // entirely, since entries are matched to variables only by position.
                    if (list_no == no)
                    {
                        retVal = true;
                        uint list_id;
                        ushort list_flags;
                        // Entries are read from offset 6 in steps of 6: a 32-bit id followed by
                        // 16-bit flags; entry j belongs to varnobuf[j].
                        uint i = 6;
                        for (uint j = 0; j < list_no; j++)
                        {
                            ((DataStream)result).Read32(out list_id, i);
                            ((DataStream)result).Read16(out list_flags, i + 4);
                            i += 6;
                            // Entries with flags of 3 or more leave that variable's id unchanged.
                            if (list_flags < 3)
                                InsertLasalID(varnobuf[j], list_id);
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Fast id resolution for one object: each request starts with the object's full label,
        /// followed by the short labels of its children of vector, string, variant or group type
        /// that have a non-empty label. When the buffer is full, the batch is sent and a new one
        /// starts again with the object label, so varnobuf[0] is always the object. Returns false
        /// if the object label is missing or does not fit, or if any batch fails.
        /// </summary>
        private bool GetFastID(uint varno, ILasalVariable var)
        {
            bool retVal = false;
            // Every token takes at least two bytes, so a 250-byte buffer never holds more tokens
            // than the 256 slots of varnobuf.
            byte[] tx = new byte[250];
            tx[0] = 3;
            tx[1] = 0;
            tx[2] = 69;
            byte[] mem_label;
            // The object's own label is its full path, while children are sent with their short
            // Label only.
            if (project.VariableList.GetLabel(out mem_label, varno))
            {
                // begin mission
                uint tx_cnt = 3;
                if (AddToken(ref tx, ref tx_cnt, mem_label))
                {
                    // send only valid ones
                    retVal = true;

                    uint[] varnobuf = new uint[256];
                    // cur_cnt marks the position just after the object label, which every new
                    // batch returns to.
                    uint cur_cnt = tx_cnt;
                    varnobuf[0] = varno;
                    uint cur_no = 1;
                    uint[] child = var.Childs;
                    if (child != null)
                    {
                        for (uint i = 0; i < child.Length; i++)
                        {
                            uint new_varno = child[i];
                            ILasalVariable new_var = Get(new_varno);
                            switch (new_var.Vartype)
                            {
                                case VarType.Vect:
                                case VarType.Reat:
                                case VarType.Vaknot:
                                case VarType.Vvar:
                                case VarType.Vstr:
                                case VarType.Group:
                                    if (new_var.Label != null && new_var.Label.Length > 0)
                                    {
                                        varnobuf[cur_no] = new_varno;
                                        // The child's number is stored at cur_no before the add is
                                        // tried, but if the add fails that slot is not counted, so
                                        // the batch sent next excludes this child.
                                        if (!AddToken(ref tx, ref tx_cnt, new_var.Label))
                                        {
                                            // read data and begin new one
                                            if (!SendMission(ref tx, tx_cnt, cur_no, varnobuf, var.Station))
                                            {
                                                retVal = false;
                                            }
                                            // After a full batch, the buffer is reset to just
                                            // after the object label; varnobuf[0] still holds the
                                            // object's number.
                                            tx_cnt = cur_cnt;
                                            cur_no = 0;
                                            // When the child's label fits into the fresh batch, it
                                            // becomes entry 1 and the increment below makes the
                                            // count 2; otherwise the count ends at 1 and the batch
                                            // holds only the object.
                                            if (AddToken(ref tx, ref tx_cnt, new_var.Label))
                                            {
                                                cur_no = 1;
                                                varnobuf[cur_no] = new_varno;
                                            }
                                        }
                                        cur_no++;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    // Sends the last, partly filled batch; cur_no is at least 1 here because the
                    // object itself is always counted.
                    if (cur_no > 0)
                    {
                        if (!SendMission(ref tx, tx_cnt, cur_no, varnobuf, var.Station))
                        {
                            retVal = false;
                        }
                    }
                }
            }
            return retVal;
        }
        /// <summary>
        /// Resolves every variable's Lasal id. Per station action byte: 0 skips the variable, 2
        /// uses GetFastID for objects and skips all others, and 1, a null array or an out-of-range
        /// station sends MakeLasalID with the full label. RString, RDate and Text variables always
        /// get MakeLasalID. Afterwards every variable prepares its data, retentive flags are
        /// applied and SRam is initialized. Always returns true.
        /// </summary>
        public bool OnInitialized()
        {
            bool retVal = true;
            if (mem_Varinfo != null)
            {
                // calculate symcrc and get station info
                ILasalProgressBar pgb = new LasalProgressBar(project, "GetLasalId", mem_Varinfo.Length);
                if (mem_Varinfo != null)
                {
                    project.TimexStart();
                    // Clearing the message first lets CheckStationInfo record its first reason for
                    // not using the cache.
                    MessageText = null;
                    // Must follow ReadFile, because the cache check compares against lse_crc and
                    // the table size.
                    byte[] station = CheckStationInfo();
                    if (MessageText != null)
                    {
                        project.MessageBuffer.AddMessage(LasalMessageType.Warning, "GetLasalID: " + MessageText);
                    }
                    // A null array means the cache covered every station, so the whole id loop and
                    // the cache save are skipped.
                    if (station != null)
                    {
                        bool connected = true;
                        for (uint i = 0; i < mem_Varinfo.Length; i++)
                        {
                            bool send = true;
                            ILasalVariable v = mem_Varinfo[i];
                            uint n = v.Station;
                            // Variables whose station is outside the array keep send true and are
                            // resolved by label.
                            if (n < station.Length)
                            {
                                if (station[n] == 0)
                                {
                                    send = false;
                                }
                                // lse-server with fast ReadServerlist configured?
                                else if (station[n] == 2)
                                {
                                    // On fast-path stations only objects trigger a request, and
                                    // that request also resolves their children, so the children
                                    // themselves are not sent.
                                    send = false;
                                    if (v.Vartype == VarType.Obj)
                                    {
                                        GetFastID(i, v);
                                    }
                                }
                            }
                            // These three types are resolved by label even when their station
                            // matched the cache or uses the fast path.
                            if (send || v.Vartype == VarType.RString || v.Vartype == VarType.RDate
                                || v.Vartype == VarType.Text)
                            {
                                byte[] label;
                                if (GetLabel(out label, i))
                                {
                                    v.MakeLasalID(label);
                                }
                            }

                            // A false return from the progress bar stops the loop early; the rest
                            // keep their current ids and the cache is not saved.
                            if (!pgb.Run(i))
                            {
                                connected = false;
                                break;
                            }
                        }
                        // The cache is only rewritten after a complete run and while some extern
                        // station is connected.
                        if (connected && project.Connection.IsAnyExternStationConnected())
                        {
                            SaveStationInfo();
                        }
                    }
                    // Runs for every variable, including when station was null and no id was
                    // fetched.
                    for (uint i = 0; i < mem_Varinfo.Length; i++)
                    {
                        mem_Varinfo[i].PrepaireData();
                    }
                    project.TimexStop("GetLasalId:");
                    // Needs the CRC index and the local station list, and runs once, since it
                    // nulls the memo.
                    InsertRetentiveFlag();
                }
                pgb.Finish();
                project.SRam.OnInitialized();
            }
            IsInitialized = true;
            return retVal;
        }

        /// <summary>
        /// Uses the field, so nothing runs until WatchList has created a watch list.
        /// </summary>
        public void OnChanged()
        {
            if (watch_list != null)
                watch_list.Run();
        }

        /// <summary>
        /// Clears both refresh lists and marks the list uninitialized; the loaded table itself
        /// stays in memory.
        /// </summary>
        public void OnEnd()
        {
            project.SRam.OnEnd();
            DeleteRefreshList(false);
            DeleteRefreshList(true);
            IsInitialized = false;
        }

        /// <summary>
        /// Returns null for an unloaded table or an out-of-range number.
        /// </summary>
        public ILasalVariableResult PrepaireData(uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno].PrepaireData();
            }
            return null;
        }

        // dst must be NULLPTR !!!
        private bool GetLabelIntern(ref byte[] dst, uint varno)
        {
            // Builds the full path label recursively: the parent's label first, then a backslash
            // when this entry is an object or a dot otherwise, then its own label. For example,
            // entry 7 labeled "X" under object entry 3 labeled "Obj1", which is a root, gives
            // "Obj1.X", and an object "B" under "A" gives "A\B". StrCat appends to dst, so the
            // caller must start with null.
            if (mem_Varinfo != null && varno < (mem_Varinfo.Length))
            {
                uint sc = mem_Varinfo[varno].Scope;
                if (sc < (mem_Varinfo.Length))
                {
                    // A failure anywhere up the chain discards the partial label, so callers never
                    // receive a truncated path.
                    if (!GetLabelIntern(ref dst, sc))
                    {
                        dst = null;
                        return false;
                    }
                    if (mem_Varinfo[varno].Vartype == VarType.Obj)
                        LasalStringLib.StrCat(ref dst, (byte)('\\'));
                    else
                        LasalStringLib.StrCat(ref dst, (byte)('.'));
                }
                LasalStringLib.StrCat(ref dst, mem_Varinfo[varno].Label);
                return true;
            }
            dst = null;
            return false;
        }
        /// <summary>
        /// Starts dst at null, which the recursive builder relies on.
        /// </summary>
        public bool GetLabel(out byte[] dst, uint varno)
        {
            dst = null;
            return GetLabelIntern(ref dst, varno);
        }
        /// <summary>
        /// Same path as the byte overload, converted to a string only on success.
        /// </summary>
        public bool GetLabel(out string dst, uint varno)
        {
            byte[] org = null;
            if (!GetLabelIntern(ref org, varno))
            {
                dst = null;
                return false;
            }
            LasalStringLib.StrCpy(out dst, org);
            return true;
        }
        /// <summary>
        /// Builds the label from the variable's parent number plus its own short label. For a root
        /// the parent lookup fails and leaves dst null; C# treats a null string as empty in +=, so
        /// the result is just the own label. Returns true for every non-null variable.
        /// </summary>
        public bool GetLabel(out string dst, ILasalVariable var)
        {
            if (var != null)
            {
                if (GetLabel(out dst, var.Scope))
                {
                    if (var.Vartype == VarType.Obj)
                        dst += '\\';
                    else
                        dst += '.';
                }
                string tmp;
                LasalStringLib.StrCpy(out tmp, var.Label);
                dst += tmp;
                return true;
            }
            dst = null;
            return false;
        }
        /// <summary>
        /// Looks up by CRC of station and label bytes only; the string overload also hands the
        /// label and the table to GetIndex. On failure varno is uint.MaxValue.
        /// </summary>
        public bool GetVarNo(out uint varno, byte[] label, uint station)
        {
            if (label != null)
            {
                if (crcTable != null && mem_Varinfo != null)
                {
                    uint ctag = LasalUtils.Crc32(station, label);
                    varno = crcTable.GetIndex((int)ctag);
                    if (varno < mem_Varinfo.Length)
                    {
                        return true;
                    }
                }
            }
            varno = uint.MaxValue;
            return false;
        }
        /// <summary>
        /// Returns uint.MaxValue when unknown, which every range-checked accessor rejects, so an
        /// unknown ByCrcTag label simply fails.
        /// </summary>
        public uint GetVarNoByCrc(int varcrc)
        {
            if (crcTable != null && mem_Varinfo != null)
            {
                uint varno = crcTable.GetIndex(varcrc);
                if (varno < mem_Varinfo.Length)
                {
                    return varno;
                }
            }
            return uint.MaxValue;
        }
        /// <summary>
        /// Uses the same CRC as the lookups, cast to int like each entry's Crc32, so a result can
        /// be passed to GetVarNoByCrc.
        /// </summary>
        public int MakeVariableCrc(string label, uint station)
        {
            return (int)LasalUtils.Crc32(station, label);
        }

        public bool GetVarNo(out uint varno, string label, uint station)
        {
            if (label != null)
            {
                if (crcTable != null && mem_Varinfo != null)
                {
                    uint crc = LasalUtils.Crc32(station, label);
                    varno = crcTable.GetIndex((int)crc, label, mem_Varinfo);
                    if (varno < mem_Varinfo.Length)
                    {
                        return true;
                    }
                }
            }
            varno = uint.MaxValue;
            return false;
        }
        /// <summary>
        /// Linear scan returning the first non-object entry in table order whose address equals
        /// lasalid and whose station is in mem_station; an id of 0 or an empty station list gives
        /// uint.MaxValue at once.
        /// </summary>
        public uint GetServerNoByLasalId(uint lasalid, uint[] mem_station)
        {
            if (lasalid > 0 && mem_station != null && mem_Varinfo != null && mem_station.Length > 0)
            {
                for (uint i = 0; i < mem_Varinfo.Length; i++)
                {
                    ILasalVariable var = mem_Varinfo[i];
                    if (var != null)
                    {
                        SRLVarInfo id;
                        var.GetLasalId(out id);
                        if (lasalid == id.dwAddr && var.Vartype != VarType.Obj)
                        {
                            for (uint j = 0; j < mem_station.Length; j++)
                            {
                                if (var.Station == mem_station[j])
                                    return i;
                            }
                        }
                    }
                }
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// Like GetServerNoByLasalId but for a single station; objects are skipped because their
        /// address does not identify a single value.
        /// </summary>
        public uint GetVarNoByLasalId(uint lasalid, uint station)
        {
            if (lasalid > 0 && mem_Varinfo != null)
            {
                for (uint i = 0; i < mem_Varinfo.Length; i++)
                {
                    ILasalVariable var = mem_Varinfo[i];
                    if (var != null && var.Station == station)
                    {
                        SRLVarInfo id;
                        var.GetLasalId(out id);
                        if (lasalid == id.dwAddr && var.Vartype != VarType.Obj)
                        {
                            return i;
                        }
                    }
                }
            }
            return uint.MaxValue;
        }

        public void CallbackDataChange(uint varno, uint data)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                mem_Varinfo[varno].CallbackDataChange(data);
            }
        }
        /// <summary>
        /// Reading from a cached value (cheat) is honored only when the variable is registered in
        /// the refresh list and AddRefList returns a result; otherwise cheat is forced false before
        /// the read.
        /// </summary>
        public bool GetValue(out double dest, uint varno, bool add_to_reflist, bool cheat)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                ILasalVariable var = mem_Varinfo[varno];
                if (add_to_reflist)
                {
                    if (var.AddRefList(varno, UseStaticRefreshList) == null)
                    {
                        cheat = false; // not possible
                    }
                }
                else
                {
                    cheat = false; // not possible
                }
                return var.GetValue(out dest, cheat, add_to_reflist);
            }
            dest = 0.0;
            return false;
        }
        /// <summary>
        /// For a non-local id the stored result is dropped first, so the read below must fetch a
        /// fresh value; local variables are read as stored.
        /// </summary>
        public bool GetValueForced(out double dest, uint varno)
        {
            ILasalVariable var = Get(varno);
            if (var != null)
            {
                SRLVarInfo id;
                var.GetLasalId(out id);
                if (!id.IsLocal())
                {
                    var.InvalidateResult(); // forces opx launch
                }
                return var.GetValue(out dest, false, true);
            }
            dest = 0.0;
            return false;
        }
        /// <summary>
        /// ByProject and ByCrcTag force a fresh read, and any other kind goes to the plain
        /// GetValue, which answers ByValue with the label's own value and fails for the rest.
        /// </summary>
        public bool GetValueForced(out double dest, IVarLabel vl)
        {
            if (vl != null)
            {
                if (vl.Ima == VarLabelIma.ByProject)
                {
                    return GetValueForced(out dest, (uint)vl.Value);
                }
                if (vl.Ima == VarLabelIma.ByCrcTag)
                {
                    return GetValueForced(out dest, GetVarNoByCrc((int)vl.Value));
                }
                return GetValue(out dest, vl, false, false);
            }
            dest = 0.0;
            return false;
        }
        /// <summary>
        /// Returns the address to use for a variable in a server-list request to the given station,
        /// or 0 when unusable. The station is accepted if it equals the variable's own or shares
        /// its port. Sub-elements use the address of their parent, found recursively.
        /// </summary>
        private uint GetLasalIdScope(uint varno, uint station)
        {
            ILasalVariable var = Get(varno);
            if (var != null)
            {
                bool valid = false;
                if (var.Station == station)
                {
                    valid = true;
                }
                else
                {
                    // Stations behind the same port are treated as able to serve each other's
                    // variables.
                    if (project.Connection.GetPortId(station) == project.Connection.GetPortId(var.Station))
                    {
                        valid = true;
                    }
                }
                if (valid)
                {
                    if (var.SubElement)
                        return GetLasalIdScope(var.Scope, station);
                    SRLVarInfo id;
                    var.GetLasalId(out id);
                    return id.dwAddr;
                }
            }
            return 0;
        }
        /// <summary>
        /// The first variable decides the path. If its id is local, each local entry is read on its
        /// own and non-local ones stay NaN. Otherwise one ServerListRead goes to the first
        /// variable's station for all entries; entries with address 0 or no variable become NaN.
        /// For example, {4, 9} with 9 on another port gives {value of 4, NaN}. On a failed read,
        /// dest is null and false returned.
        /// </summary>
        public bool GetValueList(out double[] dest, uint[] varno, uint no, bool add_to_reflist)
        {
            if (no > 0 && varno != null)
            {
                ILasalVariable var = Get(varno[0]);
                if (var != null)
                {
                    SRLVarInfo id;
                    var.GetLasalId(out id);
                    if (id.IsLocal())
                    {
                        dest = new double[no];
                        for (uint i = 0; i < no; i++)
                        {
                            dest[i] = double.NaN;
                            var = Get(varno[i]);
                            if (var != null)
                            {
                                var.GetLasalId(out id);
                                if (id.IsLocal())
                                {
                                    var.GetValue(out dest[i], false, true);
                                }
                            }
                        }
                        return true;
                    }
                    else
                    {
                        uint[] result;
                        uint[] id_list = new uint[no];
                        uint server = var.Station;
                        for (uint i = 0; i < no; i++)
                        {
                            // An address of 0 is still placed in the request; the matching result
                            // is ignored below.
                            id_list[i] = GetLasalIdScope(varno[i], server);
                        }
                        if (project.Connection.ServerListRead(server, out result, id_list, no, true))
                        {
                            dest = new double[no];
                            for (uint i = 0; i < no; i++)
                            {
                                var = Get(varno[i]);
                                if (id_list[i] == 0 || var == null)
                                {
                                    dest[i] = double.NaN;
                                }
                                else
                                {
                                    if (add_to_reflist)
                                    {
                                        var.AddRefList(varno[i], UseStaticRefreshList);
                                    }
                                    // Feeding the raw result through CallbackDataChange updates
                                    // the variable's stored data before it is converted for
                                    // display.
                                    var.CallbackDataChange(result[i]);
                                    var.ConvertToVisData(out dest[i], result[i]);
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            dest = null;
            return false;
        }
        /// <summary>
        /// Mirrors GetValueList. For local ids, each local entry is written through
        /// SetValueWithoutPrePost, so no change hooks run. Otherwise each value is converted to PLC
        /// form into id_list, its address goes into flag1_list, and one ServerListWrite sends all
        /// of them; entries that fail conversion keep address 0.
        /// </summary>
        public bool SetValueList(uint[] varno, double[] value, uint no)
        {
            if (no > 0 && varno != null && value != null)
            {
                ILasalVariable var = Get(varno[0]);
                if (var != null)
                {
                    SRLVarInfo id;
                    var.GetLasalId(out id);
                    if (id.IsLocal())
                    {
                        for (uint i = 0; i < no; i++)
                        {
                            var = Get(varno[i]);
                            if (var != null)
                            {
                                var.GetLasalId(out id);
                                if (id.IsLocal())
                                {
                                    SetValueWithoutPrePost(varno[i], value[i], -1);
                                }
                            }
                        }
                        return true;
                    }
                    else
                    {
                        uint server = var.Station;
                        uint[] id_list = new uint[no];
                        uint[] flag1_list = new uint[no];
                        for (uint i = 0; i < no; i++)
                        {
                            flag1_list[i] = 0;
                            id_list[i] = 0;
                            var = Get(varno[i]);
                            if (var != null)
                            {
                                // The address is looked up only when conversion succeeded, so a
                                // failed conversion leaves address 0 in flag1_list.
                                if (var.ConvertToPlcData(out id_list[i], ref value[i]))
                                {
                                    flag1_list[i] = GetLasalIdScope(varno[i], server);
                                }
                            }
                        }
                        if (project.Connection.ServerListWrite(server, flag1_list, id_list, no))
                        {
                            // After a successful write every stored result is dropped, so the next
                            // read fetches the written value from the PLC.
                            for (uint i = 0; i < no; i++)
                            {
                                var = Get(varno[i]);
                                if (var != null)
                                {
                                    var.InvalidateResult(); // forces opx launch
                                }
                            }
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        public ILasalVariableResult AddToReflist(uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno].AddRefList(varno, UseStaticRefreshList);
            }
            return null;
        }
        /// <summary>
        /// ByValue labels are constants and read back their own value; an unresolved ByCrcTag gives
        /// uint.MaxValue, which the numeric overload rejects.
        /// </summary>
        public bool GetValue(out double dest, IVarLabel vl, bool add_to_reflist = true, bool cheat = false)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return GetValue(out dest, (uint)vl.Value, add_to_reflist, cheat);
                    case VarLabelIma.ByValue:
                        dest = vl.Value;
                        return true;
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return GetValue(out dest, varno, add_to_reflist, cheat);
                        }
                    default:
                        break;
                }
            }
            dest = 0.0;
            return false;
        }
        /// <summary>
        /// Constants (ByValue) cannot be written and return false.
        /// </summary>
        public bool SetValue(IVarLabel vl, double source)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return SetValue((uint)vl.Value, source);
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return SetValue(varno, source);
                        }
                    case VarLabelIma.ByValue:
                    default:
                        break;
                }
            }
            return false;
        }
        public bool SetValueWithoutPrePost(uint varno, double source, int bitno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                var var = mem_Varinfo[varno];
                if (var != null)
                {
                    return var.SetValue(source, bitno);
                }
            }
            return false;
        }
        /// <summary>
        /// Requires the current value to be readable, which is passed to the project hooks.
        /// VariableChangedPre returning false stops the write; when it sets cancel, the write still
        /// happens but VariableChangedPost is skipped.
        /// </summary>
        public bool SetValue(uint varno, double source)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                ILasalVariable var = mem_Varinfo[varno];
                double prev_value;
                if (var != null && var.GetValue(out prev_value, false, false))
                {
                    bool cancel;
                    if (project.VariableChangedPre(out cancel, source, prev_value, varno, var))
                    {
                        if (SetValueWithoutPrePost(varno, source, -1))
                        {
                            if (!cancel)
                                project.VariableChangedPost(source, prev_value, varno, var);
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Out-of-range numbers fail the check, while constants (ByValue) in the label overload
        /// always pass.
        /// </summary>
        public bool CheckLimit(uint varno, double source)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno].CheckLimit(source);
            }
            return false;
        }
        public bool CheckLimit(IVarLabel vl, double source)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return CheckLimit((uint)vl.Value, source);
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return CheckLimit(varno, source);
                        }
                    case VarLabelIma.ByValue:
                    default:
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// On failure returns the widest double range with false.
        /// </summary>
        public bool GetLimit(out double lolimit, out double hilimit, uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno].GetLimit(out lolimit, out hilimit);
            }
            lolimit = double.MinValue;
            hilimit = double.MaxValue;
            return false;
        }
        /// <summary>
        /// A constant's limits are both its own value.
        /// </summary>
        public bool GetLimit(out double lolimit, out double hilimit, IVarLabel vl)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return GetLimit(out lolimit, out hilimit, (uint)vl.Value);
                    case VarLabelIma.ByValue:
                        hilimit = vl.Value;
                        lolimit = vl.Value;
                        return true;
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return GetLimit(out lolimit, out hilimit, varno);
                        }
                    default:
                        break;
                }
            }
            lolimit = double.MinValue;
            hilimit = double.MaxValue;
            return false;
        }
        public bool GetDefaultLimit(out double lolimit, out double hilimit, uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno].GetLimit(out lolimit, out hilimit);
            }
            lolimit = double.MinValue;
            hilimit = double.MaxValue;
            return false;
        }
        /// <summary>
        /// For constants both limits are the value itself, as in GetLimit.
        /// </summary>
        public bool GetDefaultLimit(out double lolimit, out double hilimit, IVarLabel vl)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return GetDefaultLimit(out lolimit, out hilimit, (uint)vl.Value);
                    case VarLabelIma.ByValue:
                        hilimit = vl.Value;
                        lolimit = vl.Value;
                        return true;
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return GetDefaultLimit(out lolimit, out hilimit, varno);
                        }
                    default:
                        break;
                }
            }
            lolimit = double.MinValue;
            hilimit = double.MaxValue;
            return false;
        }
        /// <summary>
        /// An invalid number yields the placeholder "???" with false, so callers that ignore the
        /// result still get something to show.
        /// </summary>
        public bool GetString(out string dest, uint varno, bool add_to_reflist)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                ILasalVariable var = mem_Varinfo[varno];
                if (add_to_reflist)
                {
                    var.AddRefList(varno, UseStaticRefreshList);
                }
                return var.GetString(out dest);
            }
            dest = "???";
            return false;
        }
        public bool GetString(out string dest, IVarLabel vl, bool add_to_reflist)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return GetString(out dest, (uint)vl.Value, add_to_reflist);
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return GetString(out dest, varno, add_to_reflist);
                        }
                    default:
                        break;
                }
            }
            dest = "???";
            return false;
        }
        public bool SetString(IVarLabel vl, string source, bool unicode)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return SetString((uint)vl.Value, source, unicode);
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return SetString(varno, source, unicode);
                        }
                    default:
                        break;
                }
            }
            return false;
        }
        /// <summary>
        /// The chained conditions short-circuit: the current string must be readable,
        /// VariableChangedPre must agree, and the write must succeed before true is returned;
        /// cancel only suppresses VariableChangedPost.
        /// </summary>
        public bool SetString(uint varno, string source, bool unicode)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                ILasalVariable var = mem_Varinfo[varno];
                string old;
                bool cancel;
                if (var != null && var.GetString(out old) && project.VariableChangedPre(out cancel, source, old, varno, var) && var.SetString(source, unicode))
                {
                    if (!cancel)
                        project.VariableChangedPost(source, old, varno, var);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Chooses the encoding from the variable: ASCII-only variables are written with unicode
        /// false, all others with true.
        /// </summary>
        public bool SetString(uint varno, string source)
        {
            ILasalVariable var = Get(varno);
            if (var != null)
            {
                return SetString(varno, source, var.OnlyAscii ? false : true);
            }
            return false;
        }
        public bool SetString(IVarLabel vl, string source)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return SetString((uint)vl.Value, source);
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return SetString(varno, source);
                        }
                    default:
                        break;
                }
            }
            return false;
        }
        /// <summary>
        /// Writes without running the project's change hooks.
        /// </summary>
        public bool SetStringWithoutPrePost(uint varno, string source, bool unicode)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                var var = mem_Varinfo[varno];
                if (var != null)
                {
                    return var.SetString(source, unicode);
                }
            }
            return false;
        }
        /// <summary>
        /// On failure the id is zeroed and false returned.
        /// </summary>
        public bool GetLasalId(out SRLVarInfo varinfo, uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                mem_Varinfo[varno].GetLasalId(out varinfo);
                return true;
            }
            varinfo.dwAddr = 0;
            varinfo.dwSize = 0;
            varinfo.dwType = 0;
            return false;
        }
        /// <summary>
        /// Walks up from varno to find an ancestor whose class id equals classid. destvarno ends on
        /// the entry directly below the match. For example, with x under B under A and A matching,
        /// calling with destvarno x and varno B: B does not match, destvarno becomes B, A matches,
        /// so true with destvarno B.
        /// </summary>
        private bool OverloadDeep(ref uint destvarno, uint varno, uint classid)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                ILasalVariable var = mem_Varinfo[varno];
                if (var.Classid == classid)
                {
                    return true;
                }
                uint temp = var.Scope;
                if (temp < mem_Varinfo.Length)
                {
                    destvarno = varno;
                    return OverloadDeep(ref destvarno, temp, classid);
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves name on the loader's station, overloads that number, and replaces name with the
        /// new full label only when the result is a different variable.
        /// </summary>
        public bool Overload(ref string name, uint loader)
        {
            bool rVal = false;
            if (name != null)
            {
                ILasalVariable loader_var = Get(loader);
                uint old_varno;
                if (loader_var != null && GetVarNo(out old_varno, name, loader_var.Station))
                {
                    uint ovl_varno = old_varno;
                    Overload(ref ovl_varno, loader);
                    string temp;
                    if (ovl_varno != old_varno && GetLabel(out temp, ovl_varno))
                    {
                        name = temp;
                        rVal = true;
                    }
                }
            }
            return rVal;
        }
        /// <summary>
        /// Maps a variable to its counterpart in another instance. Same class as the loader gives
        /// the loader itself, as do the listed vector, variant and string type pairs. Otherwise the
        /// ancestor of varno with the loader's class is found, the entry just below it is briefly
        /// reparented to the loader, the label is built, the original Scope restored, and that
        /// label is looked up on the loader's station.
        /// </summary>
        public bool Overload(ref uint varno, uint loader)
        {
            if (mem_Varinfo != null && loader < mem_Varinfo.Length && varno < mem_Varinfo.Length)
            {
                ILasalVariable old_var = mem_Varinfo[varno];
                ILasalVariable ovl_var = mem_Varinfo[loader];
                if (old_var.Classid == ovl_var.Classid)
                {
                    varno = loader;
                    return true;
                }

                // SPECIAL for verktor, variant and string there overloading is not possible
                VarType vt_old = old_var.Vartype;
                VarType vt_ovl = ovl_var.Vartype;
                if (
                  ((vt_old == VarType.Vect || vt_old == VarType.RString)
                  && (vt_ovl == VarType.Vect || vt_ovl == VarType.Vvar
                  || vt_ovl == VarType.Vaknot || vt_ovl == VarType.RString))
                  ||
                  (vt_old == VarType.Vstr && vt_ovl == VarType.Vstr))
                {
                    varno = loader;
                    return true;
                }

                // search suitable instance
                uint temp_varno = old_var.Scope;
                // Only variables with a parent can be searched; a root with no match above fails.
                if (temp_varno < mem_Varinfo.Length)
                {
                    uint loop_varno = varno;
                    if (OverloadDeep(ref loop_varno, temp_varno, ovl_var.Classid)
                      && loop_varno < mem_Varinfo.Length)
                    {
                        ILasalVariable temp_var = mem_Varinfo[loop_varno];
                        // Scope is restored right after the label is built, so the table is left
                        // unchanged whatever the lookup returns.
                        uint save_scope = temp_var.Scope;
                        temp_var.Scope = loader;
                        byte[] buffer;
                        bool result = GetLabel(out buffer, varno);
                        temp_var.Scope = save_scope;
                        if (result)
                        {
                            uint ovl_station = ovl_var.Station;
                            // When the reparented entry is RDate or RString, the lookup uses
                            // station uint.MaxValue instead of the loader's station.
                            switch (temp_var.Vartype)
                            {
                                case VarType.RDate:
                                case VarType.RString:
                                    ovl_station = uint.MaxValue;
                                    break;
                            }
                            return GetVarNo(out varno, buffer, ovl_station);
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the number of the nearest object entry, the variable itself included, walking up
        /// through Scope, or uint.MaxValue if none is found; callers must ensure the table is
        /// loaded.
        /// </summary>
        private uint GetObjectNumberSub(uint varno)
        {
            if (varno < mem_Varinfo.Length)
            {
                ILasalVariable var = mem_Varinfo[varno];
                if (var.Vartype == VarType.Obj)
                    return varno;
                else if (var.Scope < mem_Varinfo.Length)
                {
                    return GetObjectNumberSub(var.Scope);
                }
            }
            return uint.MaxValue;
        }
        /// <summary>
        /// Falls back to the variable's own number when no enclosing object exists.
        /// </summary>
        private uint GetObjectNumber(uint varno)
        {
            uint tmp = GetObjectNumberSub(varno);
            if (tmp >= mem_Varinfo.Length)
                tmp = varno;
            return tmp;
        }
        /// <summary>
        /// When the variable has no text of its own, text 1 falls back to the text pool entry for
        /// the variable, and text 111 to the entry for its nearest enclosing object.
        /// </summary>
        public string GetServerText(uint varno, uint vtxno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                string ret = mem_Varinfo[varno].GetServerText(vtxno);
                if (ret == null)
                {
                    if (vtxno == 1)
                    {
                        ret = project.TextPool.Get(new LseWin.LSE.Properties.AnyThing(LseWin.LSE.Properties.AnyThingIma.Svar, varno));
                    }
                    if (vtxno == 111)
                    {
                        ret = project.TextPool.Get(new LseWin.LSE.Properties.AnyThing(LseWin.LSE.Properties.AnyThingIma.Svar, GetObjectNumber(varno)));
                    }
                }
                return ret;
            }
            return null;
        }
        /// <summary>
        /// Uses the variable's text 1, or its ToString when it has none.
        /// </summary>
        public string GetEnumItemText(uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                string ret = mem_Varinfo[varno].GetServerText(1);
                if (ret == null)
                {
                    ret = mem_Varinfo[varno].ToString();
                }
                return ret;
            }
            return null;
        }
        /// <summary>
        /// Language-specific lookup; only text 1 falls back to the text pool, and that fallback
        /// does not take the language into account.
        /// </summary>
        public string GetServerText(uint varno, uint vtxno, uint languageid)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                string ret = mem_Varinfo[varno].GetServerText(vtxno, languageid);
                if (ret == null)
                {
                    if (vtxno == 1)
                    {
                        ret = project.TextPool.Get(new LseWin.LSE.Properties.AnyThing(LseWin.LSE.Properties.AnyThingIma.Svar, varno));
                    }
                }
                return ret;
            }
            return null;
        }
        public ILasalUnit GetUnit(uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno].GetUnit(null);
            }
            return null;
        }
        public ILasalUnit GetUnit(IVarLabel vl)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return GetUnit((uint)vl.Value);
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return GetUnit(varno);
                        }
                    default:
                        break;
                }
            }
            return null;
        }
        public string GetUnitText(uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno].GetUnitText(null);
            }
            return null;
        }
        public string GetUnitText(uint varno, uint languageid)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno].GetUnitText(null, languageid);
            }
            return null;
        }
        public bool IsVarNoValid(uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// An invalid number reports invisible and write-protected, so the UI neither shows nor
        /// edits it.
        /// </summary>
        public void GetStateFlags(out bool visible, out bool writeprotected, uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                mem_Varinfo[varno].GetStateFlags(out visible, out writeprotected);
                return;
            }
            else
            {
                writeprotected = true;
            }
            visible = false;
        }
        /// <summary>
        /// Walks up the scope chain: every entry that has a check bit must return true from Call,
        /// and reaching an out-of-range scope ends the walk with true. For example, variable 8
        /// without a check bit under root 3 with a passing one gives true.
        /// </summary>
        public bool CheckChkBit(uint varno)
        {
            ILasalVariable var = Get(varno);
            if (var != null)
            {
                IChkBitLinkM ch = var.ChkBit;
                if (ch != null)
                {
                    if (!ch.Call(project))
                    {
                        return false;
                    }
                }
                return CheckChkBit(var.Scope);
            }
            return true;
        }
        public ILasalVariable Get(uint varno)
        {
            if (mem_Varinfo != null && varno < mem_Varinfo.Length)
            {
                return mem_Varinfo[varno];
            }
            return null;
        }
        /// <summary>
        /// Resolves ByProject and ByCrcTag labels; constants have no entry and give null.
        /// </summary>
        public ILasalVariable Get(IVarLabel vl)
        {
            if (vl != null)
            {
                switch (vl.Ima)
                {
                    case VarLabelIma.ByProject:
                        return Get((uint)vl.Value);
                    case VarLabelIma.ByCrcTag:
                        {
                            uint varno = GetVarNoByCrc((int)vl.Value);
                            return Get(varno);
                        }
                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Each list is created on first add, used only under its matching lock, and set to null
        /// after deletion; adds do not check for duplicates.
        /// </summary>
        List<uint> InStaticRefreshList;
        List<uint> InDynamicRefreshList;
        /// <summary>
        /// Clears the connection's refresh list first, then tells each recorded variable to drop
        /// its own registration, and finally flags the watch list and raises DataChanged. Accessing
        /// WatchList here creates the watch list if none exists yet.
        /// </summary>
        public void DeleteRefreshList(bool staticreflist)
        {
            if (staticreflist == false)
            {
                project.Connection.ClearRefList(CpReflist.LPNTVAR_DynamicRefreshList);
                lock (LockDynamicRefList)
                {
                    if (mem_Varinfo != null && InDynamicRefreshList != null)
                    {
                        foreach (uint varno in InDynamicRefreshList)
                        {
                            // A variable added more than once is told to delete its registration
                            // once per add.
                            mem_Varinfo[varno].DeleteRefreshList();
                        }
                        InDynamicRefreshList = null;
                    }
                }
            }
            else
            {
                project.Connection.ClearRefList(CpReflist.LPNTVAR_StaticRefreshList);
                lock (LockStaticRefList)
                {
                    if (mem_Varinfo != null && InStaticRefreshList != null)
                    {
                        foreach (uint varno in InStaticRefreshList)
                        {
                            mem_Varinfo[varno].DeleteRefreshList();
                        }
                        InStaticRefreshList = null;
                    }
                }
            }
            WatchList.SetRefListDeletetdFlag();
            DataChanged = true;
        }
        /// <summary>
        /// Records a variable as registered; the list starts with room for 1000 entries.
        /// </summary>
        public void AddedToRefreshList(uint varno, bool staticreflist)
        {
            if (staticreflist == false)
            {
                lock (LockDynamicRefList)
                {
                    if (InDynamicRefreshList == null)
                        InDynamicRefreshList = new List<uint>(1000);
                    InDynamicRefreshList.Add(varno);
                }
            }
            else
            {
                lock (LockStaticRefList)
                {
                    if (InStaticRefreshList == null)
                        InStaticRefreshList = new List<uint>(1000);
                    InStaticRefreshList.Add(varno);
                }
            }
        }

        public uint GetAmount()
        {
            if (mem_Varinfo != null)
            {
                return (uint)mem_Varinfo.Length;
            }
            return 0;
        }
        /// <summary>
        /// Queues a label to be marked retentive during OnInitialized; after that the queue is gone
        /// and this returns false.
        /// </summary>
        public bool SetRetentive(string label)
        {
            if (retentive_memo != null && label != null)
            {
                retentive_memo.Add(label);
                return true;
            }
            return false;
        }
        private bool SetRetentive(uint varno)
        {
            ILasalVariable var = Get(varno);
            if (var != null)
            {
                return var.SetRetentive();
            }
            return false;
        }
        /// <summary>
        /// Tries each queued label on every local station and marks all matches. The memo is
        /// cleared and dropped even when no local stations are known, so the flags cannot be
        /// applied later.
        /// </summary>
        private void InsertRetentiveFlag()
        {
            if (retentive_memo != null)
            {
                uint[] station_array = project.Connection.GetLocalStationNumberCollection();
                if (station_array != null)
                {
                    foreach (string opn in retentive_memo)
                    {
                        if (opn != null)
                        {
                            for (uint i = 0; i < station_array.Length; i++)
                            {
                                uint varno;
                                if (GetVarNo(out varno, opn, station_array[i]))
                                {
                                    SetRetentive(varno);
                                }
                            }
                        }
                    }
                }
                retentive_memo.Clear();
                retentive_memo = null;
            }
        }
        /// <summary>
        /// Writes the header and the table length, then for each numeric variable a flag word, its
        /// Crc32 and its value as a 64-bit double. A flag of 1 marks a failed read. Records are
        /// keyed by CRC, not index, so they stay matched across table reorderings as long as
        /// station and label are unchanged.
        /// </summary>
        public void SaveAllNumericValues()
        {
            if (mem_Varinfo != null)
            {
                string dpne = project.GetRuntimeFileDPNE("NumValues");
                if (dpne != null)
                {
                    var fs = new FileSave();
                    fs.Open(dpne);
                    fs.Write32(simu_file_id);
                    fs.Write32(simu_file_version);

                    uint count = (uint)mem_Varinfo.Length;
                    fs.Write32(count);
                    for (int i = 0; i < mem_Varinfo.Length; i++)
                    {
                        if (mem_Varinfo[i].IsTypeNumeric())
                        {
                            double val;
                            uint info = 0;
                            int crc32 = mem_Varinfo[i].Crc32;
                            // The read neither registers the variable nor reads from a cached
                            // value (cheat), so the saved value reflects a direct read.
                            if (!GetValue(out val, (uint)i, false, false))
                            {
                                info = 1;
                            }
                            fs.Write32(info);
                            fs.Write32(crc32);
                            fs.Write64(val);
                        }
                    }
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// For each record the CRC is mapped back to a variable number. Records with bit 0 set mark
        /// the variable Killed; the others are written through SetValue, so the change hooks run.
        /// Unknown CRCs give uint.MaxValue and are ignored by Get and SetValue.
        /// </summary>
        public void LoadAllNumericValues()
        {
            if (mem_Varinfo != null)
            {
                string dpne = project.GetRuntimeFileDPNE("NumValues");
                if (dpne != null)
                {
                    var fs = new FileLoad();
                    fs.Open(dpne);
                    uint dummy;
                    fs.Read32(out dummy);
                    if (dummy == simu_file_id)
                    {
                        fs.Read32(out dummy);
                        // The version is unsigned, so only version 0 passes this check.
                        if (dummy <= 0)
                        {
                            uint count;
                            fs.Read32(out count);
                            for (uint i = 0; i < count; i++)
                            {
                                uint info;
                                int crc32;
                                double val;
                                fs.Read32(out info);
                                fs.Read32(out crc32);
                                fs.Read64(out val);
                                uint varno = GetVarNoByCrc(crc32);
                                if ((info & 1) == 1)
                                {
                                    ILasalVariable var = Get(varno);
                                    if (var != null)
                                    {
                                        var.Killed = true;
                                    }
                                }
                                else
                                {
                                    SetValue(varno, val);
                                }
                            }
                        }
                    }
                    fs.Close();
                }
            }
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure is returned: missing target, not
        /// visible, write-protected, then the write itself.
        /// </summary>
        public SetVarResult CheckAndSetString(IVarLabel dst, string text, bool unicode)
        {
            ILasalVariable out_var = Get(dst);
            if (out_var == null)
            {
                return SetVarResult.ErrorOut;
            }
            bool out_visible, out_wprotected;
            out_var.GetStateFlags(out out_visible, out out_wprotected);
            if (out_visible == false)
            {
                return SetVarResult.ErrorNotVisible;
            }
            if (out_wprotected)
            {
                return SetVarResult.ErrorWprotect;
            }
            if (!SetString(dst, text, unicode))
            {
                return SetVarResult.ErrorNotSet;
            }
            return SetVarResult.Ok;
        }
        public bool IsFloat(uint varno)
        {
            ILasalVariable var = Get(varno);
            if (var != null)
            {
                return var.IsFloat;
            }
            return false;
        }
        public bool IsFloat(IVarLabel vl)
        {
            ILasalVariable var = Get(vl);
            if (var != null)
            {
                return var.IsFloat;
            }
            return false;
        }
        /// <summary>
        /// Same check order as CheckAndSetString, with limit checks before writing. Non-binary
        /// input is first passed through the variable's unit Recalculate, and a failed
        /// recalculation is reported as a limit error. The limit check sees the converted value,
        /// and the write goes through SetValue with hooks.
        /// </summary>
        public SetVarResult CheckAndSetValue(IVarLabel dst, double val, bool binary)
        {
            ILasalVariable out_var = Get(dst);
            if (out_var == null)
            {
                return SetVarResult.ErrorOut;
            }
            bool out_visible, out_wprotected;
            out_var.GetStateFlags(out out_visible, out out_wprotected);
            if (out_visible == false)
            {
                return SetVarResult.ErrorNotVisible;
            }
            if (out_wprotected)
            {
                return SetVarResult.ErrorWprotect;
            }
            if (!binary)
            {
                ILasalUnit unit = out_var.GetUnit(null);
                if (unit != null)
                {
                    if (!unit.Recalculate(ref val, false, out_var.IsFloat))
                        return SetVarResult.ErrorLimit;
                }
            }
            if (!out_var.CheckLimit(val))
            {
                return SetVarResult.ErrorLimit;
            }
            if (!SetValue(dst, val))
            {
                return SetVarResult.ErrorNotSet;
            }
            return SetVarResult.Ok;
        }

        /// <summary>
        /// Walks up from xindex_varno to the first variable whose Zeitlang link resolves and can be
        /// read, registering that linked variable in the refresh list; returns false with xindex 0
        /// when no ancestor has one.
        /// </summary>
        public bool GetXIndex(out double xindex, uint xindex_varno)
        {
            xindex = 0;
            ILasalVariable var = Get(xindex_varno);
            if (var != null)
            {
                IVarLabel rt = var.RoamLinkVl(LinkVlType.Zeitlang);
                if (rt != null && GetValue(out xindex, rt, true, false))
                {
                    return true;
                }
                // A link that exists but cannot be read does not stop the search; the parent is
                // tried next.
                return GetXIndex(out xindex, var.Scope);
            }
            return false;
        }

    }
}
