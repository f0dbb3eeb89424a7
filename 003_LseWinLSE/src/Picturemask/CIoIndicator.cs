/*
 * Drives a dial-type indicator element of a picture mask. The constructor reads six variable links
 * (arc start, arc span, value range, graduations, sub-graduations), four color links and a
 * background image index from the element's raw data. Overload retargets all of these links to a
 * loader. ElementStatic builds the UI control, and ElementDynamic is called repeatedly to copy
 * live values into it, setting changed whenever a shown value differs. Links that cannot be read
 * fall back to the server variable's limits or to fixed defaults.
 */
using System;
using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.FontList;
using LseWin.LSE.Variables;
using LseWin.LSE.Units;
using LseWin.LSE.Project;

namespace LseWin.LSE.Picturemask
{
    class CIoIndicator : CIoBase, IIoIndicator
    {
        /// <summary>
        /// These variable links are read by ElementDynamic. Any of them may be null, in which case
        /// its value falls back to a default.
        /// </summary>
        public IVarLabel ArcStart { get; set; }
        public IVarLabel ArcArc { get; set; }
        public IVarLabel ValMin { get; set; }
        public IVarLabel ValMax { get; set; }
        public IVarLabel Graduates { get; set; }
        public IVarLabel SubGraduates { get; set; }
        #region ILasalPicBase
        /// <summary>
        /// These are color links; a null link leaves the matching control color unchanged.
        /// </summary>
        public IColorSchemeLink ColorGraduates { get; set; }
        public IColorSchemeLink ColorSubGraduates { get; set; }
        public IColorSchemeLink ColorIndicator { get; set; }
        public IColorSchemeLink ColorIndicatorInlet { get; set; }
        /// <summary>
        /// Set to UInt32.MaxValue when the raw data names no background image.
        /// </summary>
        public UInt32 IndexBackgroundImage { get; set; }
        #endregion ILasalPicBase

        public CIoIndicator(LseRawData rawdata, ILasalProject main, Boolean writeprotect)
            : base(rawdata, main, writeprotect)
        {
            // Without extra element data every link stays null and IndexBackgroundImage is not set
            // to UInt32.MaxValue.
            if (rawdata.theurge != null)
            {
                IndexBackgroundImage = UInt32.MaxValue;
                // Variable slots 0 to 5 and color slots 0 to 3 map one to one onto the properties
                // below, so swapping two numbers swaps what the dial shows.
                ArcStart = rawdata.theurge.GetVarLabel(0);
                ArcArc = rawdata.theurge.GetVarLabel(1);
                ValMin = rawdata.theurge.GetVarLabel(2);
                ValMax = rawdata.theurge.GetVarLabel(3);
                Graduates = rawdata.theurge.GetVarLabel(4);
                SubGraduates = rawdata.theurge.GetVarLabel(5);
                ColorGraduates = rawdata.theurge.GetColor(0);
                ColorSubGraduates = rawdata.theurge.GetColor(1);
                ColorIndicator = rawdata.theurge.GetColor(2);
                ColorIndicatorInlet = rawdata.theurge.GetColor(3);
                IAnyThing back = rawdata.theurge.GetBackgroundImage(0);
                if (back != null)
                {
                    IndexBackgroundImage = back.Value;
                }
            }
        }
        /// <summary>
        /// DeepCopy uses this constructor. The base part is copied by the base constructor.
        /// </summary>
        protected CIoIndicator(CIoIndicator src) : base(src)
        {
            // Links start as null, and only those present in the source are replaced by deep
            // copies, so a copy never shares a link object with its source.
            ArcStart = null;
            ArcArc = null;
            ValMin = null;
            ValMax = null;
            Graduates = null;
            SubGraduates = null;
            ColorGraduates = null;
            ColorSubGraduates = null;
            ColorIndicator = null;
            if (src.ArcStart != null)
            {
                ArcStart = src.ArcStart.DeepCopy();
            }
            if (src.ArcArc != null)
            {
                ArcArc = src.ArcArc.DeepCopy();
            }
            if (src.ValMin != null)
            {
                ValMin = src.ValMin.DeepCopy();
            }
            if (src.ValMax != null)
            {
                ValMax = src.ValMax.DeepCopy();
            }
            if (src.Graduates != null)
            {
                Graduates = src.Graduates.DeepCopy();
            }
            if (src.SubGraduates != null)
            {
                SubGraduates = src.SubGraduates.DeepCopy();
            }
            if (src.ColorGraduates != null)
            {
                ColorGraduates = src.ColorGraduates.DeepCopy();
            }
            if (src.ColorSubGraduates != null)
            {
                ColorSubGraduates = src.ColorSubGraduates.DeepCopy();
            }
            if (src.ColorIndicator != null)
            {
                ColorIndicator = src.ColorIndicator.DeepCopy();
            }
            if (src.ColorIndicatorInlet != null)
            {
                ColorIndicatorInlet = src.ColorIndicatorInlet.DeepCopy();
            }
            // A plain index, so it is copied as a value.
            IndexBackgroundImage = src.IndexBackgroundImage;
        }
        public override Boolean Overload(UInt32 loader, UInt32 summary)
        {
            // LockOverload blocks all retargeting. A summary of 0 applies to every element; any
            // other value applies only to elements whose Summary matches.
            if (!LockOverload)
            {
                if ((summary == 0) || (summary == Summary))
                {
                    // ret starts with the base result and becomes true if any link accepts the
                    // loader. Each link is tried on its own, so an early success does not skip the
                    // later links.
                    Boolean ret = base.Overload(loader, summary);
                    if (ArcStart != null && ArcStart.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (ArcArc != null && ArcArc.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (ValMin != null && ValMin.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (ValMax != null && ValMax.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (Graduates != null && Graduates.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (SubGraduates != null && SubGraduates.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (ColorGraduates != null && ColorGraduates.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (ColorSubGraduates != null && ColorSubGraduates.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (ColorIndicator != null && ColorIndicator.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    if (ColorIndicatorInlet != null && ColorIndicatorInlet.Overload(loader, Project))
                    {
                        ret = true;
                    }
                    return ret;
                }
            }
            return false;
        }
        override public IPicBase DeepCopy()
        {
            return new CIoIndicator(this);
        }
        /// <summary>
        /// The project's UI factory creates the control. ElementDynamic later finds it through
        /// Element and does nothing if it is not an indicator control.
        /// </summary>
        override public ILasalUIControl ElementStatic(Int32 xoff, Int32 yoff, Double dx, Double dy, ILasalUIHost parenthost)
        {
            return Project.UIFactory.CreateIndicatorUIControl(this, xoff, yoff, dx, dy);
        }
        override public Boolean ElementDynamic(Boolean changed)
        {
            ILasalUIControlIndicator tmp_element = Element as ILasalUIControlIndicator;
            Double tmp_value;
            // Nothing is updated unless the server value can be read; in that case changed is
            // returned exactly as it was passed in.
            if ((tmp_element != null) && (Project.VariableList.GetValue(out tmp_value, Server, true, true)))
            {
                ILasalVariable tmp_variable = Project.VariableList.Get(Server);
                if (tmp_variable != null)
                {
                    // The float flag and the unit are read once and reused for every Recalculate
                    // below.
                    Boolean isfloat = tmp_variable.IsFloat;
                    ILasalUnit tmp_unit = Project.VariableList.GetUnit(Server);
                    // FormatValue converts the raw value with the unit itself. The needle position
                    // uses the value converted here.
                    Double tmp_value_act = tmp_value;
                    if (tmp_unit != null)
                    {
                        tmp_unit.Recalculate(ref tmp_value, true, isfloat);
                    }
                    // The text is the library's formatted value followed directly by the unit
                    // text, with no separator added.
                    String tmp_value_string = Project.Library.FormatValue(tmp_value_act, Server);
                    if (tmp_unit != null)
                    {
                        tmp_value_string += tmp_unit.GetText();
                    }
                    if (tmp_value_string != tmp_element.Text)
                    {
                        tmp_element.Text = tmp_value_string;
                        changed = true;
                    }
                    if (tmp_value != tmp_element.ActVal)
                    {
                        tmp_element.ActVal = tmp_value;
                        changed = true;
                    }
                    // If ValMin cannot be read, the server variable's lower limit is used instead,
                    // and the upper limit is discarded.
                    if (!Project.VariableList.GetValue(out tmp_value, ValMin, true, true))
                    {
                        Double tmp_max;
                        Project.VariableList.GetLimit(out tmp_value, out tmp_max, Server);
                    }
                    // The limits are converted with the same unit and float flag as the value, so
                    // ActVal, ValueMin and ValueMax are all in the shown unit.
                    if (tmp_unit != null)
                    {
                        tmp_unit.Recalculate(ref tmp_value, true, isfloat);
                    }
                    if (tmp_value != tmp_element.ValueMin)
                    {
                        tmp_element.ValueMin = tmp_value;
                        changed = true;
                    }
                    // ValMax uses the same fallback, taking the server variable's upper limit.
                    if (!Project.VariableList.GetValue(out tmp_value, ValMax, true, true))
                    {
                        Double tmp_min;
                        Project.VariableList.GetLimit(out tmp_min, out tmp_value, Server);
                    }
                    if (tmp_unit != null)
                    {
                        tmp_unit.Recalculate(ref tmp_value, true, isfloat);
                    }
                    if (tmp_value != tmp_element.ValueMax)
                    {
                        tmp_element.ValueMax = tmp_value;
                        changed = true;
                    }
                    // Graduation counts are not converted by the unit, and they default to 0 when
                    // their link cannot be read.
                    if (!Project.VariableList.GetValue(out tmp_value, Graduates, true, true))
                    {
                        tmp_value = 0;
                    }
                    if (tmp_value != tmp_element.Graduates)
                    {
                        tmp_element.Graduates = tmp_value;
                        changed = true;
                    }
                    if (!Project.VariableList.GetValue(out tmp_value, SubGraduates, true, true))
                    {
                        tmp_value = 0;
                    }
                    if (tmp_value != tmp_element.SubGraduates)
                    {
                        tmp_element.SubGraduates = tmp_value;
                        changed = true;
                    }
                    // When the arc links cannot be read, the fallbacks are a span of 270 and a
                    // start of -45.
                    if (!Project.VariableList.GetValue(out tmp_value, ArcArc, true, true))
                    {
                        tmp_value = 270;
                    }
                    if (tmp_value != tmp_element.ArcArc)
                    {
                        tmp_element.ArcArc = tmp_value;
                        changed = true;
                    }
                    if (!Project.VariableList.GetValue(out tmp_value, ArcStart, true, true))
                    {
                        tmp_value = -45;
                    }
                    if (tmp_value != tmp_element.ArcStart)
                    {
                        tmp_element.ArcStart = tmp_value;
                        changed = true;
                    }
                    // The base class updates its own state and may set changed. Its colors are
                    // pushed to the control only when something changed in this call.
                    changed = base.ElementDynamic(changed);
                    if (changed)
                    {
                        tmp_element.ColorBackground = ColorBackground.Get();
                        tmp_element.ColorHatch = ColorHatch.Get();
                        tmp_element.ColorTopLeft = ColorFrameTopLeft.Get();
                        tmp_element.ColorBottomRight = ColorFrameBottomRight.Get();
                        tmp_element.ColorText = ColorText.Get();
                    }
                    // The font and the four dial colors are compared on every call, unlike the
                    // base colors above, so a font change from a language switch is picked up even
                    // when no value moved.
                    ILasalFont tmp_font = Project.FontService.FontSchemeGetFont(IndexFontscheme);
                    if (tmp_font != tmp_element.Font)
                    {
                        tmp_element.Font = tmp_font;
                        changed = true;
                    }
                    System.Windows.Media.Color tmp_color;
                    // Each color link is evaluated against the project and written only when it
                    // differs from the control's color.
                    if (ColorGraduates != null)
                    {
                        tmp_color = ColorGraduates.Call(Project);
                        if (tmp_color != tmp_element.ColorGraduates)
                        {
                            tmp_element.ColorGraduates = tmp_color;
                            changed = true;
                        }
                    }
                    if (ColorSubGraduates != null)
                    {
                        tmp_color = ColorSubGraduates.Call(Project);
                        if (tmp_color != tmp_element.ColorSubGraduates)
                        {
                            tmp_element.ColorSubGraduates = tmp_color;
                            changed = true;
                        }
                    }
                    if (ColorIndicator != null)
                    {
                        tmp_color = ColorIndicator.Call(Project);
                        if (tmp_color != tmp_element.ColorIndicator)
                        {
                            tmp_element.ColorIndicator = tmp_color;
                            changed = true;
                        }
                    }
                    if (ColorIndicatorInlet != null)
                    {
                        tmp_color = ColorIndicatorInlet.Call(Project);
                        if (tmp_color != tmp_element.ColorIndicatorInlet)
                        {
                            tmp_element.ColorIndicatorInlet = tmp_color;
                            changed = true;
                        }
                    }
                }
            }
            // The result combines the caller's flag with every change found here and in the base
            // class.
            return changed;
        }
    }
}
