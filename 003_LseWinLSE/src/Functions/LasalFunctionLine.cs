/*
 * Holds one command of a Lasal function together with its operand labels and executes it against a
 * project and a picture. Call first checks through CheckLine that the command has enough operands.
 * It then dispatches to small helpers that read and write variables through the project's variable
 * list, synthesize keystrokes, open pictures or windows, or call other functions and user
 * callbacks. If, IfGreater and IfLess return a FunctionLineResult for branching, and IsIfCommand,
 * IsElseCommand and IsEndCommand report block boundaries. CallForPictureNo evaluates only the
 * branching, function-call and picture-opening commands to work out the picture and floor number a
 * line leads to.
 */
using System.Runtime.InteropServices;
using System.Windows.Input;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Picture;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Units;
using LseWin.LSE.Variables;

namespace LseWin.LSE.Functions
{
    public class LasalFunctionLine : ILasalFunctionLine
    {
        /// <summary>
        /// Virtual-key codes for Shift, Ctrl and Alt, which FunctionKey presses around the main key
        /// when its modifier bits ask for them.
        /// </summary>
        const byte VK_SHIFT = 0x10;
        const byte VK_CONTROL = 0x11;
        const byte VK_MENU = 0x12;
        /// <summary>
        /// Passed as the hardware scan code on every keybd_event call in FunctionKey.
        /// </summary>
        const byte HW_SCANCODE = 0x45;
        /// <summary>
        /// Mapping type for MapVirtualKey that converts a scan code into a virtual-key code.
        /// </summary>
        const uint MAPVK_VSC_TO_VK = 0x01;

        /// <summary>
        /// Win32 imports used only by FunctionKey to synthesize key presses.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);
        [DllImport("user32.dll", EntryPoint = "VkKeyScan")]
        static extern short VkKeyScan(char ch);
        [DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
        static extern uint MapVirtualKey(uint uCode, uint uMapType);

        /// <summary>
        /// Operands of the command. CheckLine requires one or two entries depending on Cmd, and
        /// individual entries may be null.
        /// </summary>
        IVarLabel[] MemOp;
        /// <summary>
        /// The command this line executes; a default-constructed line holds CommandNop.
        /// </summary>
        Command Cmd;

        public LasalFunctionLine()
        {
            this.Cmd = Command.CommandNop;
            this.MemOp = null;
        }

        /// <summary>
        /// Keeps the caller's array reference as is, without copying it.
        /// </summary>
        public LasalFunctionLine(Command cmd, IVarLabel[] op)
        {
            this.Cmd = cmd;
            this.MemOp = op;
        }

        /// <summary>
        /// Numeric operands are wrapped as NumberValue labels, so they go through the same GetValue
        /// path as variable labels.
        /// </summary>
        public LasalFunctionLine(Command cmd, double op1)
        {
            this.Cmd = cmd;
            this.MemOp = new IVarLabel[1];
            this.MemOp[0] = new VarLabel(VarLabelIma.NumberValue, op1);
        }

        public LasalFunctionLine(Command cmd, double op1, double op2)
        {
            this.Cmd = cmd;
            this.MemOp = new IVarLabel[2];
            this.MemOp[0] = new VarLabel(VarLabelIma.NumberValue, op1);
            this.MemOp[1] = new VarLabel(VarLabelIma.NumberValue, op2);
        }

        /// <summary>
        /// Sizes the operand array by the last non-null argument. Both null gives length 0 and op1
        /// alone gives 1. A non-null op2 gives 2 even when op1 is null, leaving slot 0 null.
        /// </summary>
        public LasalFunctionLine(Command cmd, IVarLabel op1, IVarLabel op2)
        {
            this.Cmd = cmd;
            uint param = 0;

            if (op1 != null)
                param = 1;
            if (op2 != null)
                param = 2;

            this.MemOp = new IVarLabel[param];
            if (param >= 1)
                this.MemOp[0] = op1;
            if (param >= 2)
                this.MemOp[1] = op2;
        }

        /// <summary>
        /// Copy constructor behind DeepCopy. Each non-null operand is copied with its own DeepCopy,
        /// and null slots stay null.
        /// </summary>
        protected LasalFunctionLine(LasalFunctionLine src)
        {
            this.Cmd = src.Cmd;
            this.MemOp = null;
            if (src.MemOp != null)
            {
                this.MemOp = new VarLabel[src.MemOp.Length];
                for (uint i = 0; i < this.MemOp.Length; i++)
                {
                    if (src.MemOp[i] != null)
                        this.MemOp[i] = src.MemOp[i].DeepCopy();
                }
            }
        }

        public ILasalFunctionLine DeepCopy()
        {
            return new LasalFunctionLine(this);
        }


        /// <summary>
        /// Checks that MemOp holds at least as many operands as Cmd reads. Nop, KillPicture,
        /// SendEnter, Return, Else, End and ShutDown need none, the second group needs one, and the
        /// third group needs two. Unlisted commands fail, so Call does nothing for them and returns
        /// ResultNop.
        /// </summary>
        private bool CheckLine()
        {
            switch (Cmd)
            {
                case Command.CommandNop:
                case Command.CommandKillPicture:
                case Command.CommandSendEnter:
                case Command.CommandReturn:
                case Command.CommandElse:
                case Command.CommandEnd:
                case Command.CommandShutDown:
                    return true;
                
                case Command.CommandPic:
                case Command.CommandWindow:
                case Command.CommandSetSoftkeyFloor:
                case Command.CommandSetLanguage:
                case Command.CommandEditPicture:
                case Command.CommandKey:
                case Command.CommandUcf:
                case Command.CommandBeep:
                case Command.CommandAdd:
                case Command.CommandSub:
                case Command.CommandToggle:
                case Command.CommandOverload:
                case Command.CommandFuncCall:
                    if (MemOp != null && MemOp.Length >= (uint)1)
                        return true;
                    break;
                
                case Command.CommandAddTo:
                case Command.CommandSubTo:
                case Command.CommandSet:
                case Command.CommandIf:
                case Command.CommandIfGreater:
                case Command.CommandIfLess:
                case Command.CommandWin:
                case Command.CommandOverloadObj:
                case Command.CommandCopyLocalMacro:
                case Command.CommandLed:
                    if (MemOp != null && MemOp.Length >= (uint)2)
                        return true;
                    break;
                
                default:
                    break;
            }
            return false;
        }


        /// <summary>
        /// Writes through the project's variable list only when the label is not write-protected.
        /// Returns false for a null label, a protected label or a rejected write.
        /// </summary>
        private bool SetValue(IVarLabel vl, double value, ILasalProject main)
        {
            if (vl != null && vl.IsWriteprotected(main) == false)
            {
                if (main.VariableList.SetValue(vl, value))
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Reads a label only when it is visible. Otherwise value is set to 0 and the result is
        /// false, which every caller treats as a failed read.
        /// </summary>
        private bool GetValue(out double value, IVarLabel vl, ILasalProject main)
        {
            if (vl != null && vl.IsVisible(main) == true)
            {
                return main.VariableList.GetValue(out value, vl, false, false);
            }
            value = 0.0;
            return false;
        }


        /// <summary>
        /// Copies op2's value into op1 only if it lies within op1's limits. An out-of-range value
        /// leaves op1 unchanged and returns false instead of being clamped.
        /// </summary>
        private bool FunctionSet(IVarLabel op1, IVarLabel op2, ILasalProject main)
        {
            bool result = false;
            double value;
            if (op1 != null && op2 != null && GetValue(out value, op2, main))
            {
                double min, max;
                main.VariableList.GetLimit(out min, out max, op1);
                if (value >= min && value <= max)
                    result = SetValue(op1, value, main);
            }
            return result;
        }


        /// <summary>
        /// Adds op2 to op1 or subtracts it, in place. Subtraction is clamped only at the lower
        /// limit and addition only at the upper one, e.g. src 8, add 5, max 10 stores 10.
        /// </summary>
        private bool FunctionAddSub(IVarLabel op1, IVarLabel op2, char op, ILasalProject main)
        {
            double src;
            double add;
            double min, max;
            if (op1 != null && op2 != null)
            {
                if (GetValue(out src, op1, main))
                {
                    if (GetValue(out add, op2, main))
                    {
                        if (main.VariableList.GetLimit(out min, out max, op1) == true)
                        {
                            double result = src + add;
                            if (op == '-')
                            {
                                result = src - add;
                                if (result < min)
                                    result = min;
                            }
                            else
                            {
                                result = src + add;
                                if (result > max)
                                    result = max;
                            }
                            this.SetValue(op1, result, main);
                            return true;
                        }
                    }
                }
            }
            return false;
        }


        private bool FunctionIncDec(IVarLabel dst, char op, ILasalProject main)
        {
            if (dst != null)
            {
                // An IndirectNumberValue label holds a CRC. It is replaced by a VariableValue
                // label for the variable number that the CRC maps to.
                if (dst.Ima == VarLabelIma.IndirectNumberValue)
                    dst = new VarLabel(VarLabelIma.VariableValue, main.VariableList.GetVarNoByCrc((int)dst.Value));
                double value;
                if (this.GetValue(out value, dst, main))
                {
                    if (dst.Ima == VarLabelIma.VariableValue)
                    {
                        // For a variable with a unit, the step is one unit of the last decimal
                        // place, taken from the unit's PosDecpt label.
                        ILasalUnit unit = main.VariableList.GetUnit((uint)dst.Value);
                        if (unit != null)
                        {
                            double inc = 1;
                            IVarLabel pre = unit.PosDecpt;
                            double value1;
                            if (pre != null && GetValue(out value1, pre, main))
                            {
                                // Decimal places 1 to 8 shrink the step, e.g. 2 gives 0.01. Any
                                // other value, or an unreadable PosDecpt, keeps a step of 1.
                                if (value1 == 1)
                                    inc /= 10;
                                else if (value1 == 2)
                                    inc /= 100;
                                else if (value1 == 3)
                                    inc /= 1000;
                                else if (value1 == 4)
                                    inc /= 10000;
                                else if (value1 == 5)
                                    inc /= 100000;
                                else if (value1 == 6)
                                    inc /= 1000000;
                                else if (value1 == 7)
                                    inc /= 10000000;
                                else if (value1 == 8)
                                    inc /= 100000000;
                            }
                            bool isfloat = false;
                            if (main != null)
                                isfloat = main.VariableList.IsFloat(dst);
                            // The step is added between Recalculate(true) and Recalculate(false),
                            // both called with the variable's float flag. It therefore applies to
                            // the value in the form Recalculate(true) produces.
                            unit.Recalculate(ref value, true, isfloat);
                            if (op == '+')
                                value += inc;
                            else
                                value -= inc;
                            unit.Recalculate(ref value, false, isfloat);
                        }
                        else
                        {
                            if (op == '+')
                                value++;
                            else
                                value--;
                        }
                        // The result is clamped into the variable's limits before it is written.
                        // If no limits are found, nothing is written and false is returned.
                        double min, max;
                        if (main.VariableList.GetLimit(out min, out max, dst))
                        {
                            if (value < min)
                                value = min;
                            if (value > max)
                                value = max;
                            return SetValue(dst, value, main);
                        }
                    }
                    else if (dst.Ima == VarLabelIma.NumberValue)
                    {
                        if (op == '+')
                            value++;
                        else
                            value--;
                        dst = new VarLabel(VarLabelIma.NumberValue, value);
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Writes 1 when the current value is 0 and 0 for any other value, including negatives and
        /// fractions. Needs only a non-protected label and a successful read, with no visibility
        /// check.
        /// </summary>
        private bool FunctionToggle(IVarLabel vl, ILasalProject main)
        {
            double value;
            if (vl != null && vl.IsWriteprotected(main) == false && main.VariableList.GetValue(out value, vl, false, false))
            {
                main.VariableList.SetValue(vl, (value == 0 ? 1 : 0));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Lets every non-null operand rebind itself for the given loader. Returns true if at least
        /// one operand reported a change.
        /// </summary>
        public bool Overload(uint loader, ILasalProject main)
        {
            bool changed = false;
            if (MemOp != null)
            {
                for (uint i = 0; i < MemOp.Length; i++)
                {
                    if (MemOp[i] != null)
                    {
                        if (MemOp[i].Overload(loader, main) == true)
                            changed = true;
                    }
                }
            }
            return changed;
        }


        public bool IsIfCommand()
        {
            if (Cmd == Command.CommandIf ||
                Cmd == Command.CommandIfGreater ||
                Cmd == Command.CommandIfLess)
                return true;
            return false;
        }


        public bool IsElseCommand()
        {
            if (Cmd == Command.CommandElse)
                return true;
            return false;
        }


        public bool IsEndCommand()
        {
            if (Cmd == Command.CommandEnd)
                return true;
            return false;
        }


        /// <summary>
        /// Decodes a packed key code. Bits 0-7 hold a character, and bits 8-15 hold a scan code
        /// used when the character is 0. Bits 16-23 hold modifiers: 0x03 for Shift (both bits
        /// required), 0x04 for Ctrl and 0x08 for Alt. E.g. 0x040041 presses Ctrl, then the key for
        /// 'A'.
        /// </summary>
        private bool FunctionKey(ILasalProject main, uint scancode)
        {
            uint extended = (scancode & 0xFF0000) >> 16;
            uint asciikey = (scancode & 0xFF);
            uint scankey = (scancode & 0xFF00) >> 8;
            uint virtualkey;
            // VkKeyScan puts the shift state in the high byte. Only the low byte, the virtual key,
            // is sent below through the byte cast.
            if (asciikey != 0)
                virtualkey = (uint)VkKeyScan((char)asciikey);
            else
                virtualkey = MapVirtualKey(scankey, MAPVK_VSC_TO_VK);
            if (virtualkey != 0xFFFF)
            {
                // Modifiers go down before the key and come up after it, in reverse order. Flag
                // 0x1 marks an extended key, and 0x3 adds key-up to it.
                if ((extended & 0x03) == 0x03)
                    keybd_event(VK_SHIFT, HW_SCANCODE, 0x1, 0);
                if ((extended & 0x04) == 0x04)
                    keybd_event(VK_CONTROL, HW_SCANCODE, 0x1, 0);
                if ((extended & 0x08) == 0x08)
                    keybd_event(VK_MENU, HW_SCANCODE, 0x1, 0);
                keybd_event((byte)virtualkey, HW_SCANCODE, 0x1, 0);
                keybd_event((byte)virtualkey, HW_SCANCODE, 0x3, 0);
                if ((extended & 0x08) == 0x08)
                    keybd_event(VK_MENU, HW_SCANCODE, 0x3, 0);
                if ((extended & 0x04) == 0x04)
                    keybd_event(VK_CONTROL, HW_SCANCODE, 0x3, 0);
                if ((extended & 0x03) == 0x03)
                    keybd_event(VK_SHIFT, HW_SCANCODE, 0x3, 0);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Feeds a KeyDown event for the key into WPF's input pipeline at the active source. No
        /// KeyUp follows, and nothing happens when no source is active.
        /// </summary>
        private void DirectControlKey(System.Windows.Input.Key keycode)
        {
            if (System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource != null)
            {
                System.Windows.Input.KeyEventArgs e = new System.Windows.Input.KeyEventArgs(System.Windows.Input.Keyboard.PrimaryDevice, System.Windows.Input.Keyboard.PrimaryDevice.ActiveSource, 0, keycode);
                e.RoutedEvent = System.Windows.Input.Keyboard.KeyDownEvent;
                System.Windows.Input.InputManager.Current.ProcessInput(e);
            }
        }


        /// <summary>
        /// Hands focus to the project's FunctionDefaultFocus for the picture. Fails only when
        /// either argument is null.
        /// </summary>
        private bool FunctionKillEditor(ILasalProject main, ILasalPicture picwin)
        {
            if (main != null && picwin != null)
            {
                main.FunctionDefaultFocus(picwin);
                return true;
            }
            return false;
        }


        /// <summary>
        /// If tests equality and IfLess tests op1 &lt; op2. Any other command, which here can only
        /// be IfGreater, tests op1 &gt; op2.
        /// </summary>
        private bool IfCompare(double op1, double op2)
        {
            if (Cmd == Command.CommandIf)
            {
                return op1 == op2;
            }
            if (Cmd == Command.CommandIfLess)
            {
                return op1 < op2;
            }
            return op1 > op2;
        }


        /// <summary>
        /// When both values are readable, a true comparison gives ResultNop and a false one gives
        /// ResultElse. A failed read of either operand gives ResultEnd.
        /// </summary>
        private FunctionLineResult FunctionIf(IVarLabel vl1, IVarLabel vl2, ILasalProject main)
        {
            double src;
            double dst;
            if (GetValue( out src, vl1, main) &&
                GetValue( out dst, vl2, main))
            {
                if (IfCompare(src, dst) == true)
                    return FunctionLineResult.ResultNop;
            }
            else
            {
                return FunctionLineResult.ResultEnd;
            }
            return FunctionLineResult.ResultElse;
        }


        /// <summary>
        /// Packs the floor number from op1 into the high 16 bits and the picture number into the
        /// low bits, e.g. picture 5 with floor 2 gives 0x20005. A null or unreadable op1 leaves the
        /// floor at 0.
        /// </summary>
        private uint MakePicFloorNo(uint picno, IVarLabel op1, ILasalProject main)
        {
            uint extno = 0;
            double value;
            if (GetValue(out value, op1, main))
            {
                extno = (uint)value;
                extno <<= 16;
            }
            return (extno | picno);
        }


        /// <summary>
        /// Reports through picfloorno the picture and floor number a line leads to, evaluating only
        /// branching, function-call and picture-opening commands. Other commands and lines that
        /// fail CheckLine leave picfloorno unchanged and return ResultNop. End reaches the outer
        /// case but has no inner case, so it also returns ResultNop.
        /// </summary>
        public FunctionLineResult CallForPictureNo(ref uint picfloorno, ILasalProject main)
        {
            switch (Cmd)
            {
                case Command.CommandIf:
                case Command.CommandIfGreater:
                case Command.CommandIfLess:
                case Command.CommandElse:
                case Command.CommandEnd:
                case Command.CommandFuncCall:
                case Command.CommandPic:
                case Command.CommandWin:

                    if (CheckLine() == true)
                    {
                        double opvalue = 0.0;
                        switch (Cmd)
                        {
                            case Command.CommandIf:
                            case Command.CommandIfGreater:
                            case Command.CommandIfLess:
                                return FunctionIf(MemOp[0], MemOp[1], main);
                            case Command.CommandElse:
                                return FunctionLineResult.ResultEnd;
                            case Command.CommandFuncCall:
                                if (GetValue(out opvalue, MemOp[0], main))
                                {
                                    // Recurses into the called function to take its picture
                                    // number.
                                    ILasalFunction function = main.FunctionList.Get((uint)opvalue) as ILasalFunction;
                                    if (function != null)
                                    {
                                        picfloorno = function.CallForPictureNo(main);
                                    }
                                }
                                break;
                            case Command.CommandWin:
                                if (GetValue(out opvalue, MemOp[0], main) == true)
                                {
                                    IAnyThing soft;
                                    if (main.ScreenScheme.Call(out soft, (uint)opvalue) == true)
                                    {
                                        // Only screen-scheme entries of kind KeyFloor yield a
                                        // picture number; the second operand supplies the floor.
                                        if (soft.Ima == AnyThingIma.KeyFloor)
                                        {
                                            picfloorno = MakePicFloorNo(soft.Value, MemOp[1], main);
                                        }
                                    }
                                }
                                break;
                            case Command.CommandPic:
                                if (GetValue(out opvalue, MemOp[0], main) == true)
                                {
                                    // A Pic line may have a single operand, in which case the
                                    // floor stays 0.
                                    picfloorno = MakePicFloorNo((uint)opvalue, (this.MemOp.Length > 1) ? MemOp[1] : null, main);
                                }
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
            return FunctionLineResult.ResultNop;
        }


        /// <summary>
        /// Returns MemOp[1]'s value as an overload number when vl refers to a visible RefScreen
        /// variable. Otherwise it returns uint.MaxValue, which the callers treat as no overload.
        /// </summary>
        private uint GetScreenWindowOverload(IVarLabel vl, ILasalProject main)
        {
            uint overload = uint.MaxValue;
            if (vl != null && vl.IsVisible(main) == true)
            {
                ILasalVariable variable = main.VariableList.Get(vl);
                if (variable != null && variable.Vartype == VarType.RefScreen)
                {
                    overload = (uint)MemOp[1].Value;
                }
            }
            return overload;
        }



        /// <summary>
        /// Executes the line if it passes CheckLine. Most commands return ResultNop. The If
        /// variants return their branch result, Else returns ResultEnd, and a failing user callback
        /// returns ResultError.
        /// </summary>
        public LseWin.LSE.Functions.FunctionLineResult Call(LseWin.LSE.Project.ILasalProject main, LseWin.LSE.Picture.ILasalPicture picture)
        {
            if (CheckLine() == true)
            {
                double opvalue = 0.0;
                double op2value = 0.0;
                switch (Cmd)
                {
                    case Command.CommandNop:
                        break;
                    case Command.CommandSendEnter:
                        DirectControlKey(System.Windows.Input.Key.Enter);
                        break;
                    case Command.CommandKillPicture:
                        FunctionKillEditor(main, picture);
                        break;
                    case Command.CommandEditPicture:
                        // The operand's raw Value is used as the picture number, without reading
                        // it through GetValue.
                        main.FunctionEdit((uint)MemOp[0].Value, true, picture);
                        break;
                    case Command.CommandKey:
                        // Zero and negative key codes are ignored.
                        if (GetValue(out opvalue, MemOp[0], main) && opvalue > 0)
                            FunctionKey(main, (uint)opvalue);
                        break;
                    case Command.CommandSetSoftkeyFloor:
                        if (picture != null && GetValue(out opvalue, MemOp[0], main))
                        {
                            // A negative operand advances to the next softkey floor, e.g. current
                            // floor 3 becomes 4.
                            if (opvalue < 0)
                                opvalue = picture.GetSoftkeyFloor() + 1;
                            picture.SetSoftkeyFloor((uint)opvalue);
                        }
                        break;
                    case Command.CommandShutDown:
                        main.FunctionShutDown(null);
                        break;
                    case Command.CommandBeep:
                        main.FunctionBeep(MemOp[0]);
                        break;
                    case Command.CommandLed:
                        main.FunctionLed(MemOp[0], MemOp[1]);
                        break;
                    case Command.CommandOverload:
                        // Overload always uses loader 0. CopyLocalMacro instead reads its first
                        // operand as the loader number for the second.
                        main.FunctionOverload(MemOp[0], 0, picture);
                        break;
                    case Command.CommandCopyLocalMacro:
                        if (GetValue(out opvalue, MemOp[0], main))
                        {
                            main.FunctionOverload(MemOp[1], (uint)opvalue, picture);
                        }
                        break;
                    case Command.CommandOverloadObj:
                        main.FunctionOverloadObject(MemOp[0], MemOp[1], picture);
                        break;
                    case Command.CommandIf:
                    case Command.CommandIfGreater:
                    case Command.CommandIfLess:
                        return FunctionIf(MemOp[0], MemOp[1], main);
                    case Command.CommandElse:
                        return FunctionLineResult.ResultEnd;
                    case Command.CommandFuncCall:
                        if (GetValue(out opvalue, MemOp[0], main) == true)
                        {
                            ILasalFunction function = main.FunctionList.Get((uint)opvalue) as ILasalFunction;
                            if (function != null)
                            {
                                function.Call(main, picture);
                            }
                        }
                        break;
                    case Command.CommandSub:
                        FunctionIncDec(MemOp[0], '-', main);
                        break;
                    case Command.CommandAdd:
                        FunctionIncDec(MemOp[0], '+', main);
                        break;
                    case Command.CommandSubTo:
                        FunctionAddSub(MemOp[0], MemOp[1], '-', main);
                        break;
                    case Command.CommandAddTo:
                        FunctionAddSub(MemOp[0], MemOp[1], '+', main);
                        break;
                    case Command.CommandSet:
                        FunctionSet(MemOp[0], MemOp[1], main);
                        break;
                    case Command.CommandToggle:
                        FunctionToggle(MemOp[0], main);
                        break;
                    case Command.CommandWin:
                        if (GetValue(out opvalue, MemOp[0], main) == true)
                        {
                            IAnyThing soft;
                            if (main.ScreenScheme.Call(out soft, (uint)opvalue) == true)
                            {
                                if (soft.Ima == AnyThingIma.KeyFloor)
                                {
                                    // An unreadable floor operand falls back to floor 0; the
                                    // overload argument is always uint.MaxValue here.
                                    if (!GetValue(out op2value, MemOp[1], main))
                                        op2value = 0;
                                    main.StartPicture(soft.Value, (uint)op2value, uint.MaxValue);
                                }
                            }
                        }
                        break;
                    case Command.CommandPic:
                        if (GetValue(out opvalue, MemOp[0], main) == true)
                        {
                            uint overload = uint.MaxValue;
                            op2value = 0;
                            // A second operand is either a RefScreen reference, passed as the
                            // overload with floor 0, or is read as the floor number with the
                            // overload left at uint.MaxValue.
                            if (this.MemOp.Length > 1)
                            {
                                overload = GetScreenWindowOverload(MemOp[1], main);
                                if (overload == uint.MaxValue)
                                    if (!GetValue(out op2value, MemOp[1], main))
                                        op2value = 0;
                            }
                            main.StartPicture((uint)opvalue, (uint)op2value, overload);
                        }
                        break;
                    case Command.CommandWindow:
                        if (GetValue(out opvalue, MemOp[0], main) == true)
                        {
                            uint overload = uint.MaxValue;
                            op2value = 0;
                            if (this.MemOp.Length > 1)
                            {
                                overload = GetScreenWindowOverload(MemOp[1], main);
                                if (overload == uint.MaxValue)
                                    if (!GetValue(out op2value, MemOp[1], main))
                                        op2value = 0;
                            }
                            // Same operand handling as Pic; the remaining StartWindow arguments
                            // are passed as null.
                            main.StartWindow((uint)opvalue, (uint)op2value, overload, null, null, null, null);
                        }
                        break;
                    case Command.CommandReturn:
                        main.FunctionReturn(picture);
                        break;
                    case Command.CommandUcf:
                        if (GetValue(out opvalue, MemOp[0], main) == true)
                        {
                            // User callbacks are looked up by number. They receive every operand
                            // after the first, or null when the line holds only the number.
                            UserCallDelegate uc = main.FunctionList.UserCall.Get((uint)opvalue);
                            if (uc != null)
                            {
                                IVarLabel[] param_array = null;
                                if (this.MemOp.Length > 1)
                                {
                                    param_array = new VarLabel[this.MemOp.Length - 1];
                                    for (uint i = 1; i < this.MemOp.Length; i++)
                                        param_array[i - 1] = this.MemOp[i];
                                }
                                // A callback returning false ends the line with ResultError; an
                                // unknown callback number is skipped silently.
                                if (uc(param_array))
                                    break;
                                return FunctionLineResult.ResultError;
                            }
                        }
                        break;
                    case Command.CommandSetLanguage:
                        if (GetValue(out opvalue, MemOp[0], main))
                        {
                            // A negative operand cycles to the next language in the pool's list,
                            // wrapping to the first. A non-negative value below the list length is
                            // an index into the list, and a larger one is used directly as a
                            // language ID. E.g. with IDs {7, 9}, both 1 and 9 select 9.
                            uint[] al = main.TextPool.GetAllLanguageID();
							if (al != null)
							{
								uint lng = 0;
								if (opvalue < 0)
								{
									uint index = main.TextPool.ActualLanguageIndex + 1;
									if (index >= al.Length)
										index = 0;
									lng = al[index];
								}
								else
								{
									lng = (uint)opvalue;
									if (opvalue < al.Length)
									{
										lng = al[(uint)opvalue];
									}
								}
								// The language is only switched when it differs from the current
								// one.
								if (lng != main.TextPool.GetActualLanguageID())
								{
									main.TextPool.SetActualLanguage(lng);
								}
							}
                        }
                        break;
                }
            }
            return FunctionLineResult.ResultNop;
        }


    }
}
