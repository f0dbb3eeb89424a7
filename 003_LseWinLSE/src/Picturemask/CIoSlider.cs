/*
 * Connects a slider picture element to a server variable, in both directions. The constructor
 * reads the limit labels, the reverse flag and the image indexes from the raw data. ElementStatic
 * creates the slider control and hooks OnValueChanged to it, so user moves are written to the
 * variable through VariableList.SetValue. ElementDynamic reads the variable and its limits, and
 * pushes them into the control. The shared fields hack and act_val keep those pushes from being
 * written back to the variable as if the user had made them.
 */
using System;
using LseWin.LSE.Properties;
using LseWin.LSE.Project;
using LseWin.LSE.ILasalUI;


namespace LseWin.LSE.Picturemask
{
	class CIoSlider : CIoBase, IIoSlider
	{
        public IVarLabel    ValMin { get; set; }
        public IVarLabel    ValMax { get; set; }
        /// <summary>
        /// uint.MaxValue in either image index means no image. The constructor keeps that value
        /// when the raw data supplies none.
        /// </summary>
        public UInt32       IndexSliderImage { get; set; }
        public UInt32       IndexBackgroundImage { get; set; }
        public bool         Reverse { get; set; }
        /// <summary>
        /// ich brauch das als stiutze, wenn ich eine veränderung an der UI mache
        /// ansonst endlosschleife möglich
        /// zb wenn ich den wert bei der ui aus SET erhöhe wird OnChange aufgerufen diese
        /// stellt wieder den value neu ein weil sie sich selber ja verstellt
        /// somit gibt es eine endlosschleife
        /// </summary>
        bool hack = false;
        /// <summary>
        /// Value that ElementDynamic last pushed into the control. OnValueChanged refuses to write
        /// a value equal to it, so the echo of that push never goes back to the server.
        /// </summary>
        double act_val = 0.0;
		#region Constructor
		public CIoSlider(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
            this.IndexBackgroundImage = uint.MaxValue;
            this.IndexSliderImage = uint.MaxValue;
            this.act_val = 0.0;
            // Without raw extension data, both limit labels stay null, Reverse stays false and
            // both image indexes stay uint.MaxValue.
            if (rawdata.theurge != null)
            {
                this.ValMin = rawdata.theurge.GetVarLabel(0);
                this.ValMax = rawdata.theurge.GetVarLabel(1);
                this.Reverse = rawdata.theurge.GetBool(0);
                IAnyThing ig = rawdata.theurge.GetBackgroundImage(0);
                if (ig != null)
                    this.IndexBackgroundImage = ig.Value;
                ig = rawdata.theurge.GetAnyThing(0);
                // The second entry becomes the slider image only when it is tagged as an image;
                // any other kind is ignored.
                if (ig != null && ig.Ima == AnyThingIma.Image)
                    this.IndexSliderImage = ig.Value;
            }
        }

        /// <summary>
        /// Copies the limit labels deeply, so a copy can be overloaded without changing the source.
        /// act_val starts again at zero, so the copy's first dynamic pass always pushes its value.
        /// </summary>
        protected CIoSlider(CIoSlider src) : base(src)
        {
            this.act_val = 0.0;
            this.ValMin = null;
            this.ValMax = null;
            if (src.ValMin != null)
                this.ValMin = src.ValMin.DeepCopy();
            if (src.ValMax != null)
                this.ValMax = src.ValMax.DeepCopy();
            this.Reverse = src.Reverse;
            this.IndexSliderImage = src.IndexSliderImage;
            this.IndexBackgroundImage = src.IndexBackgroundImage;
        }
		#endregion
		#region CPicBase
		public override bool Overload(uint loader, uint summary)
		{
			if (!this.LockOverload)
			{
				// A summary of 0 matches every element; any other summary must equal this
				// element's own. A locked element never reports a change.
				if (summary == 0 || summary == this.Summary)
				{
					// The base result is kept, and each non-null limit label is still overloaded,
					// so res is true if any of the three reports a change.
					bool res = base.Overload(loader, summary);
                    if (this.ValMin != null && this.ValMin.Overload(loader, this.Project))
                        res = true;
                    if (this.ValMax != null && this.ValMax.Overload(loader, this.Project))
                        res = true;
					return res;
				}
			}
			return false;
		}
		public override IPicBase DeepCopy()
		{
			return new CIoSlider(this);
		}
		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
            ILasalUIControlSlider rv = this.Project.UIFactory.CreateSliderUIControl(this, xoff, yoff, dx, dy);
            // The factory may return null; then no callback is attached and the element has no
            // control.
            if (rv != null)
            {
                rv.OnValueChangedDelegate = this.OnValueChanged;
                rv.ReverseDirection = this.Reverse;
            }
            return rv;
		}
        private bool OnValueChanged(double oldval, double newval)
        {
            // For write-protected or output-only elements this returns true without writing.
            // Otherwise it writes only when the value differs from act_val, no limit update is in
            // progress, and SetValue succeeds.
            return this.Writeprotected || this.OnlyOutput || (this.act_val != newval && !this.hack && this.Project.VariableList.SetValue(this.Server, newval));
            
        }
		public override bool ElementDynamic(bool changed)
		{
            ILasalUIControlSlider ob = this.Element as ILasalUIControlSlider;
            if (ob != null)
            {
                double val;
                // If the variable cannot be read, the element is hidden and the control is left
                // unchanged.
                if (this.Project.VariableList.GetValue(out val, this.Server, true, false))
                {
                    if (this.Writeprotected || this.OnlyOutput)
                        ob.Writeprotected = true;
                    else
                        ob.Writeprotected = false;
                    double min;
                    double max;
                    // A limit label that cannot be read falls back to the server variable's own
                    // limits.
                    if (!this.Project.VariableList.GetValue(out min, this.ValMin, true, false))
                        this.Project.VariableList.GetLimit(out min, out max, this.Server);
                    if (min != ob.Minimum)
                    {
                        // hack is raised around the assignment because the control may move its
                        // value to fit the new range, which would call OnValueChanged and write to
                        // the server.
                        this.hack = true;
                        ob.Minimum = min;
                        this.hack = false;
                        changed = true;
                    }
                    if (!this.Project.VariableList.GetValue(out max, this.ValMax, true, false))
                        this.Project.VariableList.GetLimit(out min, out max, this.Server);
                    if (max != ob.Maximum)
                    {
                        this.hack = true;
                        ob.Maximum = max;
                        this.hack = false;
                        changed = true;
                    }
                    // The value is clamped to the control's range. Example: Minimum 0, Maximum
                    // 100, variable 150 → the slider shows 100.
                    if (val > ob.Maximum)
                        val = ob.Maximum;
                    else if (val < ob.Minimum)
                        val = ob.Minimum;
                    if (val != ob.Value)
                    {
                        // act_val is set before ob.Value, so the change callback this assignment
                        // may raise sees an equal value and does not write.
                        this.act_val = val;
                        ob.Value = val;
                        changed = true;
                    }
                    changed = base.ElementDynamic(changed);
                    // Colours are copied to the control only on passes where something changed,
                    // including changes reported by the base class.
                    if (changed)
                    {                        
                        ob.ColorBackground = this.ColorBackground.Get();
                        ob.ColorHatch = this.ColorHatch.Get();
                        ob.ColorTopLeft = this.ColorFrameTopLeft.Get();
                        ob.ColorBottomRight = this.ColorFrameBottomRight.Get();
                    }
                }
                else
                    this.Visible = false;
            }
            return changed;
        }
		#endregion
	}
}
