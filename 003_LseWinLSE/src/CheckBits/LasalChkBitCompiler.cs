/*
 * Evaluates compiled check-bit byte sequences. Call points the shared cursor (data, offset, state)
 * at a sequence, and DoPart reads it one lexem at a time through GetLexem. GetLexem turns variable
 * references, bit numbers and nested check bits into constants through GetValue, GetBit and
 * GetChkBit. DoPart applies operators strictly left to right with no precedence, recurses for
 * brackets and hands an assignment to Save, which writes the result into the variable named at the
 * start of the sequence. Any malformed byte clears state, which stops evaluation and makes Call
 * return false; Overload separately rewrites constant-variable numbers inside a sequence in place.
 */
using LseWin.LSE.Properties;
using LseWin.LSE.Project;

namespace LseWin.LSE.CheckBits
{
    // class:   LasalChkBitCompiler
    // purpose: calc sequence k1 = $1a79; k1 !I2 & i10
    // use:     ILasalChkBitList
    internal class LasalChkBitCompiler : ILasalChkBitCompiler	
    {
        /// <summary>
        /// When true, GetValue passes true as the third argument of VariableList.GetValue for
        /// constant lookups; the constructor starts it as true.
        /// </summary>
        public bool AddToReflist { get; set; }

        #region construct
        public LasalChkBitCompiler(ILasalProject main)
        {
            project = main;
            AddToReflist = true;
        }
        #endregion

        #region privat helpers

        /// <summary>
        /// One decoded token: id holds an ID_ value, op an IOP_ value when id is ID_OPERATOR, and
        /// value the number once GetLexem has resolved an operand, after which id reads
        /// ID_CONSTANT.
        /// </summary>
        private class CLexem
        {
            public byte id;
            public byte op;
            public double value;

            public CLexem()
            {
                id = 0;
                op = 0;
                value = 0;
            }
        }

        /// <summary>
        /// Operator codes that follow an ID_OPERATOR byte; GetOperator rejects any code above
        /// IOP_END (22).
        /// </summary>
        const byte IOP_NOP = 0;
        const byte IOP_BRACKET_OPEN = 1;
        const byte IOP_BRACKET_CLOSE = 2;
        const byte IOP_A_PLUS = 3;
        const byte IOP_A_MINUS = 4;
        const byte IOP_A_MULTI = 5;
        const byte IOP_A_DIV = 6;
        const byte IOP_A_MOD = 7;
        const byte IOP_A_OR = 8;
        const byte IOP_A_AND = 9;
        const byte IOP_A_XOR = 10;
        const byte IOP_A_NOT = 11;
        const byte IOP_A_EQUAL = 12;
        const byte IOP_OR = 13;
        const byte IOP_AND = 14;
        const byte IOP_SMALLER = 15;
        const byte IOP_SMALLEREQUAL = 16;
        const byte IOP_EQUAL = 17;
        const byte IOP_BIGGER = 18;
        const byte IOP_BIGGEREQUAL = 19;
        const byte IOP_NOTEQUAL = 20;
        const byte IOP_NOT = 21;
        const byte IOP_END = 22;

        /// <summary>
        /// Token ids, the first byte of each lexem. ID_CONSTANT is only produced by GetLexem after
        /// it resolves an operand; a raw ID_CONSTANT byte in the stream falls to the default case
        /// there and fails.
        /// </summary>
        const byte ID_OPERATOR = 0;
        const byte ID_VARLABEL = 1;
        const byte ID_BITNO = 2;
        const byte ID_CHKBIT = 3;
        const byte ID_CONSTANT = 4;
        const byte ID_NONE = 5;

        /// <summary>
        /// Read position in data; every reader advances it past the bytes it consumed.
        /// </summary>
        private uint offset;
        /// <summary>
        /// Evaluation status. Once any reader sets it false, GetLexem stops reading and DoPart
        /// unwinds, and Call returns it as its result.
        /// </summary>
        private bool state;
        /// <summary>
        /// The sequence being evaluated; Call installs it and restores the previous one afterwards.
        /// </summary>
        private byte[] data;
        private ILasalProject project;

        /// <summary>
        /// Checks that count more bytes remain from offset. The sum is done in long so a large
        /// count cannot wrap the uint addition; e.g. offset 10, count 6 and a 16-byte array passes.
        /// </summary>
        private bool Available(uint count)
        {
            return (long)offset + count <= data.Length;
        }

        /// <summary>
        /// Reads the assignment target: a byte that must equal ID_VARLABEL, then a 2-byte group
        /// number and a 4-byte number read through pointers in the machine's byte order. On any
        /// mismatch it clears state and returns false with vl null.
        /// </summary>
        private bool GetVarLabel(out IVarLabel vl)
        {
            vl = null;
            // This byte comes after the id byte, in the position Overload treats as an entry
            // count, so only a count of 1 (ID_VARLABEL) is accepted.
            if (data[offset++] == ID_VARLABEL && Available(6))
            {
                unsafe
                {
                    fixed (byte* p = &data[offset])
                    {
                        ushort gno = *(ushort*)p;
                        offset += 2;
                        fixed (byte* p2 = &data[offset])
                        {
                            int no = *(int*)p2;
                            offset += 4;

                            vl = new VarLabel(gno, no);
                            return true;
                        }
                    }
                }
            }
            this.state = false;
            return false;
        }

        /// <summary>
        /// Resolves a variable reference to a number. Group VBGPLC_D yields the stored number
        /// itself, so that entry carries a literal. Group VBGKON with a non-negative number yields
        /// that variable's current value from the project's variable list. Any other group, a
        /// negative VBGKON number, a count byte other than 1 or too few bytes clears state and
        /// returns 0.
        /// </summary>
        private double GetValue()
        {
            if (data[offset++] == ID_VARLABEL && Available(6))
            {
                unsafe
                {
                    fixed (byte* p = &data[offset])
                    {
                        ushort gno = *(ushort*)p;
                        offset += 2;
                        fixed (byte* p2 = &data[offset])
                        {
                            int no = *(int*)p2;
                            offset += 4;

                            if (gno == ((uint)LasalBuildInGroup.VBGPLC_D))
                            {
                                return no;
                            }
                            else if (gno == ((uint)LasalBuildInGroup.VBGKON) && no >= 0)
                            {
                                double retval;
                                if (project.VariableList.GetValue(out retval, (uint)no, AddToReflist, false) == false)
                                {
                                    // A failed lookup is not an error here: state stays true and
                                    // the operand counts as 0.
                                    retval = 0;
                                }
                                return retval;
                            }
                        }
                    }
                }
            }
            this.state = false;
            return 0;
        }

        /// <summary>
        /// A nested check bit is a 2-byte reference; the value is the bit its Call returns, 1 or 0.
        /// The ref argument only reports a change and is not used.
        /// </summary>
        private int GetChkBit()
        {
            // The 2-byte check-bit number must follow the id; short input fails the whole
            // evaluation.
            if (Available(2) == false)
            {
                state = false;
                return 0;
            }

            unsafe
            {
                fixed (byte* p = &data[offset])
                {
                    ushort ref_no = *(ushort*)p;
                    offset += 2;

                    // Evaluates the referenced check bit against the project; unlike GetValue, a
                    // false result only yields 0 and leaves state untouched.
                    ChkBitLinkM mychkbit = new ChkBitLinkM(ref_no, false);

                    bool value = false;
                    if (mychkbit.Call(ref value, project) == false)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
        }

        /// <summary>
        /// An ID_BITNO is followed by one more complete lexem, which is resolved recursively and
        /// reduced to 1 if nonzero, else 0; e.g. a following literal 5 gives 1. An operator there
        /// gives 0 because its value field stays 0, and a failing inner lexem gives 0 with state
        /// already cleared.
        /// </summary>
        private int GetBit()
        {
            CLexem lex = new CLexem();

            if(GetLexem(lex))
            {
                if (lex.value == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// An out-of-range code is still returned but clears state, so DoPart stops at its next
        /// check.
        /// </summary>
        private byte GetOperator()
        {
            byte op = data[offset++];
            if (op > IOP_END)
            {
                state = false;
            }
            return op;
        }

        /// <summary>
        /// Reads one lexem at offset and resolves operands to constants in place. Once state is
        /// false it reads nothing more and only returns the current state.
        /// </summary>
        private bool GetLexem(CLexem lex)
        {
            if (state == true)
            {
                lex.id = data[offset++];

                switch (lex.id)
                {
                    case ID_OPERATOR:
                        {
                            lex.op = GetOperator();
                            break;
                        }
                    case ID_VARLABEL:
                        {
                            lex.id = ID_CONSTANT;
                            lex.value = GetValue();
                            break;
                        }
                    case ID_BITNO:
                        {
                            lex.id = ID_CONSTANT;
                            lex.value = GetBit();
                            break;
                        }
                    case ID_CHKBIT:
                        {
                            lex.id = ID_CONSTANT;
                            lex.value = GetChkBit();
                            break;
                        }
                    default:
                        {
                            state = false;
                            break;
                        }
                }
            }

            return state;
        }

        /// <summary>
        /// Handles an assignment. DoPart first evaluates everything after the '=' up to its
        /// terminator. The cursor then moves to offset 0 to read the target, and is restored
        /// afterwards so the caller continues where the right-hand side ended. Returns 1 when the
        /// value was written, else 0 with state cleared.
        /// </summary>
        private int Save()
        {
            int retval = 0;
            uint ref_offset;
            double dval = DoPart();
            ref_offset = offset;
            offset = 0;

            IVarLabel vl;
            // The sequence must begin with ID_VARLABEL, and GetVarLabel then checks the count byte
            // after it, so the target sits at offset 0.
            if (data[offset++] == ID_VARLABEL)
            {
                if (GetVarLabel(out vl))
                {
                    project.VariableList.SetValue(vl, dval);
                    retval = 1;
                }
                else
                {
                    state = false;
                }
            }
            else
            {
                state = false;
            }

            offset = ref_offset;
            return retval;
        }

        /// <summary>
        /// Evaluates from offset until IOP_END, IOP_BRACKET_CLOSE, an assignment or an error, and
        /// returns the accumulator fnot. Operators apply strictly left to right: 2 + 3 * 4 gives 5
        /// then 20, not 14, unless brackets are used. inland and inot hold a pending logical or
        /// bitwise negation for the next constant, tmpop the pending binary operator, and have
        /// whether a first operand was seen.
        /// </summary>
        private double DoPart()
        {
            CLexem lex = new CLexem();
            // Loop flag; cleared by any terminator, an assignment or an error.
            bool flagSAVE = true;

            uint inland = 0;
            uint inot = 0;
            // Starts at 1, so an expression with no operand, such as an immediate IOP_END,
            // evaluates to 1.
            double fnot = 1;
            uint tmpop = 0;
            uint have = 0;

            do
            {
                GetLexem(lex);

                // A second pass runs only when a bracket has been replaced by its value, so that
                // value then goes through the constant branch.
                bool again = true;
                while (again)
                {
                    again = false;

                    if (state == false)
                    {
                        flagSAVE = false;
                        break;
                    }

                    switch (lex.id)
                    {
                        case ID_OPERATOR:
                            {
                                switch (lex.op)
                                {
                                    case IOP_NOP:
                                        {
                                            break;
                                        }
                                    // The bracket's content is evaluated by a recursive DoPart up
                                    // to its IOP_BRACKET_CLOSE, then fed back as a constant.
                                    case IOP_BRACKET_OPEN:
                                        {
                                            lex.id = ID_CONSTANT;
                                            lex.value = DoPart();
                                            again = true;
                                            break;
                                        }
                                    // Both negations toggle, so two in a row cancel: ! ! x leaves
                                    // x unchanged.
                                    case IOP_NOT:
                                        {
                                            inland ^= 1;
                                            break;
                                        }
                                    case IOP_A_NOT:
                                        {
                                            inot ^= 1;
                                            break;
                                        }
                                    // An assignment ends this level, and the result becomes Save's
                                    // 1 or 0, not the assigned value.
                                    case IOP_A_EQUAL:
                                        {
                                            fnot = Save();
                                            flagSAVE = false;
                                            break;
                                        }
                                    // Both terminators end only the current level; a closing
                                    // bracket returns to the DoPart that opened it.
                                    case IOP_END:
                                    case IOP_BRACKET_CLOSE:
                                        {
                                            flagSAVE = false;
                                            break;
                                        }
                                    // Any other code becomes the pending binary operator for the
                                    // next constant; it is not cleared after use.
                                    default:
                                        {
                                            tmpop = lex.op;
                                            break;
                                        }
                                };
                                break;
                            }
                        case ID_CONSTANT:
                            {
                                // Logical not maps a positive value to 0 and zero or a negative
                                // value to 1, e.g. !5 gives 0, !0 gives 1, !-2 gives 1.
                                if (inland != 0) // ! \ not
                                {
                                    lex.value = (lex.value > 0  ? (float)0  : (float)1);
                                    inland = 0;
                                }

                                // Bitwise not works on the value truncated to 32 bits, e.g. ~0
                                // gives 4294967295.
                                if (inot != 0) // ~ n.o.
                                {
                                    lex.value = (double)~((uint)lex.value);
                                    inot = 0;
                                }

                                // The first constant only seeds the accumulator; each later
                                // constant is combined with it by tmpop.
                                if (have == 0)
                                {
                                    fnot = lex.value;
                                    have = 1;
                                    break;
                                }

                                switch (tmpop)
                                {
                                    case IOP_A_PLUS:
                                        {
                                            fnot += lex.value;
                                            break;
                                        }
                                    case IOP_A_MINUS:
                                        {
                                            fnot -= lex.value;
                                            break;
                                        }
                                    case IOP_A_MULTI:
                                        {
                                            fnot *= lex.value;
                                            break;
                                        }
                                    // Floating division: dividing by 0 gives infinity or NaN
                                    // rather than an exception.
                                    case IOP_A_DIV:
                                        {
                                            fnot /= lex.value;
                                            break;
                                        }
                                    // Both sides are truncated to int, so 7.9 % 2.5 becomes 7 % 2
                                    // = 1. A right side between -1 and 1 truncates to 0, and the
                                    // integer remainder then throws DivideByZeroException.
                                    case IOP_A_MOD:
                                        {
                                            fnot = (int)fnot % (int)lex.value;
                                            break;
                                        }
                                    // Bitwise operators work on the values converted to uint, so
                                    // fractions are dropped: 6.7 | 1 gives 7.
                                    case IOP_A_OR:
                                        {
                                            fnot = (uint)fnot | (uint)lex.value;
                                            break;
                                        }
                                    case IOP_A_AND:
                                        {
                                            fnot = (uint)fnot & (uint)lex.value;
                                            break;
                                        }
                                    case IOP_A_XOR:
                                        {
                                            fnot = (uint)fnot ^ (uint)lex.value;
                                            break;
                                        }
                                    // Logical and comparison operators yield 1 or 0, e.g. 3 AND 0
                                    // gives 0 and 2 < 5 gives 1.
                                    case IOP_OR:
                                        {
                                            if (fnot != 0 || lex.value != 0)
                                            {
                                                fnot = 1;
                                            }
                                            else
                                            {
                                                fnot = 0;
                                            }
                                            break;
                                        }
                                    case IOP_AND:
                                        {
                                            if (fnot != 0 && lex.value != 0)
                                            {
                                                fnot = 1;
                                            }
                                            else
                                            {
                                                fnot = 0;
                                            }
                                            break;
                                        }
                                    case IOP_SMALLER:
                                        {
                                            fnot = (fnot < lex.value ? 1 : 0);
                                            break;
                                        }
                                    case IOP_SMALLEREQUAL:
                                        {
                                            fnot = (fnot <= lex.value ? 1 : 0);
                                            break;
                                        }
                                    case IOP_EQUAL:
                                        {
                                            fnot = (fnot == lex.value ? 1 : 0);
                                            break;
                                        }
                                    case IOP_BIGGER:
                                        {
                                            fnot = (fnot > lex.value ? 1 : 0);
                                            break;
                                        }
                                    case IOP_BIGGEREQUAL:
                                        {
                                            fnot = (fnot >= lex.value ? 1 : 0);
                                            break;
                                        }
                                    case IOP_NOTEQUAL:
                                        {
                                            fnot = (fnot != lex.value ? 1 : 0);
                                            break;
                                        }
                                    // A second constant with no binary operator pending (tmpop
                                    // still 0) ends evaluation as an error.
                                    default:
                                        {
                                            state = false;
                                            flagSAVE = false;

                                            break;
                                        }
                                };

                                break;
                            }
                        default:
                            {
                                state = false;
                                break;
                            }
                    }
                }
            }
            while (flagSAVE);
            return fnot;
        }

        #endregion

        #region ILasalChkBit Member

        /// <summary>
        /// Evaluates src and returns true when it was well formed, with the result in value. A null
        /// sequence counts as success with value 1.
        /// </summary>
        public bool Call(out double value, byte[] src)
        {
            value = 1;
            
            if (src==null)
            {
                return true;
            }

            // push
            uint rec_offset = offset;
            // The cursor fields are saved here and restored after the evaluation. A Call made
            // while another evaluation on this instance is in progress therefore leaves the outer
            // cursor intact.
            bool rec_state = state;
            byte[] rec_data = data;

            // init
            offset = 0;
            state = true;
            data = src;

            // calc
            value = DoPart();

            // result
            bool retval = state;

            // pop
            offset = rec_offset;
            state = rec_state;
            data = rec_data;

            return retval;
        }

        /// <summary>
        /// Walks a sequence token by token. For each VBGKON entry it asks the variable list to map
        /// the 4-byte number for the given loader and writes the new number back into the array in
        /// place. Returns true if at least one number changed. Operators skip 1 byte and check bits
        /// 2; variable references have a count byte and then 6 bytes per entry; other ids advance
        /// by their id byte only.
        /// </summary>
        public static unsafe bool Overload(byte[] sequence, uint loader, ILasalProject main)
        {
            bool retval = false;
            uint i = 0;

            while(i<sequence.Length)
            {
                switch(sequence[i++])
                {
                    case ID_OPERATOR:
                        {
                            i++;
                            break;
                        }
                    case ID_CHKBIT:
                        {
                            i += 2;
                            break;
                        }
                    case ID_VARLABEL:
                        {
                            for (byte ch = sequence[i++]; ch > 0; ch--)
                            {
                                // Only the first byte of the 2-byte group field is read and
                                // compared with VBGKON.
                                short gno = sequence[i];
                                i += 2;
                                
                                if(gno==((short)LasalBuildInGroup.VBGKON) && (long)i + 4 <= sequence.Length)
                                {
                                    unsafe
                                    {
                                        fixed (byte* p = &sequence[i])
                                        {
                                            uint current = *(uint*)p;
                                            uint target = current;
                                            // The entry is rewritten only when the call succeeds
                                            // and yields a number different from the current one.
                                            if (main.VariableList.Overload(ref target, loader)) // returns diff from current loader
                                            {
                                                if (target != current)
                                                {
                                                    retval = true;
                                                    fixed (byte* p1 = &sequence[i])
                                                    {
                                                        *((uint*)p1) = target;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                i += 4;
                            }
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            return retval;
        }
        #endregion
    }
}
