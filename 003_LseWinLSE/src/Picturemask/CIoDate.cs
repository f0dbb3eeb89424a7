/*
 * Date input field for a picture mask. ElementStatic creates a date editor and wires its
 * callbacks. ElementDynamic polls the server variable and reformats the shown text when the value
 * or the American date setting changes. The confirm and increment handlers parse the editor text
 * back into a date and write it to the variable. act_date caches the last value shown, and format
 * holds the date format taken from the variable.
 */
using System;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Variables;

namespace LseWin.LSE.Picturemask
{
    class CIoDate : CIoBase
    {
        /// <summary>
        /// Last value read from or written to the server variable; ElementDynamic compares each new
        /// read against it to detect a change.
        /// </summary>
        protected double act_date;
        protected uint format;
        protected bool americanformat;
        
        // CIO_DATE ------------------------------------------------------------
        public CIoDate(LseRawData rawdata, ILasalProject main,
            bool writeprotect) : base(rawdata, main, writeprotect)
        {
            act_date = 0;
            // Default date format, replaced by the variable's Format once ElementStatic finds the
            // variable.
            format = 4;
            americanformat = false;
        }
        
        protected CIoDate(CIoDate src) : base(src)
        {
            act_date = src.act_date;
            format = src.format;
            americanformat = src.americanformat;
        }
        
        public override IPicBase DeepCopy() { return new CIoDate(this); }
        
        public override bool Overload(uint loader, uint summary)
        {
            // While LockOverload is set, the base overload is not attempted and the result is
            // false.
            return !LockOverload && base.Overload(loader, summary);
        }
        
        public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx,
            double dy, ILasalUIHost parenthost)
        {
            // Without a server variable there is nothing to edit, so no control is created.
            if (Server == null) { return null; }

            ILasalVariable dat_var = Project.VariableList.Get((uint)Server.Value);

            if (dat_var != null)
            {
                format = dat_var.Format;
            }

            ILasalUIControlEditor txt_2 = Project.UIFactory.CreateEditorUIControl(this, xoff, yoff, dx, dy);

            if (txt_2 != null)
            {
                txt_2.OnInputConfirm = OnInputConfirm;
                txt_2.OnFocusChanged = OnFocusChanged;
                txt_2.OnInputEscape = OnInputEscape;
                txt_2.OnOpenToucheditor = OnOpenToucheditor;
                txt_2.OnInputIncDec = OnInputIncDec;
                txt_2.Type = EditorType.Date;
            }

            return txt_2;
        }

        private void OnOpenToucheditor()
        {
            // The touch editor opens only for a visible, writable field.
            if (!Writeprotected && Visible)
            {
                Project.StartTouchEditor(TouchEditorType.Date, Server, this, null, null, null, null);
            }
        }

        private void OnFocusChanged(FocusState state)
        {
            DoEditorColors(state);
        }

        private bool OnInputConfirm(string txt)
        {
            double inv;

            // The current variable value, truncated to uint, is passed to ToDate together with the
            // typed text.
            Project.VariableList.GetValue(out inv, Server, true);
            uint usr_date = Project.Library.ToDate(txt, (uint)inv);

            act_date = usr_date + 17.123;
            // Returns whether the variable write succeeded.
            return Project.VariableList.SetValue(Server, usr_date);
        }

        private void OnInputIncDec(bool increment, ref FocusState focus)
        {
            ILasalUIControlEditor an_editor = Element as ILasalUIControlEditor;

            if (an_editor != null)
            {
                string txt = an_editor.GetActualEditorText();
                // The text is parsed against the cached act_date, then moved one step up or down
                // in the current format.
                uint usr_date = Project.Library.ToDate(txt, (uint)act_date);

                usr_date = Project.Library.AddSubDate(usr_date, increment ? 1 : -1, format);

                // With the EditorIncDec setup option the new date is written at once and the field
                // drops back to Normal focus; otherwise the date is only shown as changed text and
                // the field stays Active.
                if (Project.SetUpList.EditorIncDec)
                {
                    Project.VariableList.SetValue(Server, usr_date);
                    focus = FocusState.Normal;
                }
                else
                {
                    string tmpTxt = Project.Library.FormatDate(usr_date, format);

                    an_editor.SetTextToActiveChanged(tmpTxt);
                    DoEditorColors(FocusState.Active);
                    focus = FocusState.Active;
                }
            }
        }
        
        public override bool ElementDynamic(bool changed)
        {
            changed = base.ElementDynamic(changed);
            double tmp;

            // A failed read hides the field and resets act_date to 0, so the next successful read
            // counts as a change unless it returns 0.
            if (Project.VariableList.GetValue(out tmp, Server, true, true))
            {
                if (tmp != act_date)
                {
                    act_date = tmp;
                    changed = true;
                }

                bool american_format =
                    Project.SetUpList.AmericanDateFormat;

                // A switch of the setup's American date format also forces the text to be rebuilt,
                // even when the value is unchanged.
                if (american_format != americanformat)
                {
                    americanformat = american_format;
                    changed = true;
                }

                ILasalUIControlEditor an_editor = Element as ILasalUIControlEditor;

                if (an_editor != null)
                {
                    // The text is rewritten only on a change, and that change can also come from
                    // the base class result.
                    if (changed)
                    {
                        an_editor.ActText =
                            Project.Library.FormatDate((uint)act_date, format);
                        DoEditorColors(an_editor.FocusState);
                    }
                }
            }
            else
            {
                Visible = false;
                act_date = 0;
            }

            return changed;
        }
    }
}
