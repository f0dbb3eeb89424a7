using System;
using System.Collections.Generic;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Variables
{
    /// <summary>
    /// Store of the local retentive variables, keyed by their 64-bit key (LasalVariable.Crc64).
    /// OnChange keeps the newest value; Run writes the store when it changed, to the workspace
    /// files sRamData0 and sRamData1 in turn, so a write broken off leaves the other file whole;
    /// OnInitialized reads the newer valid file back into the variables; OnEnd writes what is
    /// still pending.
    /// File layout (FileSave/FileLoad): 11 bytes CRC text "16#XXXXXXXX" over the rest, a 32-bit
    /// sequence number, a 32-bit entry count, then per entry the key (low, high 32 bits), a 32-bit
    /// kind (0 number, 1 text) and a double or a 32-bit length with that many UTF-16 units.
    /// </summary>
    internal class LasalSRam : ILasalSRam
    {
        private const int crc_text_length = 11;
        private const uint kind_number = 0;
        private const uint kind_text = 1;

        private ILasalProject project;
        private Dictionary<ulong, object> store;
        private bool dirty;
        private uint sequence;

        public LasalSRam(ILasalProject main)
        {
            project = main;
            store = new Dictionary<ulong, object>();
            dirty = false;
            sequence = 0;
        }

        public bool OnChange(ulong varcrc64, double value)
        {
            lock (store)
            {
                store[varcrc64] = value;
                dirty = true;
            }
            return true;
        }

        public bool OnChange(ulong varcrc64, string text)
        {
            lock (store)
            {
                store[varcrc64] = (text == null) ? "" : text;
                dirty = true;
            }
            return true;
        }

        public void OnInitialized()
        {
            uint seq0, seq1;
            Dictionary<ulong, object> data0 = Load(project.GetRuntimeFileDPNE("sRamData0"), out seq0);
            Dictionary<ulong, object> data1 = Load(project.GetRuntimeFileDPNE("sRamData1"), out seq1);
            Dictionary<ulong, object> data = data0;
            sequence = seq0;
            if (data1 != null && (data0 == null || unchecked((int)(seq1 - seq0)) > 0))
            {
                data = data1;
                sequence = seq1;
            }
            if (data == null)
            {
                return;
            }
            lock (store)
            {
                foreach (KeyValuePair<ulong, object> entry in data)
                {
                    store[entry.Key] = entry.Value;
                }
            }
            ILasalVariableList list = project.VariableList;
            for (uint varno = 0; varno < list.GetAmount(); varno++)
            {
                ILasalVariable variable = list.Get(varno);
                object value;
                if (variable != null && variable.IsLocalRetentive() && data.TryGetValue(variable.Crc64, out value))
                {
                    if (value is string)
                    {
                        list.SetStringWithoutPrePost(varno, (string)value, true);
                    }
                    else
                    {
                        list.SetValueWithoutPrePost(varno, (double)value, -1);
                    }
                }
            }
            // Restoring calls OnChange with the values just read; nothing new to write.
            dirty = false;
        }

        public void Run()
        {
            if (dirty)
            {
                Flush();
            }
        }

        public void OnEnd()
        {
            if (dirty)
            {
                Flush();
            }
            lock (store)
            {
                store.Clear();
            }
        }

        /// <summary>
        /// Writes the store to the file after the one written last (sequence even: sRamData0).
        /// </summary>
        private void Flush()
        {
            string dpne = project.GetRuntimeFileDPNE(((sequence + 1) & 1) == 0 ? "sRamData0" : "sRamData1");
            if (dpne == null)
            {
                dirty = false; // no workspace file (VoV): nothing is kept
                return;
            }
            FileSave file = new FileSave();
            if (file.Open(dpne))
            {
                lock (store)
                {
                    sequence++;
                    file.Write(new byte[crc_text_length]);
                    file.SetCrcOffset(0);
                    file.Write32(sequence);
                    file.Write32((uint)store.Count);
                    foreach (KeyValuePair<ulong, object> entry in store)
                    {
                        file.Write32((uint)(entry.Key & 0xFFFFFFFF));
                        file.Write32((uint)(entry.Key >> 32));
                        string text = entry.Value as string;
                        if (text != null)
                        {
                            file.Write32(kind_text);
                            file.Write32((uint)text.Length);
                            file.WriteString(text, (uint)text.Length);
                        }
                        else
                        {
                            file.Write32(kind_number);
                            file.Write64((double)entry.Value);
                        }
                    }
                    dirty = false;
                }
                file.Close();
            }
        }

        /// <summary>
        /// Null when the file is missing, short or its CRC text does not match.
        /// </summary>
        private static Dictionary<ulong, object> Load(string dpne, out uint seq)
        {
            seq = 0;
            FileLoad file = new FileLoad();
            Dictionary<ulong, object> data = null;
            byte[] crctext = new byte[crc_text_length];
            if (dpne != null && file.Open(dpne) && file.Read(crctext, 0, crc_text_length))
            {
                string s = System.Text.Encoding.ASCII.GetString(crctext);
                uint crc;
                if (s.StartsWith("16#") && uint.TryParse(s.Substring(3), System.Globalization.NumberStyles.HexNumber, null, out crc)
                    && crc == file.GetCrc32(crc_text_length))
                {
                    uint count;
                    if (file.Read32(out seq) && file.Read32(out count))
                    {
                        data = new Dictionary<ulong, object>();
                        for (uint i = 0; i < count && data != null; i++)
                        {
                            uint lo, hi, kind, len;
                            double value;
                            string text = null;
                            if (!(file.Read32(out lo) && file.Read32(out hi) && file.Read32(out kind)))
                            {
                                data = null;
                            }
                            else if (kind == kind_text && file.Read32(out len) && (len == 0 || file.ReadString(out text, len)))
                            {
                                data[((ulong)hi << 32) | lo] = (len == 0) ? "" : text;
                            }
                            else if (kind == kind_number && file.Read64(out value))
                            {
                                data[((ulong)hi << 32) | lo] = value;
                            }
                            else
                            {
                                data = null;
                            }
                        }
                    }
                }
            }
            file.Close();
            return data;
        }
    }
}
