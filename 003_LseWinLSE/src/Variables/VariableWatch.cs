/*
 * Polls project variables for changes and reports them through a callback. LasalVariableWatch owns
 * one delegate and a list of LasalVariableWatchValue entries, at most one per variable number. Its
 * Run has every entry compare the variable's current value with the one stored last time, collects
 * the LasalVariableWatchChange objects returned and passes them to the delegate in a single
 * ArrayList. A numeric entry can also track a checksum over what affects formatting (limits, unit
 * settings, time, date and comma settings), so a change there is reported even when the value
 * itself is unchanged.
 */
using System;
using System.Collections;
using System.Text;

using LseWin.LSE.Units;
using LseWin.LSE.Properties;
using LseWin.LSE.Project;

namespace LseWin.LSE.Variables
{
    // class:   LasalVariableWatchChange
    // purpose: Changedata for VariableChangeDelegate
    internal class LasalVariableWatchChange : ILasalVariableWatchChange
    {
        #region ILasalVariableWatchChange Member

        /// <summary>
        /// OldValue is null on the first report for an entry and after the variable's kind changed;
        /// values are a boxed double or a string.
        /// </summary>
        public object OldValue { get; private set; }

        public object NewValue { get; private set; }

        public uint VarNo { get; private set; }

        /// <summary>
        /// True only for numeric entries whose dependency checksum differs from the previous run.
        /// </summary>
        public bool DependencyChanged { get; private set; }
        #endregion

        public LasalVariableWatchChange(object oldval, object newval, uint varno, bool dependency)
        {
            DependencyChanged = dependency;
            OldValue = oldval;
            NewValue = newval;
            VarNo = varno;
        }
    }

    // class:   LasalVariableWatchValue
    // purpose: Store the variable to watch 
    internal class LasalVariableWatchValue
    {
        public uint VarNo { get; private set; }

        public bool ChkDependency { get; private set; }

        #region members

        /// <summary>
        /// Last value seen, a boxed double or a string; null until the first successful read.
        /// </summary>
        private object value;
        /// <summary>
        /// Dependency checksum from the previous run; stays 0 while ChkDependency is false.
        /// </summary>
        private uint crc;
        private ILasalProject project;

        #endregion

        #region construct

        public LasalVariableWatchValue(ILasalProject main, uint varno, bool chk_dependency)
        {
            crc = 0;
            value = null;
            VarNo = varno;
            project = main;
            ChkDependency = chk_dependency;
        }

        #endregion

        #region private

        /// <summary>
        /// Rotates crc left by one bit and XORs val in. E.g. crc 0x80000001 with val 2: shifted
        /// 0x00000002, the wrapped top bit makes 0x00000003, XOR 2 gives 0x00000001; crc 1 with val
        /// 2 gives (1 &lt;&lt; 1) ^ 2 = 0.
        /// </summary>
        private void CalcCrc(ref uint crc, uint val)
        {
            uint c = crc;
            if ((c & 0x80000000) == 0x80000000)
            {   // msb set -> CRCXOR required after SHL
                c <<= 1;
                c |= 1;
                crc = c ^ val;
            }
            else
            {
                crc = (c << 1) ^ val;
            }
        }

        /// <summary>
        /// Folds values into a checksum in a fixed order: the truncated limits; the values of the
        /// unit's Digits, PosDecpt and Parameter as read from the variable list; and a 1 for
        /// American time format on time variables, American date format on date variables, or the
        /// comma sign on any other type. Settings that are off and reads that fail add nothing, and
        /// a null variable gives 0.
        /// </summary>
        private uint DoDependency(ILasalVariable var)
        {
            uint chksum = 0;

            if (var != null)
            {
                double limit_min;
                double limit_max;

                if (var.GetLimit(out limit_min, out limit_max))
                {
                    CalcCrc(ref chksum, (uint)limit_min);
                    CalcCrc(ref chksum, (uint)limit_max);
                }

                ILasalUnit lunit = var.GetUnit(null);
                if (lunit != null)
                {
                    double dval;
                    if (project.VariableList.GetValue(out dval, lunit.Digits, true, true))
                    {
                        CalcCrc(ref chksum, (uint)dval);
                    }

                    if (project.VariableList.GetValue(out dval, lunit.PosDecpt, true, true))
                    {
                        CalcCrc(ref chksum, (uint)dval);
                    }

                    if (project.VariableList.GetValue(out dval, lunit.Parameter, true, true))
                    {
                        CalcCrc(ref chksum, (uint)dval);
                    }
                }

                if (var.Vartype == VarType.VVTTIM)
                {
                    if (project.SetUpList.AmericanTimeFormat)
                    {
                        CalcCrc(ref chksum, 1);
                    }
                }
                else if (var.Vartype == VarType.VVTDAT)
                {
                    if (project.SetUpList.AmericanDateFormat)
                    {
                        CalcCrc(ref chksum, 1);
                    }
                }
                else if (project.SetUpList.CommaSign)
                {
                    CalcCrc(ref chksum, 1);
                }
            }
            return chksum;
        }
        #endregion

        #region public

        /// <summary>
        /// Reads the current value and returns a change record, or null when nothing changed or the
        /// read failed. The first successful read always reports, since nothing was stored yet. A
        /// failed read leaves the stored value and checksum as they were.
        /// </summary>
        public LasalVariableWatchChange Run()
        {
            LasalVariableWatchChange retval = null;

            ILasalVariable var = project.VariableList.Get(VarNo);
            if (var != null)
            {
                // String variables ignore ChkDependency; a null string is treated as empty, so
                // null and "" compare equal.
                if (var.Vartype == VarType.VVTSTR)
                {
                    String sval;
                    if (project.VariableList.GetString(out sval, VarNo, true))
                    {
                        if(sval==null)
                        {
                            sval = "";
                        }

                        bool no_change = true;
                        // A stored value of the other kind, such as a double left from before the
                        // variable's type changed, is dropped so the new value is reported as a
                        // change.
                        if(value is String==false)
                        {
                            value=null;
                        }
                        if (value == null)
                        {
                            no_change = false;
                        }
                        else
                        {
                            no_change = value.Equals(sval);
                        }

                        if (no_change==false)
                        {
                            retval = new LasalVariableWatchChange(value, sval, VarNo, false);
                        }

                        value = sval;
                    }
                }
                else
                {
                    double dval=0;
                    if (project.VariableList.GetValue(out dval, VarNo, true, true))
                    {
                        bool no_change = true;

                        if (value is double == false)
                        {
                            value = null;
                        }
                        if (value == null)
                        {
                            no_change = false;
                        }
                        else
                        {
                            // Equals on the boxed double compares values, so a stored 1.0 against
                            // a fresh 1.0 counts as unchanged.
                            no_change = value.Equals(dval);
                        }

                        // With ChkDependency off, chksum stays equal to crc and only the value
                        // decides.
                        uint chksum = crc;

                        if (ChkDependency == true)
                        {
                            chksum = DoDependency(var);
                        }

                        // A dependency change forces a report even when the value is equal, e.g.
                        // after the comma setting is switched for a numeric variable.
                        if (chksum != crc)
                        {
                            no_change = false;
                        }

                        if (no_change==false)
                        {
                            retval = new LasalVariableWatchChange(value, dval, VarNo, (crc == chksum ? false : true));
                        }

                        crc = chksum;
                        value = dval;
                    }
                }
            }

            return retval;
        }
        #endregion
    }

    // class:   LasalVariableWatch
    // purpose: Register a callback to allow functionis to watch
    //          the value of variables in current project 
    internal class LasalVariableWatch : ILasalVariableWatch
    {
        #region ILasalVariableWatch Member

        /// <summary>
        /// Number of watched variables; 0 before any entry exists.
        /// </summary>
        public int EntryNo 
        {
            get
            {
                if (mem_watchvalue != null)
                {
                    return mem_watchvalue.Count;
                }
                return 0;
            }
        }

        private VariableChangeDelegate pmeth;
        public VariableChangeDelegate PMeth
        {
            get
            {
                return pmeth;
            }
        }

        #endregion

        #region members

        private ArrayList mem_watchvalue;
        private ILasalProject project;

        #endregion

        #region construct

        public LasalVariableWatch(ILasalProject main, VariableChangeDelegate pfkt, uint varno, bool chk_dependency)
        {
            project = main;
            mem_watchvalue = null;
            pmeth = pfkt;
            AddVariable(varno, chk_dependency);
        }

        #endregion

        #region public

        /// <summary>
        /// Removes the last entry whose VarNo matches; unknown numbers are ignored.
        /// </summary>
        public void SubVariable(uint varno)
        {
            if (mem_watchvalue != null)
            {
                LasalVariableWatchValue lwv = null;
                foreach (LasalVariableWatchValue lv in mem_watchvalue)
                {
                    if (lv != null)
                    {
                        if (lv.VarNo == varno)
                        {
                            lwv = lv;
                        }
                    }
                }

                if (lwv != null)
                {
                    mem_watchvalue.Remove(lwv);
                }
            }
        }

        /// <summary>
        /// Adding a variable already watched with the same flag does nothing. With a different flag
        /// the old entry is replaced by a new one that has no stored value, so the next Run reports
        /// that variable again.
        /// </summary>
        public void AddVariable(uint varno, bool check_dependency)
        {
            // check if already existing 
            if (mem_watchvalue == null)
            {
                mem_watchvalue = new ArrayList();
            }
            else
            {
                bool find = false;
                foreach (LasalVariableWatchValue lv in mem_watchvalue)
                {
                    if (lv != null)
                    {
                        if (lv.VarNo == varno)
                        {
                            if (lv.ChkDependency == check_dependency)
                            {
                                return;
                            }
                            find = true;
                        }
                    }
                }

                if (find)
                {
                    SubVariable(varno);
                }
            }

            // add new entry
            LasalVariableWatchValue lwq=new LasalVariableWatchValue(project, varno, check_dependency);
            if (lwq != null)
            {
                mem_watchvalue.Add(lwq);
            }
        }

        /// <summary>
        /// Without a delegate the entries are not polled at all, so their stored values do not
        /// advance. The callback is invoked once per Run and only when at least one entry reported
        /// a change.
        /// </summary>
        public void Run()
        {
            if (pmeth != null)
            {
                if (mem_watchvalue!=null)
                {
                    if(mem_watchvalue.Count>0)
                    {
                        // check variables
                        ArrayList arl = null;
                        foreach (LasalVariableWatchValue lv in mem_watchvalue)
                        {
                            if (lv != null)
                            {
                                LasalVariableWatchChange lwc = lv.Run();
                                if (lwc != null)
                                {
                                    if (arl == null)
                                    {
                                        arl = new ArrayList();
                                    }
                                    arl.Add(lwc);
                                }
                            }
                        }

                        // do callback
                        if (arl != null)
                        {
                            pmeth.Invoke(arl);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
