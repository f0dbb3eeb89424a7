/*
 * Draws a round or elliptical dial gauge: a filled sector, evenly spaced major ticks with numeric
 * labels, minor ticks between them, a caption and a needle for the current value. Each property
 * setter stores its value and requests a redraw only on change. OnRender paints in a fixed order
 * so later parts sit on top: background image, sector, ticks and labels, caption, then the needle
 * with an optional shadow. Angles are degrees counter-clockwise from the positive x axis with
 * screen y flipped, and all sizes scale from half of Width and Height. Labels and caption reuse
 * the frame's text layout, shifted to dial points.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
    class LasalUIControlIndicator : LasalUIControlFrame, ILasalUIControlIndicator, ILasalUIControlFrame, ILasalUIControl
    {

        #region internal fields

        /// <summary>
        /// Value shown by the needle; it is clamped to value_min..value_max only while drawing, the
        /// stored value stays as set.
        /// </summary>
        protected double actval;
        /// <summary>
        /// Start angle in degrees and the signed sweep from it; a negative sweep runs clockwise.
        /// Start 225 with sweep -270 runs from lower left over the top to lower right.
        /// </summary>
        protected double arc_start;
        protected double arc_arc;

        protected double value_min;
        protected double value_max;

        /// <summary>
        /// Number of major ticks including both ends of the arc; 1 or less draws no ticks.
        /// sub_graduates is the number of minor ticks between each neighbouring pair.
        /// </summary>
        protected double graduates;
        protected double sub_graduates;

        protected Color color_graduates;
        protected Color color_sub_graduates;
        protected Color color_indicator;
        protected Color color_indicatorinlet;

        /// <summary>
        /// Set to true in the constructor, so the needle casts a shadow unless switched off.
        /// </summary>
        protected bool shadow;
        
        protected LseWin.LSE.FontList.ILasalFont font;
        protected string text;
        protected Color color_text;

        /// <summary>
        /// Stretched over the full Width by Height before anything else, so every dial part paints
        /// over it.
        /// </summary>
        protected ImageSource background_image;

        public double ActVal
        {
            get
            {
                return actval;
            }

            set
            {
                if ( actval != value )
                {
                    actval = value;
                    InvalidateVisual();
                }
            }

        }

        public double ArcStart
        {
            get
            {
                return arc_start;
            }

            set
            {
                if ( arc_start != value )
                {
                    arc_start = value;
                    InvalidateVisual();
                }
            }
        }

        public double ArcArc
        {
            get
            {
                return arc_arc;
            }

            set
            {
                if (arc_arc != value)
                {
                    arc_arc = value;
                    InvalidateVisual();
                }
            }
        }

        public double ValueMin
        {
            get
            {
                return value_min;
            }

            set
            {
                if ( value_min != value )
                {
                    value_min = value;
                    InvalidateVisual();
                }
            }
        }

        public double ValueMax
        {
            get
            {
                return value_max;
            }

            set
            {
                if ( value_max != value )
                {
                    value_max = value;
                    InvalidateVisual();
                }
            }
        }

        public double Graduates
        {
            get
            {
                return graduates;
            }

            set
            {
                if ( graduates != value )
                {
                    graduates = value;
                    InvalidateVisual();
                }
            }

        }

        public double SubGraduates
        {
            get
            {
                return sub_graduates;
            }

            set
            {
                if ( sub_graduates != value )
                {
                    sub_graduates = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorGraduates
        {
            get
            {
                return color_graduates;
            }

            set
            {
                if ( color_graduates != value )
                {
                    color_graduates = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorSubGraduates
        {
            get
            {
                return color_sub_graduates;
            }

            set
            {
                if ( color_sub_graduates != value )
                {
                    color_sub_graduates = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorIndicator
        {
            get
            {
                return color_indicator;
            }

            set
            {
                if ( color_indicator != value )
                {
                    color_indicator = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorIndicatorInlet
        {
            get
            {
                return color_indicatorinlet;
            }

            set
            {
                if ( color_indicatorinlet != value )
                {
                    color_indicatorinlet = value;
                    InvalidateVisual();
                }
            }
        }

        public bool Shadow
        {
            get
            {
                return shadow;
            }

            set
            {
                if ( shadow != value )
                {
                    shadow = value;
                    InvalidateVisual();
                }
            }
        }

        #endregion

        #region public interface

        public LseWin.LSE.FontList.ILasalFont Font
        {
            get
            {
                return font;
            }

            set
            {
                if ( font != value )
                {
                    font = value;
                    InvalidateVisual();
                }
            }
        }

        public string Text
        {
            get
            {
                return text;
            }

            set
            {
                if ( text != value )
                {
                    text = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorText
        {
            get
            {
                return color_text;
            }

            set
            {
                if ( color_text != value )
                {
                    color_text = value;
                    InvalidateVisual();
                }
            }
        }

        public ImageSource BackgroundImage
        {
            get
            {
                return background_image;
            }
            set
            {
                if (background_image != value)
                {
                    background_image = value;
                    InvalidateVisual();
                }
            }
        }

        #endregion

        public LasalUIControlIndicator()
        {
            shadow = true;
        }

        /// <summary>
        /// Returns the point at angle ra (radians) on the ellipse centred at (mx, my) with radii rx
        /// and ry. A circle uses the plain polar form. Otherwise ra is turned into the ellipse's
        /// parametric angle via atan(tan(ra)·rx/ry), r3 is the ellipse's distance from the centre
        /// at that angle, and r3 is then walked along the original direction ra. Example: rx 100,
        /// ry 50, ra 90 degrees gives r3 ≈ 50, the point directly above the centre. The sign lost
        /// by Atan does not matter because only squared sine and cosine are used.
        /// </summary>
        private Point CalculatePoint(double mx, double my, double rx, double ry, double ra)
        {
            Point ret;
            double ra2;

            ret = new Point( );

            if (rx == ry)
            {
                ret.X = mx + rx * Math.Cos(ra);
                ret.Y = my - ry * Math.Sin(ra);
            }
            else
            {
                ra2 = Math.Atan(Math.Tan(ra) * rx / ry);

                double r3 = Math.Sqrt(Math.Pow(rx, 2) * Math.Pow(Math.Cos(ra2), 2) +
                          Math.Pow(ry, 2) * Math.Pow(Math.Sin(ra2), 2));

                ret.X = mx + r3 * Math.Cos(ra);
                ret.Y = my - r3 * Math.Sin(ra);

            }
            return ret;
        }

        /// <summary>
        /// Fills and outlines a closed polygon through the points in order; IsClosed adds the edge
        /// from the last point back to dot[0], and the array must hold at least one point.
        /// </summary>
        private void DrawShape(DrawingContext drawingContext, Point[] dot, 
            Pen pen, Brush brush )
        {
            PathGeometry pg = new PathGeometry();
            pg.FillRule = FillRule.Nonzero;
            PathFigure pf = new PathFigure();
            pf.StartPoint = dot[0];
            pf.IsClosed = true;
            for (int i = 1; i < dot.Length; i++)
            {
                LineSegment ls = new LineSegment();
                ls.Point = dot[i];
                pf.Segments.Add(ls);
            }
            pg.Figures.Add(pf);
            drawingContext.DrawGeometry(brush, pen, pg);
        }

        /// <summary>
        /// Draws a major tick as a quadrilateral one degree wide, centred on alpha, from 9/10 of
        /// the radius out to the rim. Width 200 gives mx = 100 and an inner x radius of 90, so the
        /// tick fills the outer tenth of the dial.
        /// </summary>
        private void DrawSingleGraduate(DrawingContext drawingContext, double alpha)
        {
            double mx = Width / 2;
            double my = Height / 2;

            double rx = mx - mx / 10;
            double ry = my - my / 10;


            Point[] dot = new Point[4];
            double ra;
                        
            ra = (alpha - 0.5) * Math.PI / 180;
            dot[0] = CalculatePoint(mx, my, rx, ry, ra);
            dot[1] = CalculatePoint(mx, my, mx, my, ra);
  
            ra = (alpha + 0.5) * Math.PI / 180;
            dot[2] = CalculatePoint(mx, my, mx, my, ra);
            dot[3] = CalculatePoint(mx, my, rx, ry, ra);

            Brush brush = new SolidColorBrush(color_graduates);
            Pen pen = new Pen(new SolidColorBrush(color_graduates), 1);
            
            DrawShape(drawingContext, dot, pen, brush);
        }

        /// <summary>
        /// Draws a minor tick as one line from 11/12 of the radius to the rim, at alpha - 0.5
        /// degrees rather than at alpha itself.
        /// </summary>
        private void DrawSingleSubGraduate(DrawingContext drawingContext, double alpha)
        {
            double mx = Width / 2;
            double my = Height / 2;

            double rx = mx - mx / 12;
            double ry = my - my / 12;
            double ra;
            Point p1;
            Point p2;
            Pen pen;

            ra = (alpha - 0.5) * Math.PI / 180;
            p1 = CalculatePoint(mx, my, rx, ry, ra);
            p2 = CalculatePoint(mx, my, mx, my, ra);
            
            pen = new Pen(new SolidColorBrush(color_sub_graduates), 1);
            drawingContext.DrawLine(pen, p1, p2);
        }

        private void DrawIndicator(DrawingContext drawingContext)
        {
            // An empty or inverted range draws no needle, which also keeps the division by w below
            // away from zero.
            if (value_min < value_max)
            {
                double w;
                double act_value = actval;

                if ( act_value < value_min )
                    act_value = value_min;
                
                if ( act_value > value_max )
                    act_value = value_max;


                w = value_max - value_min;
                act_value = act_value - value_min;
                // Maps the clamped value linearly onto the arc: range 0..100, value 25, start 225
                // and sweep -270 give 225 - 67.5 = 157.5 degrees.
                double alpha = arc_start + arc_arc * act_value / w;

                double mx = Width / 2;
                double my = Height / 2;

                double ax = mx - mx / 12;
                double ay = my - my / 12;
                double dx = mx / 8;
                double dy = my / 8;
                

                double ra = (alpha - 0.5) * Math.PI / 180;
                Point[] dot = new Point[4];
                dot[0] = new Point(mx, my);
                // The needle is a four-point shape: the centre, a short tail point at 0.4 rad on
                // each side of the opposite direction, sized from the one-eighth radii, and the
                // tip at 11/12 of the radius in between.
                dot[1] = CalculatePoint(mx, my, dy, dx, ra + Math.PI + 0.4);
                dot[2] = CalculatePoint(mx, my, ax, ay, ra);
                dot[3] = CalculatePoint(mx, my, dy, dx, ra + Math.PI - 0.4);
  
                Pen pen;
                pen = new Pen(new SolidColorBrush(color_indicator), 1);

                // The fill runs from the inlet colour at the centre to the same colour at half
                // brightness at the edge with its alpha kept, e.g. (200,100,50) fades to
                // (100,50,25).
                Color grad_col = new Color();
                grad_col.A = color_indicatorinlet.A;
                grad_col.B = (byte)(color_indicatorinlet.B / 2);
                grad_col.G = (byte)(color_indicatorinlet.G / 2);
                grad_col.R = (byte)(color_indicatorinlet.R / 2);
                RadialGradientBrush brush = new RadialGradientBrush(
                    color_indicatorinlet, grad_col);

                bool effect_enabled = false;
                // The shadow offset grows with size: Width and Height of 200 give a depth of
                // 400/28 ≈ 14.3. A direction of 315 degrees casts it down and to the right.
                if (shadow)
                {
                    DropShadowBitmapEffect e = new DropShadowBitmapEffect();
                    e.ShadowDepth = (mx + my) / 28;
                    e.Softness = 0.3;
                    e.Direction = 315;

                    // The effect applies to everything drawn until the matching Pop, here the
                    // needle and its hub; the flag makes Pop run only when an effect was pushed,
                    // keeping the drawing stack balanced.
                    drawingContext.PushEffect(e, null);
                    effect_enabled = true;
                }

                DrawShape(drawingContext, dot, pen, brush);
                // The hub circle has 1/14 of each half-dimension as its radii.
                drawingContext.DrawEllipse(brush, pen, new Point(mx, my), 
                    mx / 14, my / 14);
                if (effect_enabled)
                    drawingContext.Pop();
            }
        }

        /// <summary>
        /// A fully transparent background colour skips the sector. The fill goes from half
        /// brightness at the centre to the full colour at the rim, the reverse of the needle's
        /// gradient.
        /// </summary>
        private void DrawBackground(DrawingContext drawingContext)
        {
            Color col = color_back;
            if (col.A != 0)
            {
                double mx = Width / 2;
                double my = Height / 2;
                Color grad_col = new Color();
                grad_col.A = color_back.A;
                grad_col.B = (byte)(color_back.B / 2);
                grad_col.G = (byte)(color_back.G / 2);
                grad_col.R = (byte)(color_back.R / 2);
                RadialGradientBrush brush = new RadialGradientBrush(
                    grad_col, color_back);

                Pen pen;
                pen = new Pen(new SolidColorBrush(color_back), 1);

                // A sweep of 360 degrees or more in either direction draws the whole ellipse
                // instead of a path.
                double a = Math.Abs(arc_arc);

                if (a >= 360)
                {
                    //whole arc -> ellipse
                    drawingContext.DrawEllipse(brush, pen,
                        new Point(mx, my), mx, my);
                }
                else
                {
                    // Start and end points lie on the rim at both ends of the sweep.
                    Point ps = CalculatePoint(mx, my, mx, my,
                        arc_start * Math.PI / 180);
                    Point pe = CalculatePoint(mx, my, mx, my,
                        (arc_start + arc_arc) * Math.PI / 180);

                    PathGeometry p = new PathGeometry();
                    {
                        p.FillRule = FillRule.Nonzero;

                        PathFigure pf = new PathFigure();
                        {
                            pf.StartPoint = ps;
                            pf.IsClosed = true;

                            // The large-arc flag is set beyond 180 degrees, and the sweep
                            // direction follows the sign of arc_arc to match the counter-clockwise
                            // angle convention of CalculatePoint.
                            ArcSegment asg = new ArcSegment(pe, new Size(mx, my), 0,
                                Math.Abs(arc_arc) > 180,
                                (arc_arc >= 0) ? SweepDirection.Counterclockwise :
                                SweepDirection.Clockwise, true);
                            pf.Segments.Add(asg);

                            // Below 180 degrees the figure closes through the centre, giving a pie
                            // slice; from 180 up to 360 it goes back to the start point, so the
                            // shape is the arc plus its chord.
                            if (a < 180)
                            {
                                LineSegment ls = new LineSegment();
                                ls.Point = new Point(mx, my);
                                pf.Segments.Add(ls);
                            }
                            else
                            {
                                LineSegment ls = new LineSegment();
                                ls.Point = ps;
                                pf.Segments.Add(ls);
                            }
                            p.Figures.Add(pf);
                            drawingContext.DrawGeometry(brush, pen, p);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs at least two ticks because the step divides by graduates - 1. A sweep of -270 with
        /// 4 ticks gives a step of -90 degrees and ticks at 225, 135, 45 and -45.
        /// </summary>
        private void DrawGraduates(DrawingContext drawingContext)
        {
            if (graduates > 1)
            {
                double mx = Width / 2;
                double my = Height / 2;
                double rx = mx - mx / 4;
                double ry = my - my / 4;

                
                double d_alpha = arc_arc / (graduates - 1);

                for (uint i = 0; i < graduates; i++)
                {
                    double alpha  = arc_start + i * d_alpha;

                    DrawSingleGraduate(drawingContext, alpha);

                    // Tick values are spread evenly over the range: 0..100 with 5 ticks gives 0,
                    // 25, 50, 75 and 100.
                    double graduate_value = value_min +
                        i * (value_max - value_min) / (graduates - 1);

                    // Label precision follows the range width: up to 1 keeps four decimals, up to
                    // 10 three, up to 100 two, anything wider one.
                    double w = Math.Abs(value_max - value_min);
                    double mult = 10;

                    if (w <= 1)
                        mult = 10000;
                    else if ( w <= 10 )
                        mult = 1000;
                    else if ( w <= 100 )
                        mult = 100;

                    // Adding or subtracting 0.5 before the truncating cast rounds half away from
                    // zero: 2.34567 in a width-10 range becomes 2345.67 + 0.5, cut to 2346, then
                    // divided by 1000 to 2.346.
                    if ( graduate_value >= 0)
                    {
                        graduate_value = 
                            graduate_value * mult + 0.5;
                    }
                    else
                    {
                        graduate_value = 
                            graduate_value * mult - 0.5;
                    }

                    

                    // The cast binds to graduate_value alone, so the division by mult stays in
                    // floating point.
                    graduate_value = (int)graduate_value / mult;

                    // The label sits at 3/4 of the radius, inside the ticks. OnRenderText centres
                    // text on the whole control, so passing the offset from the centre moves the
                    // text's centre onto that point.
                    Point p3 = CalculatePoint(mx, my, rx, ry, alpha * Math.PI / 180);
                    Brush brush = new SolidColorBrush(color_graduates);
                    OnRenderText(drawingContext, graduate_value.ToString(),
                        brush, HorizontalAlignment.Center, VerticalAlignment.Center,
                        font, p3.X - mx, p3.Y - my);

                    if (sub_graduates > 0)
                    {
                        // Minor ticks follow every major tick except the last, so none run past
                        // the end of the arc; with 4 of them each interval is split into 5 equal
                        // steps.
                        if (i < graduates - 1)
                        {
                            for (uint j = 1; j <= sub_graduates; j++)
                            {
                                double sub_alpha = alpha + j * d_alpha / (sub_graduates + 1);
                                DrawSingleSubGraduate(drawingContext, sub_alpha);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// The caption is drawn only when non-empty and its colour is not fully transparent. It is
        /// centred one third of the radius from the centre, opposite the middle of the arc: start
        /// 225 and sweep -270 put the middle at 90 degrees, so the caption lands at 270 degrees,
        /// below the centre.
        /// </summary>
        private void DrawText(DrawingContext drawingContext)
        {
            if (text != null && text != "" )
            {
                Color col = color_text;

                if ( col.A != 0 )
                {
                    double mx = Width / 2;
                    double my = Height / 2;

                    Point p1 = CalculatePoint(mx, my, mx / 3, my / 3,
                        (arc_start + arc_arc / 2 + 180) * Math.PI / 180);

                    OnRenderText(drawingContext, text,
                        new SolidColorBrush(color_text), 
                        HorizontalAlignment.Center, VerticalAlignment.Center,
                        font, p1.X - mx, p1.Y - my);
                }
            }
        }

        /// <summary>
        /// Replaces the frame's rendering without calling it, so the theme is not drawn here. The
        /// needle comes last so it covers ticks, labels and caption.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (background_image != null)
            {
                drawingContext.DrawImage(background_image, 
                    new Rect(0, 0, Width, Height));
            }
            DrawBackground(drawingContext);
            DrawGraduates(drawingContext);
            DrawText(drawingContext);

            DrawIndicator(drawingContext);
        }

        #region ILasalUIControl Members

        /// <summary>
        /// ILasalUIControl is listed again on this class, so these members are mapped anew; they
        /// forward to the same WPF members as in the base class. PointToScreen is not repeated, so
        /// the base class mapping still serves it.
        /// </summary>
        Visibility ILasalUIControl.Visibility
        {
            get
            {
                return Visibility;
            }
            set
            {
                Visibility = value;
            }
        }

        VerticalAlignment ILasalUIControl.VerticalAlignment
        {
            get
            {
                return VerticalAlignment;
            }
            set
            {
                VerticalAlignment = value;
            }
        }

        HorizontalAlignment ILasalUIControl.HorizontalAlignment
        {
            get
            {
                return HorizontalAlignment;
            }
            set
            {
                HorizontalAlignment = value;
            }
        }

        Thickness ILasalUIControl.Margin
        {
            get
            {
                return Margin;
            }
            set
            {
                Margin = value;
            }
        }

        event MouseButtonEventHandler ILasalUIControl.MouseDown
        {
            add
            {
                this.MouseDown += value;
            }
            remove
            {
                this.MouseDown -= value;
            }
        }

        event MouseButtonEventHandler ILasalUIControl.MouseUp
        {
            add
            {
                this.MouseUp += value;
            }
            remove
            {
                this.MouseUp -= value;
            }
        }

        event RoutedEventHandler ILasalUIControl.LostFocus
        {
            add
            {
                this.LostFocus += value;
            }
            remove
            {
                this.LostFocus -= value;
            }
        }

        event RoutedEventHandler ILasalUIControl.GotFocus
        {
            add
            {
                this.GotFocus += value;
            }
            remove
            {
                this.GotFocus -= value;
            }
        }

        #endregion
    }
}
