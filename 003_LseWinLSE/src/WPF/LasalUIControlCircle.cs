/*
 * A WPF element that draws either a full ellipse filling its Width by Height box or a pie slice of
 * it, with fill and frame colours and a frame thickness. Thickness, ColorFill, ColorFrame, Angle
 * and Arc call InvalidateVisual only when the value actually changes, and OnRender then rebuilds
 * the shape from the current values. The explicit ILasalUIControl members forward to the element's
 * own inherited properties and events.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

using LseWin.LSE.Miscellaneous;
using LseWin.LSE.ILasalUI;


namespace LseWin.LSE.WPF
{
    internal class LasalUIControlCircle : LasalUIControl, ILasalUIControlCircle
    {
        private double thick;
        private Color color_fill;
        private Color color_frame;
        private double angle;
        /// <summary>
        /// Public field: writing it directly skips the Arc setter, so no redraw is requested.
        /// </summary>
        public double arc;

        /////////////////////////////////////////
        public double Thickness
        {
            get { return this.thick; }
            set
            {
                if (this.thick != value)
                {
                    this.thick = value;
                    InvalidateVisual();
                }
            }
        }

        /////////////////////////////////////////
        public Color ColorFill
        {
            get { return this.color_fill; }
            set
            {
                if (this.color_fill != value)
                {
                    this.color_fill = value;
                    InvalidateVisual();
                }
            }
        }

        /////////////////////////////////////////
        public Color ColorFrame
        {
            get { return this.color_frame; }
            set
            {
                if (this.color_frame != value)
                {
                    this.color_frame = value;
                    InvalidateVisual();
                }
            }
        }

        /////////////////////////////////////////
        public double Angle
        {
            get { return this.angle; }
            set
            {
                if (this.angle != value)
                {
                    this.angle = value;
                    InvalidateVisual();
                }
            }
        }

        /////////////////////////////////////////
        public double Arc
        {
            get { return this.arc; }
            set
            {
                if (this.arc != value)
                {
                    this.arc = value;
                    InvalidateVisual();
                }
            }
        }

        /////////////////////////////////////////
        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush brush = new SolidColorBrush(this.color_fill);
            // The pen width starts at 1 and is replaced only by a positive thick, so 0 or a
            // negative value still draws a 1-wide frame.
            Pen pen = new Pen(new SolidColorBrush(this.color_frame), 1);
            pen.StartLineCap = PenLineCap.Round;
            pen.EndLineCap = PenLineCap.Round;
            if (thick > 0) { pen.Thickness = thick; }
            pen.LineJoin = PenLineJoin.Round;
            // Centre and radii come from Width and Height, not the rendered size, so both need
            // explicit values; a 200 by 100 control gives centre (100, 50) and radii 100 and 50.
            double xp = this.Width / 2.0;
            double yp = this.Height / 2.0;

            // An arc of 360 degrees or more in either direction draws the whole ellipse, an arc of
            // 0 draws nothing, and anything else draws a slice.
            if (Math.Abs(this.Arc) >= 360)
            {
                drawingContext.DrawEllipse(
                    brush,
                    pen,
                     new Point(xp, yp), xp, yp);
            }
            else if (this.Arc != 0)
            {
                double start_angle, end_angle;
                // Degrees to radians, so 90 becomes π/2; because y is subtracted below, angles run
                // counterclockwise on screen from the right-hand side, with 90 at the top.
                double start_a_r = this.Angle * 2 * Math.PI / 360;     //Winkel in Rad
                double end_angle_r = (this.Angle + this.Arc) * 2 * Math.PI / 360;  //Winkel in Rad

                double start_x, start_y, end_x, end_y;
                if (this.Width == this.Height)
                {
                    // On a circle the point lies at radius xp along the angle.
                    start_x = xp + xp * Math.Cos(start_a_r);
                    start_y = yp - yp * Math.Sin(start_a_r);
                    end_x = xp + xp * Math.Cos(end_angle_r);
                    end_y = yp - yp * Math.Sin(end_angle_r);
                }
                else
                {
                    // With a = xp, b = yp and tan φ = (a/b)·tan θ, r = sqrt(a²cos²φ + b²sin²φ)
                    // works out to a·b/sqrt(b²cos²θ + a²sin²θ), the ellipse's radius in direction
                    // θ, so the point lands on the ellipse at the true angle. Only squares of cos
                    // φ and sin φ are used, so atan's limited range does no harm. Example: a =
                    // 100, b = 50, θ = 90° gives r ≈ 50 and the point (100, 0), the top of the
                    // box.
                    start_angle = Math.Atan(Math.Tan(start_a_r) * xp / yp);
                    double start_r = Math.Sqrt(Math.Pow(xp, 2) * Math.Pow(Math.Cos(start_angle), 2) + Math.Pow(yp, 2) * Math.Pow(Math.Sin(start_angle), 2));

                    start_x = xp + start_r * Math.Cos(start_a_r);
                    start_y = yp - start_r * Math.Sin(start_a_r);

                    end_angle = Math.Atan(Math.Tan(end_angle_r) * xp / yp);
                    double end_r = Math.Sqrt(Math.Pow(xp, 2) * Math.Pow(Math.Cos(end_angle), 2) + Math.Pow(yp, 2) * Math.Pow(Math.Sin(end_angle), 2));
                    end_x = xp + end_r * Math.Cos(end_angle_r);
                    end_y = yp - end_r * Math.Sin(end_angle_r);
                }
                PathGeometry pg = new PathGeometry();

                pg.FillRule = FillRule.Nonzero;
                PathFigure pf = new PathFigure();
                pf.StartPoint = new Point(start_x, start_y);
                pf.IsClosed = false; //TRUE zeichnet auch noch eine gerade Strecke von Ende zu Anfang.
                // The arc uses the radii xp and yp, takes the large-arc path when more than 180
                // degrees are swept, and turns counterclockwise for a positive Arc to match the
                // angle direction above; for example Angle 0 and Arc 270 sweep from the right side
                // over the top and left to the bottom.
                ArcSegment aps = new ArcSegment(new Point(end_x, end_y), new Size(xp, yp), 0, Math.Abs(this.Arc) > 180 ? true : false, Arc >= 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true);
                pf.Segments.Add(aps);
                // Lines from the arc end to the centre and back to the start turn the arc into a
                // wedge, so fill and frame cover the two radii as well.
                LineSegment ls = new LineSegment();
                ls.Point = new Point(xp, yp);
                pf.Segments.Add(ls);
                ls = new LineSegment();
                ls.Point = new Point(start_x, start_y);
                pf.Segments.Add(ls);
                pg.Figures.Add(pf);
                drawingContext.DrawGeometry(brush, pen, pg);
            }
        }

        /// <summary>
        /// These explicit interface members forward to the inherited properties and events, so code
        /// using ILasalUIControl reaches the same values and handlers as code using the element
        /// directly.
        /// </summary>
        System.Windows.Visibility ILasalUIControl.Visibility
        {
            get { return this.Visibility; }
            set { this.Visibility = value; }
        }

        System.Windows.VerticalAlignment ILasalUIControl.VerticalAlignment
        {
            get { return this.VerticalAlignment; }
            set { this.VerticalAlignment = value; }
        }

        System.Windows.HorizontalAlignment ILasalUIControl.HorizontalAlignment
        {
            get { return this.HorizontalAlignment; }
            set { this.HorizontalAlignment = value; }
        }

        System.Windows.Thickness ILasalUIControl.Margin
        {
            get { return this.Margin; }
            set { this.Margin = value; }
        }

        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseDown
        {
            add { this.MouseDown += value; }
            remove { this.MouseDown -= value; }
        }

        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseUp
        {
            add { this.MouseUp += value; }
            remove { this.MouseUp -= value; }
        }

        event System.Windows.RoutedEventHandler ILasalUIControl.LostFocus
        {
            add { this.LostFocus += value; }
            remove { this.LostFocus -= value; }
        }

        event System.Windows.RoutedEventHandler ILasalUIControl.GotFocus
        {
            add { this.GotFocus += value; }
            remove { this.GotFocus -= value; }
        }
    }//class LasalUIControlCircle
}
