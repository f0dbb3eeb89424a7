/*
 * Represents one condition line of a scheme: an operand variable, a comparison operator and the
 * result that applies when the comparison holds. The Read methods load the operand, one operator
 * byte and then the result from an LSE file in that order, differing only in how the result is
 * read. Call compares a given value with the operand's current value from the project's variable
 * list and hands back this line's result on a match. Overload passes a loader on to operand and
 * result, and XChange takes over another line's result when operator and operand agree.
 */
using System;

using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;
using LseWin.LSE.Schemes;
using LseWin.LSE.Project;

namespace LseWin.LSE.Schemes
{
    public class LasalSchemeLine : ILasalSchemeLine
    {
        private MathOperator mathoperator;
        private IVarLabel operand;
        private IAnyThing result;

        public IAnyThing Result
        {
            get { return this.result; }
        }

        public LasalSchemeLine()
        {
            mathoperator = MathOperator.Equ;
            operand = null;
            result = null;
        }

        public LasalSchemeLine(IVarLabel op, MathOperator math, IAnyThing res)
        {
            mathoperator = math;
            operand = op;
            result = res;
        }

        protected LasalSchemeLine(LasalSchemeLine src)
            : this()
        {
            mathoperator = src.mathoperator;
            if (src.operand != null)
            {
                operand = src.operand.DeepCopy();
            }
            if (src.result != null)
            {
                result = src.result.DeepCopy();
            }
        }

        public ILasalSchemeLine DeepCopy()
        {
            return new LasalSchemeLine(this);
        }

        private MathOperator ReadMathOperator(ref LseFile file)
        {
            byte x_asci;
            file.Read08(out x_asci);
            // The byte is cast directly; a value with no matching case in Call makes the line
            // never match.
            return (MathOperator)x_asci;
        }

        public bool Read16(LseFile file, AnyThingIma ima)
        {
            bool ret = false;
            this.operand = VarLabel.Create(file);
            // If the operand cannot be read, false is returned with operator and result left as
            // they were, though operand has already been replaced.
            if (file.GetState())
            {
                mathoperator = MathOperator.L;
                mathoperator = ReadMathOperator(ref file);
                ushort value;
                ret = file.Read16(out value);
                // The 16-bit value is wrapped with the caller's ima, so one reader serves several
                // result kinds; Read32 does the same with a 32-bit value.
                result = new AnyThing(ima, value);
            }
            return ret;
        }

        public bool Read32(LseFile file, AnyThingIma ima)
        {
            bool ret = false;
            this.operand = VarLabel.Create(file);
            if (file.GetState())
            {
                mathoperator = ReadMathOperator(ref file);
                uint value;
                ret = file.Read32(out value);
                result = new AnyThing(ima, value);
            }
            return ret;
        }

        public bool ReadTextSchemeLine(LseFile file)
        {
            this.operand = VarLabel.Create(file);
            if (file.GetState())
            {
                mathoperator = ReadMathOperator(ref file);
                // Here the result is whatever AnyPara.Create reads, not a plain number.
                result = AnyPara.Create(file);
                return file.GetState();
            }
            return false;
        }

        public bool Call(out IAnyThing result, double actval, ILasalProject main)
        {
            double opval;
            // If the operand's value cannot be read, the line does not match and result comes back
            // null.
            if (main.VariableList.GetValue(out opval, this.operand, true, false))
            {
                // actval sits on the left of each comparison; for example with L, actval 3 and
                // operand value 5 match because 3 < 5. Equ and NEqu compare doubles exactly.
                switch (mathoperator)
                {
                    case MathOperator.L:
                        if (actval < opval)
                        {
                            result = this.result;
                            return true;
                        }
                        break;
                    case MathOperator.Le:
                        if (actval <= opval)
                        {
                            result = this.result;
                            return true;
                        }
                        break;
                    case MathOperator.Equ:
                        if (actval == opval)
                        {
                            result = this.result;
                            return true;
                        }
                        break;
                    case MathOperator.Ge:
                        if (actval >= opval)
                        {
                            result = this.result;
                            return true;
                        }
                        break;
                    case MathOperator.Gr:
                        if (actval > opval)
                        {
                            result = this.result;
                            return true;
                        }
                        break;
                    case MathOperator.NEqu:
                        if (actval != opval)
                        {
                            result = this.result;
                            return true;
                        }
                        break;
                }
            }
            result = null;
            return false;
        }

        public bool Overload(uint loader, ILasalProject main)
        {
            bool ret = false;
            // Both parts are overloaded in turn, with no short-circuit between them; the result is
            // true if either reported true.
            if ((operand != null) && operand.Overload(loader, main)) { ret = true; }
            if ((result != null) && (result.Overload(loader, main))) { ret = true; }
            return ret;
        }

        public bool XChange(ILasalSchemeLine line)
        {
            LasalSchemeLine src = line as LasalSchemeLine;
            // src.operand must not be null here. On a match the result reference is shared with
            // src, not copied, so later changes to that object show in both lines.
            if ((src != null) && (src.mathoperator == this.mathoperator) && (src.operand.Equals(this.operand)))
            {
                this.result = src.result;
                return true;
            }
            return false;
        }

        public bool OnlyConstant()
        {
            if (operand != null)
            {
                // Only a LocalFuVar or GlobalFuVar operand makes the line depend on a variable;
                // any other kind, or no operand, counts as constant.
                if ((operand.Ima == VarLabelIma.LocalFuVar) || (operand.Ima == VarLabelIma.GlobalFuVar))
                {
                    return false;
                }
            }
            return true;
        }

        public bool IsIncremental(uint val)
        {
            // True only for an Equ line whose operand is a Constant with Value equal to val.
            if ((mathoperator == MathOperator.Equ) && (operand != null) && (operand.Ima == VarLabelIma.Constant) && (operand.Value == val))
            {
                return true;
            }
            return false;
        }
    } //class LasalSchemeLine
}
