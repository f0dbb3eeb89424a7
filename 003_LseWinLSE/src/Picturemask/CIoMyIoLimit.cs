/*
 * View model for a picture-mask element that shows the upper or lower limit of its server variable
 * rather than the value itself. CreateUIControl builds a LasalUIControlEditor positioned from the
 * element's scaled room rectangle, with its font scheme and frame theme. OnVariableChanged picks
 * the variable's maximum or minimum limit and formats it as a time or as a number, converted
 * through a unit when one exists. It then copies fonts and colours to the control and sets the
 * element's visibility from the outcome. The remaining lifecycle hooks do nothing.
 */
using System.Resources;

using LseWin.LSE.ILasalUI;
using LseWin.LSE.Properties;
using LseWin.LSE.FontList;
using LseWin.LSE.Variables;
using LseWin.LSE.Units;
using LseWin.LSE.WPF;

using System.Windows;
using System.Windows.Controls;

namespace LseWin.LSE.Picturemask
{
    public class CIoMyIoLimit : IMyIoViewModel
    {
        private bool  hilimit;      // True: high LIMIT, False: low LIMIT



        public CIoMyIoLimit(bool hilim)
        {
            hilimit = hilim;
        } //Ctor CIoMyIoLimit



        public ILasalUIControl CreateUIControl(IIoMyIoIntern src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlEditor wpf;
            wpf = new LasalUIControlEditor();
            // Corners are scaled by dx and dy, shifted by the offset and truncated to int. For
            // example, X1 10, X2 49, dx 2 and xoff 5 give x0 25 and x1 103, so Width is 103 - 25 +
            // 1 = 79 because both corners are inclusive.
            int x0 = (int)(src.Room.X1 * dx) + xoff;
            int y0 = (int)(src.Room.Y1 * dy) + yoff;
            int x1 = (int)(src.Room.X2 * dx) + xoff;
            int y1 = (int)(src.Room.Y2 * dy) + yoff;
            //Initialize Font and draw Text OR draw Picture
            wpf.Font = src.Project.FontService.FontSchemeGetFont((uint)src.IndexFontscheme);
            wpf.Margin = new Thickness(x0, y0, 0, 0);
            wpf.Width = x1 - x0 + 1;
            wpf.Height = y1 - y0 + 1;
            wpf.HorizontalAlignment = HorizontalAlignment.Left;
            wpf.VerticalAlignment = VerticalAlignment.Top;
            wpf.HorizontalContentAlignment = src.Attrib.HorizontalContentAlignment;
            wpf.VerticalContentAlignment = src.Attrib.VerticalContentAlignment;
            //Set Style Theme and Frame
            wpf.Theme = src.Project.ThemeList.GetByCrc((uint)src.FrameType, src.Attrib.Thickness);
            wpf.FrameInvert = src.Attrib.FrameInvert;
            return wpf;
        }



        public void OnControlInitialized(IIoMyIoIntern src)
        {
        }



        public void OnControlCreated(IIoMyIoIntern src)
        {
        }

        public void OnVariableChanged(IIoMyIoIntern src)
        {
            ILasalVariable var = src.Project.VariableList.Get(src.Server);  //IVarLable --> ILasalVariable
            // vis starts false, so a missing variable, a non-editor element or unavailable limits
            // all hide the element.
            bool vis = false;
            if (var != null)
            {
                ILasalUIControlEditor wpf = src.Element as ILasalUIControlEditor;           //IIoBase:ICommonFunction
                if (wpf != null)
                {
                    double currval_min = 0.0, currval_max = 0.0;
                    if (var.GetLimitDigit(out currval_min, out currval_max))
                    {
                        // hilimit chooses between the two limits delivered by GetLimitDigit.
                        double currval = hilimit ? currval_max: currval_min;

                        // When a limit exists, the element's own Visible setting is kept unless
                        // the type below turns it off.
                        vis = src.Visible;
                        //Format Value as Text
                        if (var.Vartype == VarType.Time)
                        {
                            // The cast to uint drops any fractional part before time formatting
                            // with the variable's format.
                            wpf.ActText = src.Project.Library.FormatTime((uint)currval, (uint)var.Format);
                        } else if (var.Vartype == VarType.Date)
                        {
                            //LMX_Max/LMX_Min not available, use default
                            vis = false;
                        } else
                        {
                            // The unit is looked up by the server number and converts the limit in
                            // place before it is turned into text.
                            ILasalUnit unit = src.Project.VariableList.GetUnit((uint)src.Server.Value);
                            if (unit != null)
                            {
                                unit.Recalculate(ref currval, true, var.IsFloat);
                                wpf.ActText = unit.ToString(currval, false);
                            } else
                            {
                                // With no unit, the limit is formatted through the library with
                                // zero digits and zero decimal places passed.
                                wpf.ActText = src.Project.Library.FormatValue(currval, 0, 0, false, true);
                            }
                        }
                        //Set Attribut
                        if (vis)
                        {
                            ILasalFont f = src.Project.FontService.FontSchemeGetFont((uint)src.IndexFontscheme);
                            // The font is replaced only when the scheme returns a different
                            // object.
                            if (f != wpf.Font)
                            {
                                wpf.Font = f;
                            }
                            wpf.ColorBackground = src.ColorBackground.Get();
                            wpf.ColorHatch = src.ColorHatch.Get();
                            wpf.ColorText = src.ColorText.Get();
                            wpf.ColorBottomRight = src.ColorFrameBottomRight.Get();
                            wpf.ColorTopLeft = src.ColorFrameTopLeft.Get();
                        }
                    }
                }
            }
            // Visible is written on every call, so the element hides whenever the limit cannot be
            // shown and reappears once it can.
            src.Visible = vis;
        }



        public void OnControlEnd(IIoMyIoIntern src)
        {
        }
    } // class
}
