/*
 * Shows the server variable as a time in an editor control and writes edits back to it.
 * ElementStatic takes the time format from the variable and wires the editor's callbacks.
 * ElementDynamic polls the variable and the American-format setting and refreshes the text when
 * either differs. The confirm and inc/dec callbacks parse the text in the current format. Inc/dec
 * either writes the variable at once or only shows the new value, depending on a setup flag.
 */
using System;
using LseWin.LSE.Functions;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Variables;


namespace LseWin.LSE.Picturemask
{
    class CIoTime : CIoBase
    {
        /// <summary>
        /// Last time value shown, compared on each update to detect a change.
        /// </summary>
        protected double act_time;
        /// <summary>
        /// Time format number passed to parsing and formatting. It starts at 1 until the variable
        /// supplies one.
        /// </summary>
        protected uint format;
        /// <summary>
        /// Last American-format setting seen, so a change of it forces a redraw.
        /// </summary>
        protected bool americanformat;

        // ctors for loading
        public CIoTime(LseRawData rawdata, ILasalProject main, bool writeprotect)
            : base(rawdata, main, writeprotect)
        {
            act_time = 0;
            format = 1;
            americanformat = false;
        }

        // ctors for deepcopy
        protected CIoTime(CIoTime src)
            : base(src)
        {
            act_time = src.act_time;
            format = src.format;
            americanformat = src.americanformat;
        }

        // we must be deep copied right!
        public override IPicBase DeepCopy()
        {
            return new CIoTime(this);
        }

        // yes we are overload free!
        public override bool Overload(uint loader, uint summary)
        {
            // LockOverload blocks the base overload, and then the result is false.
            return ((!LockOverload) && base.Overload(loader, summary));
        }

        // yes we can create a value editor!
        public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
        {
            // Without a server variable no control is created.
            if (Server == null)
                return null;

            // If the variable can't be found, the previous format stays in use.
            ILasalVariable var = Project.VariableList.Get((uint)Server.Value);

            if (var != null)
                format = var.Format;

            // The factory may return null, and then no callbacks are wired.
            ILasalUIControlEditor ed = Project.UIFactory.CreateEditorUIControl(this, xoff, yoff, dx, dy);

            if (ed != null)
            {
                ed.Type = EditorType.Time;
                ed.OnInputConfirm = this.OnInputConfirm;
                ed.OnInputEscape = this.OnInputEscape;
                ed.OnFocusChanged = this.OnFocusChanged;
                ed.OnOpenToucheditor = this.OnOpenToucheditor;
                ed.OnInputIncDec = this.OnInputIncDec;
            }

            return ed;
        }

        private void OnOpenToucheditor()
        {
            // The touch editor opens only for an element that is visible and not write-protected.
            if (!Writeprotected && Visible)
                Project.StartTouchEditor(TouchEditorType.InputTime, Server, this, null, null, null, null);
        }

        private void OnFocusChanged(FocusState state)
        {
            DoEditorColors(state);
        }

        private bool OnInputConfirm(string txt)
        {
            double val = 0;

            if (format == 2)     // TIME_MMSS
                val = Project.Library.ToTimeMMSS(txt);
            else
                val = Project.Library.ToTime(txt);
        
            act_time = val + 17.123;       // set cache to avoid blinking
        
            // Returns whether the variable accepted the parsed value.
            return Project.VariableList.SetValue(Server, (double)val);
        }

        private void OnInputIncDec(bool increment, ref FocusState focus)
        {
            // Inc/dec works only when the element is an editor control.
            ILasalUIControlEditor ed = Element as ILasalUIControlEditor;

            if (ed != null)
            {
                // get text from ui
                string txt = ed.GetActualEditorText();
         
                // to value
                uint val = 0;

                if (format == 2)
                    val = Project.Library.ToTimeMMSS(txt);
                else
                    val = Project.Library.ToTime(txt);

                // One step up or down in units set by the format.
                val = Project.Library.AddSubTime(val, increment ? 1 : -1, format);

                // With the EditorIncDec setting on, the value is written at once and the editor
                // loses focus. Otherwise it is only shown and focus stays.
                if (Project.SetUpList.EditorIncDec)
                {
                    Project.VariableList.SetValue(Server, (double)val);
                    focus = FocusState.LostFocus;
                }
                else
                {
                    // display incremented/decremented value now
                    string disp = Project.Library.FormatTime(val, format);
                    ed.SetTextToActiveChanged(disp);
                    DoEditorColors(FocusState.GotFocus);
                    focus = FocusState.GotFocus;
                }
            }
        }

        // update
        public override bool ElementDynamic(bool changed)
        {
            // The base update runs first and its result is the starting change flag.
            changed = base.ElementDynamic(changed);    // default action!

            double value;

            // A failed read hides the element and resets the cached time to 0.
            if (Project.VariableList.GetValue(out value, Server, true, true))
            {
                if (value != this.act_time)
                {
                    act_time = value;
                    changed = true;
                }

                bool _americanformat = Project.SetUpList.AmericanTimeFormat;

                if (_americanformat != this.americanformat)
                {
                    americanformat = _americanformat;
                    changed = true;
                }

                if (changed)
                {
                    ILasalUIControlEditor ed = Element as ILasalUIControlEditor;

                    if (ed != null)
                    {
                        // The cached value is cast to uint for formatting, so any fraction is
                        // dropped.
                        ed.ActText = Project.Library.FormatTime((uint)act_time, format);

                        DoEditorColors(ed.FocusState);
                    }
                }
            }
            else
            {
                this.Visible = false;
                this.act_time = 0;
            }

            return changed;
        }
    }
}
