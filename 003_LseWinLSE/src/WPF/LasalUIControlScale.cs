/*
 * A WPF scale control that draws a background image, its inherited frame, and a row or column of
 * labelled ticks from ValueMin to ValueMax. Graduates counts the major ticks including both ends,
 * and SubGraduates minor ticks fill each gap between them. A horizontal scale puts its axis at the
 * top or bottom according to VerticalContentAlignment; a vertical one puts it at the left or right
 * according to HorizontalContentAlignment. Property setters repaint only on change.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
    class LasalUIControlScale : LasalUIControlFrame, ILasalUIControlScale
    {
        protected double value_min;
        protected double value_max;
        /// <summary>
        /// Both counts are doubles; the loops compare unsigned counters against them, and nothing
        /// is drawn unless graduates exceeds 1.
        /// </summary>
        protected double graduates;
        protected double sub_graduates;
        protected Color color_graduates;
        protected Color color_sub_graduates;
        protected LseWin.LSE.FontList.ILasalFont font;
        protected ImageSource background_image;
        protected bool horizontal;
        protected HorizontalAlignment horiz_contalign;
        protected VerticalAlignment vert_contalign;

        #region ILasalUIControl Member
        /// <summary>
        /// These explicit members forward to the inherited WPF members of the same name, so the
        /// control can be driven through ILasalUIControl.
        /// </summary>
        Visibility LseWin.LSE.ILasalUI.ILasalUIControl.Visibility
        { get { return Visibility; } set { Visibility = value; } }

        VerticalAlignment LseWin.LSE.ILasalUI.ILasalUIControl.VerticalAlignment
        { get { return VerticalAlignment; } set { VerticalAlignment = value; } }

        HorizontalAlignment LseWin.LSE.ILasalUI.ILasalUIControl.HorizontalAlignment
        { get { return HorizontalAlignment; } set { HorizontalAlignment = value; } }

        Thickness LseWin.LSE.ILasalUI.ILasalUIControl.Margin
        { get { return Margin; } set { Margin = value; } }

        event MouseButtonEventHandler LseWin.LSE.ILasalUI.ILasalUIControl.MouseDown
        { add { MouseDown += value; } remove { MouseDown -= value; } }

        event MouseButtonEventHandler LseWin.LSE.ILasalUI.ILasalUIControl.MouseUp
        { add { MouseUp += value; } remove { MouseUp -= value; } }
        event RoutedEventHandler LseWin.LSE.ILasalUI.ILasalUIControl.LostFocus
        { add { LostFocus += value; } remove { LostFocus -= value; } }

        event RoutedEventHandler LseWin.LSE.ILasalUI.ILasalUIControl.GotFocus
        { add { GotFocus += value; } remove { GotFocus -= value; } }
        #endregion

        #region ILasalUIControlScale Member
        /// <summary>
        /// Each setter calls InvalidateVisual only when the value really changes, which queues a
        /// new OnRender; assigning the same value costs no repaint.
        /// </summary>
        public double ValueMin { get { return value_min; } set { if (value_min != value) { value_min = value; InvalidateVisual(); } } }
        public double ValueMax { get { return value_max; } set { if (value_max != value) { value_max = value; InvalidateVisual(); } } }
        public double Graduates { get { return graduates; } set { if (graduates != value) { graduates = value; InvalidateVisual(); } } }
        public double SubGraduates { get { return sub_graduates; } set { if (sub_graduates != value) { sub_graduates = value; InvalidateVisual(); } } }
        public Color ColorGraduates { get { return color_graduates; } set { if (color_graduates != value) { color_graduates = value; InvalidateVisual(); } } }
        public Color ColorSubGraduates { get { return color_sub_graduates; } set { if (color_sub_graduates != value) { color_sub_graduates = value; InvalidateVisual(); } } }
        public LseWin.LSE.FontList.ILasalFont Font { get { return font; } set { if (font != value) { font = value; InvalidateVisual(); } } }
        public ImageSource BackgroundImage { get { return background_image; } set { if (background_image != value) { background_image = value; InvalidateVisual(); } } }
        public bool Horizontal { get { return horizontal; } set { if (horizontal != value) { horizontal = value; InvalidateVisual(); } } }
        public HorizontalAlignment HorizontalContentAlignment { get { return horiz_contalign; } set { if (horiz_contalign != value) { horiz_contalign = value; InvalidateVisual(); } } }
        public VerticalAlignment VerticalContentAlignment { get { return vert_contalign; } set { if (vert_contalign != value) { vert_contalign = value; InvalidateVisual(); } } }

        #endregion

        #region Draw Member
        /// <summary>
        /// The image is stretched over the full Width by Height, and base.OnRender runs after it so
        /// the frame paints over the image.
        /// </summary>
        void DrawBackground(DrawingContext drawingContext)
        {
            if (background_image != null)
            {
                drawingContext.DrawImage(background_image, new Rect(0, 0, Width, Height));
            }
            base.OnRender(drawingContext);
        }
        void DrawGraduates(DrawingContext drawingContext)
        {
            // The guard keeps graduates - 1 away from zero in the spacing and value formulas; with
            // 0 or 1 only the background is drawn.
            if (graduates > 1)
            {
                Pen pen_graduates = new Pen(new SolidColorBrush(color_graduates), 1);
                Pen pen_subgraduates = new Pen(new SolidColorBrush(color_sub_graduates), 1);
                Brush brush_text = new SolidColorBrush(color_graduates);
                if (horizontal)
                {
                    // Major ticks are a third of the height and minor ticks a sixth, so a Height
                    // of 30 gives 10 and 5.
                    double radiusY = Height / 3.0;
                    double subradiusY = Height / 6.0;
                    // The gap between major ticks: Width 200 with 5 graduates gives 50, so the
                    // ticks fall at 200, 150, 100, 50 and 0.
                    double distY = Width / (graduates - 1);
                    // The axis runs along the bottom or top edge; the 0.5 shift centres the
                    // one-wide pen on a pixel row so the line stays sharp.
                    if (vert_contalign == VerticalAlignment.Bottom)
                        drawingContext.DrawLine(pen_graduates, new Point(0, Height + 0.5), new Point(Width, Height + 0.5));
                    else drawingContext.DrawLine(pen_graduates, new Point(0, 0.5), new Point(Width, 0.5));
                    for (uint i = 0; i < graduates; i++)
                    {
                        // Ticks are placed from the right edge leftwards; the row is symmetric, so the
                        // label of value_min, drawn at Width - posx, sits at the left end.
                        double posx = Width - i * distY;
                        if (vert_contalign == VerticalAlignment.Bottom)
                            drawingContext.DrawLine(pen_graduates, new Point(posx + 0.5, Height - radiusY), new Point(posx + 0.5, Height));
                        else
                            drawingContext.DrawLine(pen_graduates, new Point(posx + 0.5, 0), new Point(posx + 0.5, radiusY));

                        // Linear interpolation between the ends: min 0, max 100 and 5 graduates
                        // give 25 for i = 1.
                        double number = value_min + i * (value_max - value_min) / (graduates - 1);
                        // Together with the next line, rounds half away from zero to one decimal:
                        // 33.333 becomes 333.83, truncates to 333 and gives 33.3; -2.46 becomes
                        // -25.1, truncates to -25 and gives -2.5.
                        number = number >= 0 ? number * 10 + 0.5 : number * 10 - 0.5;
                        number = (int)number / 10.0;
                        // Text offsets are measured from the control centre, so Width / 2 - posx
                        // puts label i at Width - posx, which is also a tick.
                        if (vert_contalign == VerticalAlignment.Bottom)
                            OnRenderText(drawingContext, number.ToString(), brush_text, HorizontalAlignment.Center, VerticalAlignment.Bottom, font, Width / 2 - posx, -radiusY);
                        else OnRenderText(drawingContext, number.ToString(), brush_text, HorizontalAlignment.Center, VerticalAlignment.Top, font, Width / 2 - posx, radiusY);

                        // Minor ticks fill the gap to the left of tick i; the last tick is skipped
                        // because its gap would lie past the left edge. With distY 50 and 4 sub
                        // graduates, subx is posx - 40, - 30, - 20 and - 10.
                        if (sub_graduates > 0 && i < (graduates - 1))
                            for (uint j = 1; j <= sub_graduates; j++)
                            {
                                double subx = posx - distY + j * distY / (sub_graduates + 1);
                                if (vert_contalign == VerticalAlignment.Bottom)
                                    drawingContext.DrawLine(pen_subgraduates, new Point(subx + 0.5, Height - subradiusY), new Point(subx + 0.5, Height));
                                else drawingContext.DrawLine(pen_subgraduates, new Point(subx + 0.5, 0), new Point(subx + 0.5, subradiusY));
                            }
                    }
                }
                else
                {
                    // The vertical axis runs along the right or left edge, again shifted by 0.5
                    // for a sharp line.
                    if (horiz_contalign == HorizontalAlignment.Right)
                        drawingContext.DrawLine(pen_graduates, new Point(Width + 0.5, 0), new Point(Width + 0.5, Height));
                    else
                        drawingContext.DrawLine(pen_graduates, new Point(0.5, 0), new Point(0.5, Height));
                    // Tick lengths are a third and a sixth of the width. Labels are inset from the
                    // axis side by the sixth.
                    double radiusX = Width / 3.0;
                    double subradiusX = Width / 6.0;
                    double distY = Height / (graduates - 1);
                    for (uint i = 0; i < graduates; i++)
                    {
                        // i = 0 is at the bottom, so value_min is labelled at the bottom and
                        // value_max at the top; Height 100 with 3 graduates gives posy 100, 50 and
                        // 0.
                        double posy = Height - i * distY;

                        if (horiz_contalign == HorizontalAlignment.Right)
                            drawingContext.DrawLine(pen_graduates, new Point(Width - radiusX, posy + 0.5), new Point(Width, posy + 0.5));
                        else
                            drawingContext.DrawLine(pen_graduates, new Point(0, posy + 0.5), new Point(radiusX, posy + 0.5));

                        double number = value_min + i * (value_max - value_min) / (graduates - 1);
                        number = number >= 0 ? number * 10 + 0.5 : number * 10 - 0.5;
                        number = (int)number / 10.0;
                        // The vertical offset is measured from the control centre, so posy -
                        // Height / 2 lines the label up with tick i before the extra 8 shift
                        // upward. The negative horizontal offset moves right-anchored text in from
                        // the right edge.
                        if (horiz_contalign == HorizontalAlignment.Right)
                            OnRenderText(drawingContext, number.ToString(), brush_text, HorizontalAlignment.Right, VerticalAlignment.Center, font, -subradiusX, posy - Height / 2 - 8);
                        else OnRenderText(drawingContext, number.ToString(), brush_text, HorizontalAlignment.Left, VerticalAlignment.Center, font, subradiusX, posy - Height / 2 - 8);

                        if (sub_graduates > 0 && i < (graduates - 1))
                        {
                            for (uint j = 1; j <= sub_graduates; j++)
                            {
                                // Minor ticks lie between posy - distY and posy, that is in the
                                // gap above tick i.
                                double suby = posy - distY + j * distY / (sub_graduates + 1);
                                if (horiz_contalign == HorizontalAlignment.Right)
                                    drawingContext.DrawLine(pen_subgraduates, new Point(Width - subradiusX, suby + 0.5), new Point(Width, suby + 0.5));
                                else drawingContext.DrawLine(pen_subgraduates, new Point(0, suby + 0.5), new Point(subradiusX, suby + 0.5));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The background and frame are drawn first, so the ticks and labels always end up on top.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            DrawBackground(drawingContext);
            DrawGraduates(drawingContext);
        }
        #endregion
    }
}
