/*
 * Writes and reads text snapshots of project variable values in the toolcat format. SaveToolCat
 * writes a UTF-8 header with an optional comment, the issue date and time, version 3, an optional
 * VOV object name and a CRC placeholder whose offset is registered with the file. It then writes
 * one tab-separated record of station, label and value per selected variable, numeric ones first
 * and string ones after. AddEntry picks the variables: it walks every variable number, keeps those
 * passing IsFilter, and queues their limit variables ahead of them. The Inserted array and the two
 * VarNoBuff buffers are sized per save by PrepaireBuffer. LoadToolCat reads the header for version
 * and CRC, then applies each remaining line, converting comma-separated version 1 and 2 byte lines
 * into version 3 form first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LseWin.LSE.Variables
{
    /// <summary>
    /// toolcat
    /// </summary>
    public partial class LasalToolCat
    {
        /// <summary>
        /// seperator
        /// </summary>
        private const char toolcat_separator = '\t';

        /// <summary>
        /// Characters for CRLF
        /// </summary>
        private const string crlf = "\r\n";

        /// <summary>
        /// project to use
        /// </summary>
        private LseWin.LSE.Project.ILasalProject project;

        /// <summary>
        /// already inserted
        /// </summary>
        private Boolean[] Inserted;

        /// <summary>
        /// numeric variables
        /// </summary>
        private VarNoBuff NumVal;

        /// <summary>
        /// string variables
        /// </summary>
        private VarNoBuff StrVal;

        /// <summary>
        /// VoV Object name
        /// </summary>
        private string vovobjectname = null;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="main"></param>
        public LasalToolCat(LseWin.LSE.Project.ILasalProject main)
        {
            project = main;
            // Starting with tiny buffers keeps the members usable before the first save; their
            // real size comes from PrepaireBuffer.
            Inserted = new Boolean[1];
            NumVal = new VarNoBuff(0);
            StrVal = new VarNoBuff(0);
            vovobjectname = null;
        }

        #region Record Stream

        /// <summary>
        /// make a subset of the record stream
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="varno"></param>
        /// <returns></returns>
        private ILasalVariable MakeRecordStreamSub(out string dst, UInt32 varno)
        {
            // dst stays null unless both the variable and its label exist. Otherwise it receives
            // the record prefix "station\tlabel\t", for example "1\tSpeed\t" for station 1 and
            // label Speed. The variable is returned so callers can check its type.
            dst = null;

            ILasalVariable value = project.VariableList.Get(varno);
            String label;
            if (value != null)
            {
                if (project.VariableList.GetLabel(out label, varno) == false)
                {
                    return null;
                }

                // The empty string makes the expression text before the separator char is joined,
                // so the tab is appended as a character.
                dst = value.Station + "" + toolcat_separator;
                dst = dst + label + toolcat_separator;
                return value;
            }
            return null;
        }


        /// <summary>
        /// make a record from a string
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="varno"></param>
        /// <param name="txt"></param>
        /// <returns></returns>
        private Boolean MakeRecordStream(out string dst, UInt32 varno, string txt)
        {
            ILasalVariable value = MakeRecordStreamSub(out dst, varno);
            // Only string-typed variables produce a string record. The text is wrapped in quotes,
            // null text gives an empty quoted pair, and the record ends with a tab and CRLF, so
            // text "abc" for station 1 label Name becomes 1\tName\t"abc"\t\r\n.
            if ((value != null) && (value.IsTypeString() == true))
            {
                if (txt != null)
                {
                    dst = dst + "\"" + txt + "\"";
                }
                else
                {
                    dst = dst + "\"\"";
                }

                dst = dst + toolcat_separator + crlf;
                return true;
            }
            return false;
        }



        /// <summary>
        /// make a record from a numeric
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="varno"></param>
        /// <param name="binvalue"></param>
        /// <returns></returns>
        private Boolean MakeRecordStream(out string dst, UInt32 varno, double binvalue)
        {
            ILasalVariable value = MakeRecordStreamSub(out dst, varno);
            if (value != null)
            {
                // The numeric text comes from FormatRawValue for that variable; a null result
                // means no record and false.
                String txt = project.Library.FormatRawValue(binvalue, varno);
                if (txt != null)
                {
                    dst = dst + txt + toolcat_separator + crlf;
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Add the Variables

        /// <summary>
        /// decides if a variable can be filtered
        /// </summary>
        /// <param name="var"></param>
        /// <returns></returns>
        private Boolean IsFilter(ILasalVariable var)
        {
            if (var != null)
            {
                // A variable is selected when bit 0 of Statistic_Parameter is set, or for every
                // variable when the project is in VoV mode; a null variable is never selected.
                if (((var.Statistic_Parameter & 1u) != 0) || (project.VoV == true))
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// decides if a variable was already inserted
        /// </summary>
        /// <param name="varno"></param>
        private Boolean IsAlreadyInserted(UInt32 varno)
        {
            // Numbers beyond the array count as not inserted.
            return ((varno < Inserted.Length) && (Inserted[varno] == true));
        }

        /// <summary>
        /// variable is inserted
        /// </summary>
        /// <param name="varno"></param>
        /// <param name="is_string"></param>
        /// <returns></returns>
        private Boolean Insert(UInt32 varno, Boolean is_string)
        {
            if (varno < Inserted.Length)
            {
                VarNoBuff buffer;
                // The variable's type decides whether it joins the string or numeric buffer, and
                // with it which save pass writes it.
                if (is_string == true)
                {
                    buffer = StrVal;
                }
                else
                {
                    buffer = NumVal;
                }

                // The inserted flag is set only when the buffer accepts the number; an
                // out-of-range number adds nothing and returns false.
                if (buffer.Add(varno) == true)
                {
                    Inserted[varno] = true;
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// Checks if the given entry is numeric
        /// </summary>
        /// <param name="vl"></param>
        /// <returns></returns>
        private Boolean AddEntry(LseWin.LSE.Properties.IVarLabel vl)
        {
            if (vl != null)
            {
                // A constant label is converted against the project first. After that, only a
                // label that now refers to a variable by Id is followed, using its Value as the
                // variable number; any other label returns false.
                if (vl.Ima == LseWin.LSE.Properties.VarLabelIma.Constant)
                {
                    vl.Convert(project);
                }

                if (vl.Ima == LseWin.LSE.Properties.VarLabelIma.Id)
                {
                    return AddEntry((UInt32)vl.Value);
                }
            }
            return false;
        }


        /// <summary>
        /// Inserts the given variable and all its dependancies to the record list.
        /// </summary>
        /// <param name="varno"></param>
        private Boolean AddEntry(UInt32 varno)
        {
            // The variable is marked as inserted while its limits are added, so a limit that leads
            // back to this variable, directly or through a chain, stops at IsAlreadyInserted
            // instead of recursing forever.
            if (IsAlreadyInserted(varno) == false)
            {
                ILasalVariable var = project.VariableList.Get(varno);
                // IsFilter is false for a missing variable, so var is never null past this point.
                if (IsFilter(var) == true)
                {
                    if (varno < Inserted.Length)
                    {
                        Inserted[varno] = true;
                    }
                    // Limits are queued before the variable itself. For variable 5 whose low limit
                    // is variable 3, the buffer gets 3 and then 5, so the limit is written, and
                    // set on load, first.
                    AddEntry(var.LoLimit); // add lowlimit
                    AddEntry(var.HiLimit); // add highlimit
                    if (varno < Inserted.Length)
                    {
                        // The temporary mark is cleared so the final flag comes only from Insert,
                        // and it stays false if the buffer rejects the number.
                        Inserted[varno] = false;
                    }
                    return Insert(varno, var.IsTypeString());
                }
            }
            return false;
        }

        #endregion

        private Boolean PrepaireBuffer(UInt32 anz)
        {
            // Fresh arrays of anz entries replace the old ones. SaveToolCat calls this with the
            // variable count before selecting variables and with 0 afterward to drop the buffers.
            Inserted = new Boolean[anz];
            NumVal = new VarNoBuff(anz);
            StrVal = new VarNoBuff(anz);

            for (UInt32 i = 0; i < anz; i++)
            {
                Inserted[i] = false;
            }
            return true;
        }

        /// <summary>
        /// save all numeric variables
        /// </summary>
        /// <param name="file"></param>
        private void SaveAllNumeric(LseWin.LSE.Miscellaneous.FileSave file)
        {
            // Variables are written in the order they were queued. A variable whose raw value
            // cannot be read, or whose record cannot be built, is skipped with no entry.
            for (UInt32 i = 0; i < NumVal.Anz; i++)
            {
                UInt32 varno = NumVal.Buff[i];
                double binvalue;
                if (project.VariableList.GetValue(out binvalue, varno, false, false) == true)
                {
                    string dst;
                    if (MakeRecordStream(out dst, varno, binvalue) == true)
                    {
                        file.WriteUTF8(dst);
                    }
                }
            }
        }


        /// <summary>
        /// save all string variables
        /// </summary>
        /// <param name="file"></param>
        private void SaveAllString(LseWin.LSE.Miscellaneous.FileSave file)
        {
            // String variables are written in queue order after all numeric ones, skipping any
            // whose text cannot be read or whose record cannot be built.
            for (UInt32 i = 0; i < StrVal.Anz; i++)
            {
                UInt32 varno = StrVal.Buff[i];
                String txt;
                if (project.VariableList.GetString(out txt, varno, false) == true)
                {
                    string dst;
                    if (MakeRecordStream(out dst, varno, txt) == true)
                    {
                        file.WriteUTF8(dst);
                    }
                }
            }
        }


        /// <summary>
        /// Save the head of a toolcat file
        /// </summary>
        /// <param name="file"></param>
        /// <param name="comment"></param>
        /// <returns></returns>
        private Boolean SaveHeader(LseWin.LSE.Miscellaneous.FileSave file, String comment)
        {
            // The byte order mark comes first so the file reads as UTF-8. The comment line appears
            // only when a comment is given.
            file.WriteUTF8BOM();
            if (comment != null)
            {
                file.WriteUTF8("[COMMENT: " + comment + "]" + crlf);
            }

            // The issue stamp is the current local date and time in the library's date and time
            // formats.
            file.WriteUTF8("[ISSUE: " + project.Library.FormatDate((uint)DateTime.Now.Day, (uint)DateTime.Now.Month, (uint)DateTime.Now.Year) + ", " + project.Library.FormatTime((uint)DateTime.Now.Hour, (uint)DateTime.Now.Minute, (uint)DateTime.Now.Second) + "]" + crlf);
            file.WriteUTF8("[VERSION: 3]" + crlf);
            if ((project.VoV == true) && (project.VovObjectName != null))
            {
                file.WriteUTF8("[VOV: " + project.VovObjectName + "]" + crlf);
            }

            // "[CRC: " is six characters, so crcoffset points at the first character of the
            // fixed-width 16#00000000 placeholder, and that position is registered with the file.
            int crcoffset = file.GetOffset() + 6;
            file.WriteUTF8("[CRC: 16#00000000]" + crlf);
            file.SetCrcOffset(crcoffset);
            // Two more CRLFs leave blank lines between the header and the records; the result of
            // this last write is what SaveHeader returns.
            return file.WriteUTF8(crlf + crlf);
        }




        /// <summary>
        /// Saves a set of variables in toolcat format
        /// </summary>
        /// <returns></returns>
        public Boolean SaveToolCat(string dpne, String comment)
        {
            // Without a project nothing is opened and false is returned.
            if (project != null)
            {
                LseWin.LSE.Miscellaneous.FileSave file = new Miscellaneous.FileSave();
                Boolean opened = file.Open(dpne);
                if (opened == true)
                {
                    project.MessageBuffer.AddMessage(LseWin.LSE.Messages.LasalMessageType.System, "Save Toolcat [" + dpne + "]");
                    SaveHeader(file, comment);
                    // Every variable number from 0 to the count minus 1 is offered to AddEntry, so
                    // the buffers must be sized to that count first.
                    UInt32 anz = project.VariableList.GetAmount();
                    PrepaireBuffer(anz);
                    for (UInt32 i = 0; i < anz; i++)
                    {
                        AddEntry(i);
                    }
                    SaveAllNumeric(file);
                    SaveAllString(file);
                    // Shrinking the buffers to zero frees them once both passes are written.
                    PrepaireBuffer(0);
                    project.MessageBuffer.AddMessage(LseWin.LSE.Messages.LasalMessageType.System, "Save Toolcat Ready.");
                }

                // Close is called even when Open failed, and true is returned only when the file
                // opened.
                file.Close();
                return opened;
            }
            return false;
        }


        /// <summary>
        /// Read one token
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private String GetToken(ref int offset, String line)
        {
            // Leading spaces are skipped and the token runs to the next tab. offset then moves
            // past that tab, or to the end of the line if there is none. Tracing "  1\tX\t5" from
            // offset 0 gives "1" with offset 4, then "X" with offset 6, then "5" with offset 7. An
            // empty field, or an offset at or past the end, returns null.
            if ((line != null) && (offset < line.Length))
            {
                int start = offset;
                int end = line.Length;
                for (; start < line.Length; start++)
                {
                    if (line[start] != ' ')
                    {
                        break;
                    }
                }
                offset = end;
                for (int i = start; i < line.Length; i++)
                {
                    if (line[i] == toolcat_separator)
                    {
                        end = i;
                        offset = end + 1;
                        break;
                    }
                }
                if (start < end)
                {
                    return line.Substring(start, end - start);
                }
            }
            return null;
        }



        /// <summary>
        /// waste entry
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="line"></param>
        private void WasteToken(ref int offset, byte[] line)
        {
            // Moves offset just past the next comma, or to the end of the line when there is none.
            if (line != null)
            {
                while (offset < line.Length)
                {
                    if (line[offset++] == 44) // ','
                    {
                        return;
                    }
                }
            }
            return;
        }


        /// <summary>
        /// get string token
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private String GetTokenString(ref int offset, byte[] line)
        {
            if ((line != null) && (offset < line.Length))
            {
                // The scan runs from offset to the first comma. The first quote seen sets where
                // the text starts and each later quote moves where it ends, so the last quote
                // before the comma closes it. Seeing a '2' between '[' and ']' switches to
                // two-byte characters, which changes only quotes found after it.
                Boolean sqb_open = false;
                int quoteRep = 1;
                int firstch = offset;
                int endch = line.Length;
                int beginString = line.Length;
                int endString = line.Length;
                for (int i = offset; i < line.Length; i++)
                {
                    switch (line[i])
                    {
                        case 0x22:// ' " '
                            if (beginString == (line.Length))
                            {
                                // In two-byte mode the text start is taken two bytes past the
                                // opening quote instead of one.
                                beginString = i + quoteRep;
                            }
                            else
                            {
                                endString = i;
                            }
                            break;
                        case 0x2C:// ','
                            endch = i;
                            i = line.Length;
                            break;
                        case 0x5c:// '\'
                            break;
                        case 0x5b:// '['
                            sqb_open = true;
                            break;
                        case 0x5d:// ']'
                            sqb_open = false;
                            break;
                        case 0x32:// '2'
                            if (sqb_open)
                            {
                                quoteRep = 2;
                            }
                            break;
                    }
                }
                // offset lands one past the comma, or at Length + 1 when there is no comma, so the
                // next call sees offset at or past the end and returns null.
                offset = endch + 1;
                // Both quotes are needed for the quoted form; with one quote or none, the raw
                // bytes up to the comma are returned.
                if ((beginString < line.Length) && (endString < line.Length))
                {
                    int anz = endString - beginString;
                    if (quoteRep == 2)
                    {
                        // In two-byte mode each pair of bytes is one character, low byte first, so
                        // the byte count is halved.
                        anz = anz / 2;
                        char[] dst = new char[anz];
                        int src = beginString;
                        int cnt = 0;
                        for (; anz > 0; anz--)
                        {
                            dst[cnt++] = (char)(line[src] + (line[src + 1] << 8));
                            src += 2;
                        }
                        return '"' + new string(dst) + '"';
                    }
                    else
                    {
                        // In single-byte mode each byte becomes the char of the same code. For the
                        // bytes "xy" followed by a comma, the result keeps the quotes.
                        char[] dst = new char[anz];
                        anz = 0;
                        for (int i = beginString; i < endString; i++)
                        {
                            dst[anz++] = (char)line[i];
                        }
                        return '"' + new string(dst) + '"';
                    }
                }
                else if (firstch < endch)
                {
                    // An unquoted token such as Abc, returns Abc as-is, without quotes.
                    int anz = endch - firstch;
                    char[] dst = new char[anz];
                    anz = 0;
                    for (int i = firstch; i < endch; i++)
                    {
                        dst[anz++] = (char)line[i];
                    }
                    return new string(dst);
                }
            }
            return null;
        }


        /// <summary>
        /// deletes the comment
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private String DelComment(String line)
        {
            // Strings of length 0 or 1 are returned unchanged. The loop stops one character short
            // of the end so line[i + 1] stays in range. Quotes toggle a quoted state so a "//"
            // inside a value is kept: in 1\tX\t"a//b" // note, only the part from the second // is
            // cut.
            if ((line != null) && (line.Length > 1))
            {
                int i;
                int position = line.Length;
                int end = line.Length - 1;
                Boolean quoted = false;

                for (i = 0; i < end; i++)
                {
                    if (line[i] == '"')
                    {
                        quoted = !quoted;
                    }
                    else if ((quoted == false) && (line[i] == '/') && (line[i + 1] == '/'))
                    {
                        position = i;
                        break;
                    }
                }
                // Everything from the first "//" outside a quoted value on is dropped.
                return line.Substring(0, position);

            }
            return line;
        }

        /// <summary>
        /// Loads and sets a single variable from a line
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        private Boolean LoadSingleLine(String line)
        {
            if (line != null)
            {
                // A line is cleaned the same way as header lines, by cutting the comment and
                // trimming, before being split on tabs into station, label and value.
                line = DelComment(line);
                line = line.Trim();

                int offset;
                offset = 0;

                String station = GetToken(ref offset, line);
                if (station != null)
                {
                    String label = GetToken(ref offset, line);
                    if (label != null)
                    {
                        // A label starting with the VOV object name read from the file header gets
                        // that prefix swapped for the current project's VovObjectName, so values
                        // saved under another object name land on this project's object.
                        if ((vovobjectname != null) && (label.StartsWith(vovobjectname) == true))
                        {
                            label = project.VovObjectName + label.Substring(vovobjectname.Length);
                        }

                        String value = GetToken(ref offset, line);
                        UInt32 varno;
                        if ((value != null) && (project.VariableList.GetVarNo(out varno, label, (uint)project.Library.ToDouble(station)) == true))
                        {
                            if ((value[0] == '"') && (value[value.Length - 1] == '"'))
                            {
                                return project.VariableList.SetString(varno, value.Substring(1, value.Length - 2));
                            }
                            else
                            {
                                return project.VariableList.SetValue(varno, project.Library.ToDouble(value));
                            }
                        }
                    }
                }
            }
            // Null, incomplete or unknown-variable lines also return true, so such a line is
            // passed over; false can only come from SetString or SetValue.
            return true;
        }


        /// <summary>
        /// Load header of Tool Cat
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private UInt32 LoadHeader(LseWin.LSE.Miscellaneous.FileLoad file)
        {
            UInt32 version = 0;
            // Header lines are read one at a time until a CRC line ends the header or the file
            // runs out. Only lines starting with '[', after the comment is cut and the line
            // trimmed, are looked at, and they are matched without regard to case.
            vovobjectname = null;

            Boolean success;
            String origin_line, line;
            do
            {
                success = file.ReadUTF8(out origin_line);
                if (origin_line != null)
                {
                    line = DelComment(origin_line);
                    line = line.Trim();
                    String uCasLine = line.ToUpper();
                    if ((uCasLine.Length > 0) && (uCasLine[0] == '['))
                    {
                        if (uCasLine.StartsWith("[VERSION:") == true)
                        {
                            uCasLine = uCasLine.Substring(9);
                            uCasLine = uCasLine.Trim();
                            version = (uint)project.Library.ToDouble(uCasLine);
                            // Version 1 files return here at once, with no CRC check, and reading
                            // goes on from the line after VERSION.
                            if (version == 1)
                            {
                                return version;
                            }
                        }
                        else if (uCasLine.StartsWith("[CRC:") == true)
                        {
                            uCasLine = uCasLine.Substring(5);
                            uCasLine = uCasLine.Trim();
                            UInt32 crc32_from_file = (uint)project.Library.ToDouble(uCasLine);

                            // The value from the file is compared with file.GetCrc32 at the
                            // current read offset; a super password value is also accepted in
                            // place of a matching CRC.
                            UInt32 crc32_intern = file.GetCrc32((uint)file.GetOffset());
                            if ((crc32_intern == crc32_from_file) || (project.Library.IsSuperPassword(crc32_from_file, 1) == true))
                            {
                                // A CRC line returns only for versions 2 and 3. Any other case
                                // clears success so the loop ends and 0 is returned.
                                if ((version >= 2) && (version <= 3))
                                {
                                    return version;
                                }
                            }
                            success = false;
                        }
                        else if ((project.VoV == true) && (uCasLine.StartsWith("[VOV:") == true))
                        {
                            // The name is cut from the original-case line, not the uppercased
                            // copy, so it keeps its case; everything from ']' on is removed.
                            uCasLine = line.Substring(5);
                            uCasLine = uCasLine.Trim();
                            int spalte = uCasLine.IndexOf(']');
                            if ((spalte >= 0) && (spalte < uCasLine.Length))
                            {
                                uCasLine = uCasLine.Remove(spalte);
                            }
                            vovobjectname = uCasLine;
                        }


                    }
                }
            } while (success);
            // Returning 0 means no usable version and CRC were found, and LoadToolCat reads no
            // records.
            return 0;
        }



        /// <summary>
        /// Transform Ver 2 to Ver 3 line
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        private string TransformVer2To3(byte[] src)
        {
            if (src != null)
            {
                // A version 2 line is a comma-separated row whose first field is the name and
                // second the value. The next three fields are skipped and the sixth is the
                // station. It is rebuilt as "station\tname\tvalue\r\n", so V1,5,T,S,A,0 becomes
                // 0\tV1\t5\r\n.
                int offset = 0;
                String varname = GetTokenString(ref offset, src);
                if (varname != null)
                {
                    String value = GetTokenString(ref offset, src);
                    if (value != null)
                    {
                        WasteToken(ref offset, src); // Type
                        WasteToken(ref offset, src); // Station ID
                        WasteToken(ref offset, src); // AT adress
                        String station = GetTokenString(ref offset, src);
                        if (station != null)
                        {
                            return station + toolcat_separator + varname + toolcat_separator + value + crlf;
                        }
                    }
                }
            }
            // A line missing any of the three used fields gives null, which LoadSingleLine accepts
            // and ignores.
            return null;
        }



        /// <summary>
        /// Version 2 is read here.
        /// 
        /// It will be translated to Version 3
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private Boolean LoadVersion2(LseWin.LSE.Miscellaneous.FileLoad file)
        {
            byte[] line;
            Boolean success = true;

            while (success)
            {
                // Raw byte lines are read with ReadCRLF until it fails, and each is converted to a
                // version 3 line before being applied.
                success = file.ReadCRLF(out line);
                if (success == true)
                {
                    LoadSingleLine(TransformVer2To3(line));
                }
            }
            // The result is true whatever happened to the individual lines.
            return true;
        }



        /// <summary>
        /// Version 3 is read here.
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private Boolean LoadVersion3(LseWin.LSE.Miscellaneous.FileLoad file)
        {
            string line;
            Boolean success = true;

            while (success)
            {
                // Version 3 lines are applied as they stand, starting right after the CRC header
                // line, until ReadUTF8 fails; the result is always true.
                success = file.ReadUTF8(out line);
                if (success == true)
                {
                    LoadSingleLine(line);
                }
            }
            return true;
        }


        /// <summary>
        /// Loads a set of variables in toolcat format.
        /// </summary>
        /// <returns></returns>
        public Boolean LoadToolCat(string dpne)
        {
            Boolean success = false;
            LseWin.LSE.Miscellaneous.FileLoad file = new Miscellaneous.FileLoad();
            if (file.Open(dpne) == true)
            {
                project.MessageBuffer.AddMessage(LseWin.LSE.Messages.LasalMessageType.System, "Load Toolcat [" + dpne + "]");
                // The header version picks the reader, with versions 1 and 2 sharing the byte-line
                // reader. A result of 0 or any other version leaves success false, but the file is
                // still closed.
                switch (LoadHeader(file))
                {
                    case 1:
                    case 2:
                        success = LoadVersion2(file);
                        break;
                    case 3:
                        success = LoadVersion3(file);
                        break;
                }

                project.MessageBuffer.AddMessage(LseWin.LSE.Messages.LasalMessageType.System, "Load ToolCat Ready.");
            }

            // Close runs even when Open failed.
            file.Close();
            return success;
        }
    }
}
