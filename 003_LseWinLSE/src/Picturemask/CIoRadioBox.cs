/*
 * Shows a radio-style choice as a checkbox control bound to a server variable. ElementStatic
 * builds the control and wires mouse, key and focus handlers to it. Action writes 1.0 to the
 * variable when the user selects the box, and ElementDynamic reads the variable back on each
 * refresh to update the check mark and colours. Both paths share act_numval, the last state shown,
 * as 0.0 or 1.0.
 */
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Picturemask
{
    class CIoRadioBox : CIoBase
    {
        /// <summary>
        /// Last state shown by the control, kept as 0.0 or 1.0 so it can be compared directly with
        /// the normalised variable value in ElementDynamic.
        /// </summary>
        protected double act_numval;

        public CIoRadioBox(LseRawData rawdata, ILasalProject main, bool writeprotect)
            : base(rawdata, main, writeprotect)
        {
            this.act_numval = 0.0;
        }

        protected CIoRadioBox(CIoRadioBox src)
            : base(src)
        {
            this.act_numval = src.act_numval;
        }

        #region IPicBase Members

        public override IPicBase DeepCopy()
        {
            return new CIoRadioBox(this);
        }

        /// <summary>
        /// A locked element refuses overloading and reports no change.
        /// </summary>
        public override bool Overload(uint loader, uint summary)
        {
            if (this.LockOverload) return false;
            return base.Overload(loader, summary);
        }

        public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
        {
            ILasalUIControlChkBox control = this.Project.UIFactory.CreateChkBoxUIControl(this as IIoBase, xoff, yoff, dx, dy, true);
            if (control != null)
            {
                control.MouseDown += new System.Windows.Input.MouseButtonEventHandler(MouseDown);
                control.OnFocusChanged = new InputFocusDelegate(OnFocusChanged);
                control.KeyDown += new System.Windows.Input.KeyEventHandler(KeyDown);
            }
            return control;
        }

        /// <summary>
        /// Return and Space select the box just as a left click does.
        /// </summary>
        void KeyDown(object sender, System.Windows.Input.KeyEventArgs e) 
        { 
            if(e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space) this.Action(); 
        }

        void OnFocusChanged(FocusState state) { this.DoChkBoxColors(state); }

        /// <summary>
        /// Selection only: the variable is written only when the element is writable and the
        /// variable currently reads 0.0, so a selected box is never cleared here. The check mark is
        /// updated only after SetValue succeeds.
        /// </summary>
        void Action()
        {
            double val;
             if(this.Writeprotected == false && this.Project.VariableList.GetValue(out val, this.Server, false, false) && val == 0.0)
             {
                if (this.Project.VariableList.SetValue(this.Server, 1.0) == true)
                {
                    this.act_numval = 1.0;
                    ILasalUIControlChkBox control = this.Element as ILasalUIControlChkBox;
                    if(control != null) control.Content = (this.act_numval == 0.0 ? false : true);
                }
            }
        }
        
        /// <summary>
        /// A null event argument is treated as a left click, so the handler can also be called
        /// without a real mouse event.
        /// </summary>
        void MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {  if(e == null || e.ChangedButton == System.Windows.Input.MouseButton.Left) this.Action(); }

        public override bool ElementDynamic(bool changed)
        {
            double val;
            // Any nonzero value counts as checked, so 3.0 becomes 1.0. If the variable cannot be
            // read, the element is hidden and reset to unchecked.
            if(this.Project.VariableList.GetValue(out val, this.Server, true, true))
            {
                val = (val == 0.0 ? 0.0 : 1.0);
                if (val != this.act_numval)
                {
                    this.act_numval = val;
                    changed = true;
                }
                changed = base.ElementDynamic(changed);
                if(changed == true)
                {
                    ILasalUIControlChkBox control = this.Element as ILasalUIControlChkBox;
                    if(control != null)
                    {
                        control.Content = (this.act_numval == 0.0 ? false : true);
                        this.DoChkBoxColors(control.FocusState);
                    }
                }
            }
            else
            {
                this.Visible = false;
                this.act_numval = 0.0;
            }
            return changed;
        }

        #endregion
    }
}
