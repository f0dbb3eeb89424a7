/*
 * Holds a variable's last number or string, with a counter that marks whether it was set and how
 * often.
 */
using System;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Variables {
    public class LasalVariableResult : ILasalVariableResult {

        private string text;
        private double value;
        /// <summary>
        /// Counts set calls and skips 0 on wraparound, so 0 means invalid and a nonzero value means
        /// something was stored.
        /// </summary>
        uint xcount;

        public uint Xcount{
            get { return xcount; }
        }

        public LasalVariableResult() {
            xcount = 0;
            text = null;
            value = 0;

        }

        public void SetValue(double val) {
            value = val;
            xcount ++;
            if (xcount == 0){
                xcount = 1;
            }
        }
        public double GetValue() {
            return value;
        }
        public void SetString(string str) {
            if (str == null) {
                text = null;
            } else {
                text = (String)str.Clone();
            }
            xcount ++;
            if (xcount == 0){
                xcount = 1;
            }
            // After a string is stored, the numeric value becomes the counter, for example 3 after
            // the third set.
            value = xcount;
        }
        public string GetString() {
            return text;
        }

        /// <summary>
        /// Nonzero after any set since creation or since the last SetInvalid.
        /// </summary>
        public uint IsValid() {
            return xcount;
        }

        public void SetInvalid() {
            xcount = 0;
        }
    }
}
