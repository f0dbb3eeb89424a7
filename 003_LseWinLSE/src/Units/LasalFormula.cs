/*
 * Keeps a table of 500 conversion delegates indexed by formula number, with numbers 3 to 14 filled
 * by fixed conversions. Each conversion changes the value in place. Direction true applies the
 * division noted beside its entry, false applies the inverse, and every built-in conversion
 * returns true. GetFormulaDelegate returns the stored slot, which is null for unset numbers, and
 * returns FormulaDefault only for numbers outside the table. SetFormulaDelegate replaces or adds
 * an entry within that range.
 */
namespace LseWin.LSE.Units
{
    public class LasalFormula : ILasalFormula
    {

        /// <summary>
        /// Raw counts per display unit, used as divisors when direction is true.
        /// </summary>
        private const double UNIT_mm	    = 10000;
        private const double UNIT_N	    = 1;
        private const double UNIT_kN     = 1000;
        private const double UNIT_bar	= 1000;
        private const double UNIT_sec	= 1000;




        private FormulaDelegate[] mem_formula;
        private Project.ILasalProject project;

        public LasalFormula(Project.ILasalProject main)
        {
            this.project = main;

            // A new array already holds null, so the explicit nulls for 0 to 2 change nothing, and
            // slots 15 to 499 stay null.
            this.mem_formula                = new FormulaDelegate[500];
            this.mem_formula[0] = null;                                          // format c        --> c
            this.mem_formula[1] = null;                                          // just xlat only  --> c
            this.mem_formula[2] = null;                                          // just xlat only  --> c
            this.SetFormulaDelegate(3,  new FormulaDelegate(this.FormulaStroke2mm));        // format c/10000  --> mm
            this.SetFormulaDelegate(4,  new FormulaDelegate(this.FormulaStroke2inch));      // format c/254000 --> inch
            this.SetFormulaDelegate(5,  new FormulaDelegate(this.FormulaTemp2Celsius));     // format c/10     --> degree Celsius
            this.SetFormulaDelegate(6,  new FormulaDelegate(this.FormulaTemp2Fahrenheit));  // format c/10     --> degree Fahrenheit
            this.SetFormulaDelegate(7,  new FormulaDelegate(this.FormulaWeight2Kilogram));  // format c/10000  --> kg
            this.SetFormulaDelegate(8,  new FormulaDelegate(this.FormulaWeight2Pound));     // format c/10000  --> Pound
            this.SetFormulaDelegate(9,  new FormulaDelegate(this.FormulaPressure2Bar));     // format c/1000   --> bar
            this.SetFormulaDelegate(10, new FormulaDelegate(this.FormulaPressure2Psi));     // format 14.50376808c/1000 --> Psi
            this.SetFormulaDelegate(11, new FormulaDelegate(this.FormulaTime2Second));      // format c/1000   --> seconds
            this.SetFormulaDelegate(12, new FormulaDelegate(this.FormulaTime2Minute));      // format c/60000  --> minutes
            this.SetFormulaDelegate(13, new FormulaDelegate(this.FormulaTime2Hour));        // format c/3600000 --> hour
            this.SetFormulaDelegate(14, new FormulaDelegate(this.FormulaForce2KN));         // format c/1000   --> kN
        }

        // Formula   //////////////////////////////////////////////////////////

        private bool FormulaDefault(ref double value, bool direction, ILasalUnit unit)
        {
            // no calculation, convert only
            return true;
        }


        private bool FormulaStroke2mm(ref double value, bool direction, ILasalUnit unit)
        {
            if (direction)
            {
                // For example, raw 125000 becomes 12.5, and 12.5 converts back to 125000.
                value = value / UNIT_mm;
            } else
            {
                value = value * UNIT_mm;
            }
            return true;
        } //FormulaStroke2mm()



        private bool FormulaStroke2inch(ref double value, bool direction, ILasalUnit unit)
        {
            // 25.4 × 10000 = 254000 raw per inch, so 508000 becomes 2.
            const double INCH_FACTOR = 25.4 * UNIT_mm;

            if (direction)
            {
                value = value / INCH_FACTOR;
            } else
            {
                value = value * 25.4 * UNIT_mm;
            }
            return true;
        } //FormulaStroke2inch()



        private bool FormulaTemp2Celsius(ref double value, bool direction, ILasalUnit unit)
        {
            if (direction)
            {
                // Raw 235 becomes 23.5.
                value = value / 10;
            } else
            {
                value = value * 10;
            }
            return true;
        } //FormulaTemp2Celsius()


        private bool FormulaTemp2Fahrenheit(ref double value, bool direction, ILasalUnit unit)
        {
            if (direction)
            {
                // Raw/10 in Celsius times 9/5 plus 32 reduces to raw × 9/50 + 32. For example,
                // 1000 gives 32 + 180 = 212, and (212 - 32) × 50/9 gives back 1000.
                value = 32 + value * 9 / 50;
            } else
            {
                value = (value - 32.0) * 50 / 9;
            }
            return true;
        } //FormulaTemp2Fahrenheit


        private bool FormulaWeight2Kilogram(ref double value, bool direction, ILasalUnit unit)
        {
            if (direction)
            {
                // Uses the same factor 10000 as stroke, so raw 25000 becomes 2.5.
                value = value / UNIT_mm;
            } else
            {
                value = value * UNIT_mm;
            }
            return true;
        } //FormulaWeight2Kilogram()


        private bool FormulaWeight2Pound(ref double value, bool direction, ILasalUnit unit)
        {
            const double fact_pf_kg = 2.205;

            if (direction)
            {
                // Raw 10000 becomes 1 × 2.205 = 2.205, and the inverse divides by the same factor.
                value = value * fact_pf_kg / UNIT_mm;
            } else
            {
                value = value * UNIT_mm / fact_pf_kg;
            }
            return true;
        } //FormulaWeight2Pound()


        private bool FormulaPressure2Bar(ref double value, bool direction, ILasalUnit unit)
        {
            if (direction)
            {
                value = value / UNIT_bar;
            } else
            {
                value = value * UNIT_bar;
            }
            return true;
        } //FormulaPressure2Bar()


        private bool FormulaPressure2Psi(ref double value, bool direction, ILasalUnit unit)
        {
            const double fact_psi_bar = 14.50376808;

            if (direction)
            {
                // Raw 1000 becomes 14.50376808.
                value = value * fact_psi_bar / UNIT_bar;
            } else
            {
                value = value * UNIT_bar / fact_psi_bar;
            }
            return true;
        } //FormulaPressure2Psi()


        private bool FormulaTime2Second(ref double value, bool direction, ILasalUnit unit)
        {
            if (direction)
            {
                value = value / UNIT_sec;
            }
            else
            {
                value = value * UNIT_sec;
            }
            return true;
        } //FormulaTime2Second()



        private bool FormulaTime2Minute(ref double value, bool direction, ILasalUnit unit)
        {
            if (direction)
            {
                // Raw 60000 becomes 1.
                value = value / (60 * UNIT_sec);
            }
            else
            {
                value = value * 60 * UNIT_sec;
            }
            return true;
        } //FormulaTime2Minute()




        private bool FormulaTime2Hour(ref double value, bool direction, ILasalUnit unit)
        {
            if (direction)
            {
                // Raw 3600000 becomes 1; the inverse multiplies by the same 3600 × 1000.
                value = value / (60 * 60 * UNIT_sec);
            }
            else
            {
                value = value * 3600 * UNIT_sec;
            }
            return true;
        } //FormulaTime2Hour()


        private bool FormulaForce2KN(ref double value, bool direction, ILasalUnit unit)
        {
            
            if (direction)
            {
                // Raw 2500 becomes 2.5.
                value = value / UNIT_kN;
            }
            else
            {
                value = value * UNIT_kN;
            }
            return true;
        } //FormulaForce2KN()

        // Interface //////////////////////////////////////////////////////////

        public FormulaDelegate GetFormulaDelegate(uint formula)
        {
            if ((this.mem_formula != null) && (formula < this.mem_formula.Length))
            {
                return this.mem_formula[formula];
            }
            else
            {
                // Only numbers outside the table get the pass-through FormulaDefault. An unset
                // slot inside the table returns null, so callers must handle a null delegate.
                return this.FormulaDefault;
            }
        }


        public bool SetFormulaDelegate(uint formula, FormulaDelegate pfkt)
        {
            // An out-of-range number returns false and leaves the table unchanged.
            if ((this.mem_formula != null) && (formula < this.mem_formula.Length))
            {
                this.mem_formula[formula] = pfkt;
                return true;
            }
            else
            {
                return false;
            }
        }

    } //class LasalFormula
} //namespace
