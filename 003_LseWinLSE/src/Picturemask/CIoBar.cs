/*
 * Bar-graph I/O element of a picture mask, built from raw picture data with six variable labels
 * and three colour links taken from fixed slots of rawdata.theurge. Cloning deep-copies every
 * non-null label and colour, and Overload re-binds them all for a loader. ElementDynamic runs on
 * each refresh. It reads the server value plus an optional offset, then pushes the actual value,
 * range, colour thresholds, offset, colours and font to the bar control. It reports whether any of
 * these differed from what the control already held. If the server value cannot be read, the
 * element is hidden instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
  class CIoBar : CIoBase, IIoBar
  {
    public IColorSchemeLink ColorLoLimit { get; set; }
    public IColorSchemeLink ColorHiLimit { get; set; }
    public IColorSchemeLink ColorBar { get; set; }
    public IVarLabel ColorLoLimitValue { get; set; }
    public IVarLabel ColorHiLimitValue { get; set; }
    public IVarLabel MaxValue { get; set; }
    public IVarLabel MinValue { get; set; }
    public IVarLabel Offset { get; set; }
    public IVarLabel OffsetValue { get; set; }
    public UInt32 BarShape { get; set; }

    public CIoBar(LseRawData rawdata, Project.ILasalProject main, Boolean writeprotect)
      : base(rawdata, main, writeprotect)
    {
      // BarShape keeps UInt32.MaxValue when rawdata.theurge is null; otherwise it is replaced by
      // theurge.Info below.
      this.BarShape = UInt32.MaxValue;
      if (rawdata.theurge != null)
      {
        // Label slots 0 to 5 of theurge map to Offset, MinValue, MaxValue, the low and high colour
        // thresholds and OffsetValue, and colour slots 0 to 2 map to the low, high and text
        // colours.
        this.Offset = rawdata.theurge.GetVarLabel(0);
        this.MinValue = rawdata.theurge.GetVarLabel(1);
        this.MaxValue = rawdata.theurge.GetVarLabel(2);
        this.ColorLoLimitValue = rawdata.theurge.GetVarLabel(3);
        this.ColorHiLimitValue = rawdata.theurge.GetVarLabel(4);
        this.OffsetValue = rawdata.theurge.GetVarLabel(5);
        this.ColorLoLimit = rawdata.theurge.GetColor(0);
        this.ColorHiLimit = rawdata.theurge.GetColor(1);
        this.ColorText = rawdata.theurge.GetColor(2);
        // The bar colour reuses rawdata.color_text, while the text colour itself comes from
        // theurge colour slot 2.
        this.ColorBar = rawdata.color_text;
        this.BarShape = rawdata.theurge.Info;
      }
    }

    /// <summary>
    /// Copy constructor behind DeepCopy; members that are null in src stay null here, and BarShape
    /// is copied by value.
    /// </summary>
    protected CIoBar(CIoBar src)
      : base(src)
    {
      if (src.ColorLoLimit != null)
      {
        this.ColorLoLimit = src.ColorLoLimit.DeepCopy();
      }
      if (src.ColorHiLimit != null)
      {
        this.ColorHiLimit = src.ColorHiLimit.DeepCopy();
      }
      if (src.ColorBar != null)
      {
        this.ColorBar = src.ColorBar.DeepCopy();
      }
      if (src.ColorLoLimitValue != null)
      {
        this.ColorLoLimitValue = src.ColorLoLimitValue.DeepCopy();
      }
      if (src.ColorHiLimitValue != null)
      {
        this.ColorHiLimitValue = src.ColorHiLimitValue.DeepCopy();
      }
      if (src.MaxValue != null)
      {
        this.MaxValue = src.MaxValue.DeepCopy();
      }
      if (src.MinValue != null)
      {
        this.MinValue = src.MinValue.DeepCopy();
      }
      if (src.Offset != null)
      {
        this.Offset = src.Offset.DeepCopy();
      }
      if (src.OffsetValue != null)
      {
        this.OffsetValue = src.OffsetValue.DeepCopy();
      }
      this.BarShape = src.BarShape;
    }

    /// <summary>
    /// Nothing is re-bound while LockOverload is set, and a summary of 0 matches any element while
    /// another value must equal Summary. Each member is overloaded even after an earlier one
    /// succeeded, and the result is true if the base or any member changed.
    /// </summary>
    public override Boolean Overload(UInt32 loader, UInt32 summary)
    {
      Boolean flag = false;
      if (!LockOverload)
      {
        if ((summary == 0) || (summary == Summary))
        {
          flag = base.Overload(loader, summary);
          if ((this.ColorLoLimit != null) && ColorLoLimit.Overload(loader, this.Project))
          {
            flag = true;
          }
          if ((this.ColorHiLimit != null) && this.ColorHiLimit.Overload(loader, this.Project))
          {
            flag = true;
          }
          if ((this.ColorBar != null) && this.ColorBar.Overload(loader, this.Project))
          {
            flag = true;
          }
          if ((this.ColorLoLimitValue != null) && this.ColorLoLimitValue.Overload(loader, this.Project))
          {
            flag = true;
          }
          if ((this.ColorHiLimitValue != null) && this.ColorHiLimitValue.Overload(loader, this.Project))
          {
            flag = true;
          }
          if ((this.MaxValue != null) && this.MaxValue.Overload(loader, this.Project))
          {
            flag = true;
          }
          if ((this.MinValue != null) && this.MinValue.Overload(loader, this.Project))
          {
            flag = true;
          }
          if ((this.Offset != null) && this.Offset.Overload(loader, this.Project))
          {
            flag = true;
          }
          if ((this.OffsetValue != null) && this.OffsetValue.Overload(loader, this.Project))
          {
            flag = true;
          }
        }
      }
      return flag;
    }

    public override IPicBase DeepCopy()
    {
      return new CIoBar(this);
    }

    public override ILasalUI.ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUI.ILasalUIHost parenthost)
    {
      return this.Project.UIFactory.CreateBarUIControl(this, xoff, yoff, dx, dy);
    }

    public override Boolean ElementDynamic(Boolean changed)
    {
      // If Element is not a bar control, nothing is updated and changed is returned exactly as
      // passed in.
      ILasalUIControlBar bar = Element as ILasalUIControlBar;
      if (bar != null)
      {
        double var;

        // actual value
        if (this.Project.VariableList.GetValue(out var, this.Server, true, true))
        {
          double offset = 0;
          // The offset is added only when OffsetValue can be read, so a server value of 40 with an
          // offset of 5 gives ActValue 45.
          if (this.Project.VariableList.GetValue(out offset, this.OffsetValue, true, true))
          {
            var += offset;
          }
          if (var != bar.ActValue)
          {
            bar.ActValue = var;
            changed = true;
          }

          // The base update runs after ActValue is set and receives the accumulated flag; the bar
          // is then always marked write-protected.
          changed = base.ElementDynamic(changed);
          Writeprotected = true;

          if (changed)
          {
            bar.ColorBackground = this.ColorBackground.Get();
            bar.ColorHatch = this.ColorHatch.Get();
            bar.ColorTopLeft = this.ColorFrameTopLeft.Get();
            bar.ColorBottomRight = this.ColorFrameBottomRight.Get();
            bar.ColorText = this.ColorText.Get();

            // Text is formatted from ActValue, which includes the offset, with the server's
            // format, and only when the text colour is not fully transparent; with alpha 0,
            // ActText is cleared.
            if (bar.ColorText.A != 0)
            {
              bar.ActText = this.Project.Library.FormatValue(bar.ActValue, this.Server);
            }
            else
            {
              bar.ActText = null;
            }
          }

          // value min / max
          double min_val, max_val;
          // The server's own limits serve as fallbacks when the MaxValue or MinValue label is
          // absent or unreadable.
          this.Project.VariableList.GetLimit(out min_val, out max_val, this.Server);
          if (!this.Project.VariableList.GetValue(out var, MaxValue, true, true))
          {
            var = max_val;
          }
          if (var != bar.MaxValue)
          {
            bar.MaxValue = var;
            changed = true;
          }
          if (!this.Project.VariableList.GetValue(out var, MinValue, true, true))
          {
            var = min_val;
          }
          // min_val is replaced by the effective minimum because the Offset fallback below uses
          // it; with limits 0 to 100 and a MinValue label reading 10, the bar minimum and, with no
          // Offset label, the bar offset both become 10.
          min_val = var;
          if (var != bar.MinValue)
          {
            bar.MinValue = var;
            changed = true;
          }

          // value limit min/max
          if (!this.Project.VariableList.GetValue(out var, ColorHiLimitValue, true, true))
          {
            // A missing high threshold becomes Double.MaxValue and a missing low one
            // Double.MinValue, placing them at the extremes of the double range.
            var = Double.MaxValue;
          }
          if (var != bar.ValueHiColor)
          {
            bar.ValueHiColor = var;
            changed = true;
          }

          if (!this.Project.VariableList.GetValue(out var, ColorLoLimitValue, true, true))
          {
            var = Double.MinValue;
          }
          if (var != bar.ValueLoColor)
          {
            bar.ValueLoColor = var;
            changed = true;
          }

          // offset
          if (!this.Project.VariableList.GetValue(out var, this.Offset, true, true))
          {
            var = min_val;
          }
          if (var != bar.Offset)
          {
            bar.Offset = var;
            changed = true;
          }

          // color
          if (this.ColorLoLimit != null)
          {
            // Colour links are evaluated against the project on every refresh, so a scheme colour
            // that changes at run time reaches the bar.
            System.Windows.Media.Color newvalue = this.ColorLoLimit.Call(this.Project);
            if (newvalue != bar.ColorLo)
            {
              bar.ColorLo = newvalue;
              changed = true;
            }
          }
          if (this.ColorHiLimit != null)
          {
            System.Windows.Media.Color newvalue = this.ColorHiLimit.Call(this.Project);
            if (newvalue != bar.ColorHi)
            {
              bar.ColorHi = newvalue;
              changed = true;
            }
          }
          if (this.ColorBar != null)
          {
            System.Windows.Media.Color newvalue = this.ColorBar.Call(this.Project);
            if (newvalue != bar.ColorBar)
            {
              bar.ColorBar = newvalue;
              changed = true;
            }
          }

          // font
          FontList.ILasalFont font = this.Project.FontService.FontSchemeGetFont((UInt32)this.IndexFontscheme);
          if (font != bar.Font)
          {
            bar.Font = font;
            changed = true;
          }
        }
        else
        {
          // When the server value is unreadable, no bar property is touched and changed comes back
          // as it arrived.
          this.Visible = false;
        }
      }
      return changed;
    }
  }
}
