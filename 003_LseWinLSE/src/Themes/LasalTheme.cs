/*
 * Describes how a control's background and frame are painted with WPF. Ids 1 to 4 select vector
 * frames drawn as rings of 1-pixel lines. Id 0 gives a plain fill. Any other id uses a bitmap
 * frame built from corner, edge and action images loaded from an LseFile. Read fills the insets
 * (Delta_*), the action-image offset, a colour course and two image sets, then derives the minimum
 * size. Render paints into a DrawingContext. GetPadding and GetActionPosition report the client
 * inset and the action-image rectangle from the same deltas and offsets, so those values must stay
 * consistent with what Render draws.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.IO;
using LseWin.LSE.Images;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Picturemask;

namespace LseWin.LSE.Themes
{
    public class LasalTheme : ILasalTheme, IListMember, IDisposable
    {
        /// <summary>
        /// Slot ids that precede each image record in Read. Ids 0–7, 16 and 18 go to Frame0, and
        /// 8–15, 17 and 19 go to the matching slot of Frame1. Within each group the corners come
        /// first (tl, tr, br, bl), then the edges t, r, b, l.
        /// </summary>
        private const byte TID_TL = 0;
        private const byte TID_TR = 1;
        private const byte TID_BR = 2;
        private const byte TID_BL = 3;
        private const byte TID_T = 4;
        private const byte TID_R = 5;
        private const byte TID_B = 6;
        private const byte TID_L = 7;
        private const byte TID_TL_P = 8;
        private const byte TID_TR_P = 9;
        private const byte TID_BR_P = 10;
        private const byte TID_BL_P = 11;
        private const byte TID_T_P = 12;
        private const byte TID_R_P = 13;
        private const byte TID_B_P = 14;
        private const byte TID_L_P = 15;
        private const byte TID_C = 16;
        private const byte TID_C_P = 17;
        private const byte TID_CX = 18;
        private const byte TID_CX_P = 19;

        public ushort Id { get; private set; }

        /// <summary>
        /// Left and top are added to the left/top edge. Right and bottom are added to the
        /// right/bottom edge, so a real inset there is negative: the built-in constructors store
        /// e.g. 2/2/-2/-2, and GetPadding negates them back.
        /// </summary>
        public short Delta_l { get; private set; }
        public short Delta_r { get; private set; }
        public short Delta_t { get; private set; }
        public short Delta_b { get; private set; }

        /// <summary>
        /// Render and RenderAction use Frame0 normally and Frame1 when frame_invers or pressed is
        /// set; IsAction and GetActionPosition look only at Frame0.
        /// </summary>
        public ILasalFrameWork Frame0 { get; private set; }
        public ILasalFrameWork Frame1 { get; private set; }

        /// <summary>
        /// Passed unchanged, together with the background and hatch colours, to every border
        /// image's GetImageSource.
        /// </summary>
        public byte ColorCourse { get; private set; }

        /// <summary>
        /// For built-in ids this is twice the inset, set by the id constructor. For image themes
        /// Read sets it to the larger of the two frames' minima. The copy constructor leaves it at
        /// 1.
        /// </summary>
        public uint MinWidth  { get; private set; }
        public uint MinHeight { get; private set; }

        /// <summary>
        /// Number of 1-pixel lines used by the built-in frames. It is 1 unless the copy constructor
        /// sets it.
        /// </summary>
        private uint frame_thickness;
        private string label;
        /// <summary>
        /// Top-left of the action image; a negative value is measured back from the right or bottom
        /// edge.
        /// </summary>
        private short xpos_cx;
        private short ypos_cx;

        /// <summary>
        /// Uses the label's hash, so every unlabeled theme reports 0.
        /// </summary>
        public int GetCrcOfMember()
        {
            if (label != null) return label.GetHashCode();
            return 0;
        }
        public string GetLabelOfMember()
        {
            return(label);
        }
        public void SetLabelOfMember(string name)
        {
            label = name;
        }

        public void Dispose()
        {
        }

        public LasalTheme()
        {
            Id          = 0;
            Delta_l     = 0;
            Delta_r     = 0;
            Delta_t     = 0;
            Delta_b     = 0;
            xpos_cx     = 0;
            ypos_cx     = 0;
            ColorCourse = 0;
            Frame0      = new LasalFrameWork();
            Frame1      = new LasalFrameWork();
            label       = null;
            frame_thickness = 1;
            MinHeight   = 1;
            MinWidth    = 1;
        }
        /// <summary>
        /// Copies another theme but replaces its insets with a symmetric thickness, e.g. thickness
        /// 3 gives 3/3/-3/-3. Frame0 and Frame1 are assigned by reference, so both themes share the
        /// same frame objects. MinWidth/MinHeight stay at 1 from the default constructor. Id is
        /// kept, so Render picks the same style drawn with the new line count.
        /// </summary>
        public LasalTheme(LasalTheme src, uint thickness) : this()
        {
            short th = (short) thickness;

            Id          = src.Id;
            Delta_l     = th;
            Delta_r     = (short)-th;
            Delta_t     = th;
            Delta_b     = (short)-th;
            xpos_cx     = src.xpos_cx;
            ypos_cx     = src.ypos_cx;
            ColorCourse = src.ColorCourse;
            Frame0      = src.Frame0;
            Frame1      = src.Frame1;
            label       = src.label;
            frame_thickness = thickness;
        }
        /// <summary>
        /// Only ids 1–4 get preset insets: 1 pixel for ids 1 and 2, 2 for id 3, 3 for id 4, with
        /// minimum size twice that. Other ids keep zero insets and minimum 1 until Read supplies
        /// values.
        /// </summary>
        public LasalTheme(ushort id, string name) : this()
        {
            Id    = id;
            label = name;

            if (Id == 1 || Id == 2)
            {
                Delta_l = 1;
                Delta_t = 1;
                Delta_r = -1;
                Delta_b = -1;
                MinWidth  = 2;
                MinHeight = 2;
            }
            else if (Id == 3)
            {
                Delta_l = 2;
                Delta_t = 2;
                Delta_r = -2;
                Delta_b = -2;
                MinWidth  = 4;
                MinHeight = 4;
            }
            else if (Id == 4)
            {  
                Delta_l = 3;
                Delta_t = 3;
                Delta_r = -3;
                Delta_b = -3;
                MinWidth  = 6;
                MinHeight = 6;
            }
        }

        /// <summary>
        /// A missing frame counts as 1×1. The larger width and the larger height are taken
        /// separately, so they may come from different frames.
        /// </summary>
        private void GetMinWidthHeight()
        {
            uint f0_width  = 1;
            uint f1_width  = 1;
            uint f0_height = 1;
            uint f1_height = 1;

            if (Frame0 != null)
            {
                Frame0.GetMinWidthHeight(out f0_width, out f0_height);
            }
            if (Frame1 != null)
            {
                Frame1.GetMinWidthHeight(out f1_width, out f1_height);
            }

            MinWidth  = f0_width > f1_width   ? f0_width : f1_width;
            MinHeight = f0_height > f1_height ? f0_height : f1_height;
        }

        /// <summary>
        /// File layout: id byte; signed 16-bit top, right, bottom, left (note the order); action x
        /// and y; colour-course byte; an image count byte; then count records of slot-id byte plus
        /// image. Nothing is read when the file state is already bad. The result is the file state
        /// after reading.
        /// </summary>
        internal bool Read(LseFile file)
        {
            if (file.GetState())
            {
                byte u08;
                short s16;

                file.Read08(out u08);
                Id = u08;
                file.Read16(out s16);
                Delta_t = s16;
                file.Read16(out s16);
                Delta_r = s16;
                file.Read16(out s16);
                Delta_b = s16;
                file.Read16(out s16);
                Delta_l = s16;
                file.Read16(out s16);
                xpos_cx = s16;
                file.Read16(out s16);
                ypos_cx = s16;
                file.Read08(out u08);
                ColorCourse = u08;

                // The minimum size is recalculated only when this count byte was read
                // successfully, so after a failed count read MinWidth/MinHeight keep their earlier
                // values.
                byte n;
                if (file.Read08(out n))
                {
                    while (n > 0)
                    {
                        n--;

                        byte id;
                        file.Read08(out id);
                        // The image is created for every record before its id is checked. A slot
                        // id outside 0–19 leaves the image unassigned, and a repeated id replaces
                        // the earlier image.
                        LasalImageData img = LasalImageData.Create(file);
                        switch (id)
                        {
                            case TID_TL: 
                                Frame0.Img_tl = img;
                                break;
                            case TID_TR: 
                                Frame0.Img_tr = img;
                                break;
                            case TID_BR: 
                                Frame0.Img_br = img;
                                break;
                            case TID_BL: 
                                Frame0.Img_bl = img;
                                break;
                            case TID_L:
                                Frame0.Img_l = img;
                                break;
                            case TID_R:
                                Frame0.Img_r = img;
                                break;
                            case TID_B:
                                Frame0.Img_b = img;
                                break;
                            case TID_T:
                                Frame0.Img_t = img;
                                break;
                            case TID_C:
                                Frame0.Img_c = img;
                                break;
                            case TID_CX:
                                Frame0.Img_cx = img;
                                break;

                            case TID_TL_P:
                                Frame1.Img_tl = img;
                                break;
                            case TID_TR_P:
                                Frame1.Img_tr = img;
                                break;
                            case TID_BR_P:
                                Frame1.Img_br = img;
                                break;
                            case TID_BL_P:
                                Frame1.Img_bl = img;
                                break;
                            case TID_L_P:
                                Frame1.Img_l = img;
                                break;
                            case TID_R_P:
                                Frame1.Img_r = img;
                                break;
                            case TID_B_P:
                                Frame1.Img_b = img;
                                break;
                            case TID_T_P:
                                Frame1.Img_t = img;
                                break;
                            case TID_C_P:
                                Frame1.Img_c = img;
                                break;
                            case TID_CX_P:
                                Frame1.Img_cx = img;
                                break;
                        }
                    }

                    GetMinWidthHeight();
                }
            }
            return file.GetState();
        }

        /// <summary>
        /// Draws two rings with a band of background between them. The outer ring uses tl/br and
        /// the inner one has the colours swapped. For thickness 6: th1 = 2 and th2 = 4, so the
        /// outer ring covers pixels 0–1, pixels 2–3 show background, and the inner ring starts at
        /// 4. Thickness 1 gives single lines at 0 and 2.
        /// </summary>
        private void FrameEdge(DrawingContext drawingContext, double width, double height, System.Windows.Media.Color actcolback, System.Windows.Media.Color tl, System.Windows.Media.Color br)
        {
            FrameNone(drawingContext, width, height, actcolback);
            if (frame_thickness > 1)
            {
                int th1 = (int)(frame_thickness / 3);
                int th2 = th1 * 2;
                JustFrame3D(drawingContext, 0, 0, (int)width, (int)height, tl, br, th1);
                JustFrame3D(drawingContext, th2, th2, (int)width - th2, (int)height - th2, br, tl, th1);
            }
            else
            {
                JustFrame3D(drawingContext, 0, 0, (int)width, (int)height, tl, br, 1);
                JustFrame3D(drawingContext, 2, 2, (int)width - 2, (int)height - 2, br, tl, 1);
            }
        }

        /// <summary>
        /// Draws a ring in br shifted right and down, then a ring in tl shifted left and up on top
        /// of it, so tl wins where they overlap. For thickness 4, ref_point = 2: the br ring spans
        /// (2,2)–(w,h) and the tl ring spans (0,0)–(w-2,h-2), each 2 lines thick.
        /// </summary>
        private void FrameOverlapped(DrawingContext drawingContext, double width,  double height, System.Windows.Media.Color actcolback, System.Windows.Media.Color tl, System.Windows.Media.Color br)
        {
            FrameNone(drawingContext, width, height, actcolback);
            int iw = (int)width;
            int ih = (int)height;

            if (frame_thickness > 1)
            {
                int ref_point = (int)(frame_thickness / 2);
                JustFrame3D(drawingContext, ref_point, ref_point, iw, ih, br, br, ref_point);
                JustFrame3D(drawingContext, 0, 0, iw - ref_point, ih - ref_point, tl, tl, ref_point);
            }
            else
            {
                JustFrame3D(drawingContext, 1, 1, iw, ih, br, br, 1);
                JustFrame3D(drawingContext, 0, 0, iw - 1, ih - 1, tl, tl, 1);
            }
        }

        /// <summary>
        /// Draws thkness concentric rectangles. The top and left sides use ctl and the bottom and
        /// right sides use cbr. Because left is drawn last and right after top, the top-right
        /// corner pixel takes cbr and the bottom-left takes ctl. A thkness of 0 or 1 draws one
        /// ring.
        /// </summary>
        private void JustFrame3D(DrawingContext drawingContext, int x1, int y1, int x2, int y2, System.Windows.Media.Color ctl, System.Windows.Media.Color cbr, int thkness)
        {
            Pen penTl  = new Pen(new SolidColorBrush(ctl), 1.0);
            Pen penBr = new Pen(new SolidColorBrush(cbr), 1.0);
            // The 0.5 offsets put 1-wide lines on pixel centres so they cover whole pixels. x2 and
            // y2 are exclusive edges, so for x2 = 100 the last column drawn is centred at 99.5.
            double x1d = (double) x1 + 0.5;
            double x2d = (double) x2 - 0.5;
            double y1d = (double) y1 + 0.5;
            double y2d = (double) y2 - 0.5;
            if (thkness > 1)
            {
                for (int cnt = 0; cnt < thkness; cnt++)
                {
                    Point A = new Point(x1d, y1d);
                    Point B = new Point(x2d, y1d);
                    Point C = new Point(x1d, y2d);
                    Point D = new Point(x2d, y2d);

                    drawingContext.DrawLine(penTl, A, B);
                    drawingContext.DrawLine(penBr, C, D);
                    drawingContext.DrawLine(penBr, B, D);
                    drawingContext.DrawLine(penTl, A, C);

                    // Each pass moves every side one pixel inward to draw the next ring.
                    x1d++;
                    y1d++;
                    x2d--;
                    y2d--;
                }
            }
            else
            {
                Point A = new Point(x1d, y1d);
                Point B = new Point(x2d, y1d);
                Point C = new Point(x1d, y2d);
                Point D = new Point(x2d, y2d);

                drawingContext.DrawLine(penTl, A, B);
                drawingContext.DrawLine(penBr, C, D);
                drawingContext.DrawLine(penBr, B, D);
                drawingContext.DrawLine(penTl, A, C);
            }
        }

        /// <summary>
        /// Fills the background and draws one two-colour ring frame_thickness lines deep.
        /// </summary>
        private void Frame3D(DrawingContext drawingContext, double width, double height, System.Windows.Media.Color actcolback, System.Windows.Media.Color tl, System.Windows.Media.Color br)
        {
            FrameNone(drawingContext, width, height, actcolback);
            
            JustFrame3D(drawingContext, 0, 0, (int)width, (int)height, tl, br, (int)frame_thickness);
        }

        /// <summary>
        /// Same as Frame3D, but all four sides use one colour.
        /// </summary>
        private void FrameSingle(DrawingContext drawingContext, double width, double height, System.Windows.Media.Color actcolback, System.Windows.Media.Color color)
        {
            FrameNone(drawingContext, width, height, actcolback);

            JustFrame3D(drawingContext, 0, 0, (int)width, (int)height, color, color, (int) frame_thickness);
        }

        /// <summary>
        /// Fills the whole area with the background and no outline; the other frame methods call
        /// this first so their lines land on a filled area.
        /// </summary>
        private void FrameNone(DrawingContext drawingContext, double width, double height, System.Windows.Media.Color actcolback)
        {
            Brush brush = new SolidColorBrush(actcolback);
            drawingContext.DrawRectangle(brush, null, new Rect(0, 0, width, height));
        }

        /// <summary>
        /// A theme counts as having an action only when the normal frame carries an action image.
        /// </summary>
        public bool IsAction()
        {
            if (Frame0.Img_cx != null) return true;
            return false;
        }

        /// <summary>
        /// Draws the action image at its native size. For a negative offset, e.g. xpos_cx = -20
        /// with width 100, x becomes 80.
        /// </summary>
        public virtual void RenderAction(DrawingContext drawingContext, double width, double height, bool pressed)
        {
            ILasalImageData img_cx = pressed == false ? Frame0.Img_cx : Frame1.Img_cx;

            if (img_cx != null)
            {
                double x = xpos_cx;
                double y = ypos_cx;
                if (x < 0.0)  x = width  + x;
                if (y < 0.0)  y = height + y;

                drawingContext.DrawImage(img_cx.GetImageSource(), new Rect(x, y, (double)img_cx.Width, (double)img_cx.Height));
            }
        }

        /// <summary>
        /// Fills a rounded rectangle with a vertical gradient between a lighter and a darker shade
        /// of the background, then covers all but a 3-pixel rim with the plain background.
        /// frame_invers swaps the gradient's direction.
        /// </summary>
        private void FrameDummy(DrawingContext drawingContext, double width, double height, System.Windows.Media.Color actcolback, bool frame_invers)
        {
            System.Windows.Media.Color cor1 = new System.Windows.Media.Color();
            System.Windows.Media.Color cor2 = new System.Windows.Media.Color();

            // The integer division happens first, giving about 120%. A channel of 200 becomes 20 ×
            // 12 = 240; 250 becomes 300 and is clamped to 255 below.
            int x1 = (actcolback.B / 10) * 12;
            int x2 = (actcolback.G / 10) * 12;
            int x3 = (actcolback.R / 10) * 12;

            cor1.A = actcolback.A;
            cor1.B = x1 > 255 ? (byte)255 : (byte) x1;
            cor1.G = x2 > 255 ? (byte)255 : (byte) x2;
            cor1.R = x3 > 255 ? (byte)255 : (byte) x3;

            cor2.A = actcolback.A;
            // About 80%, e.g. 200 → 160; the largest value is 25 × 8 = 200, so no clamp is needed.
            cor2.B = (byte)((actcolback.B / 10) * 8);
            cor2.G = (byte)((actcolback.G / 10) * 8);
            cor2.R = (byte)((actcolback.R / 10) * 8);


            double angle = 90.0;
            LinearGradientBrush linearGradientBrush;
            if (frame_invers == false) 
            {
                linearGradientBrush = new LinearGradientBrush(cor1, cor2, angle);
            }
            else
            {
                linearGradientBrush = new LinearGradientBrush(cor2, cor1, angle);
            }
            Rect rect = new Rect(0, 0, width, height);


            RectangleGeometry g = new RectangleGeometry(rect, 5.0, 5.0);
            drawingContext.DrawGeometry(linearGradientBrush, null, g);

            g = new RectangleGeometry(new Rect(3, 3, width - 6, height - 6), 4.0, 4.0);
            drawingContext.DrawGeometry(new SolidColorBrush(actcolback), null, g);
        }

        /// <summary>
        /// color_invers swaps background and hatch colours before drawing. frame_invers swaps the
        /// two ring colours for ids 1–4 and picks Frame1 for image themes. Only the image branch
        /// uses the hatch colour and ColorCourse.
        /// </summary>
        virtual public void Render(DrawingContext drawingContext, double width, double height, System.Windows.Media.Color color_back, System.Windows.Media.Color color_hatch, System.Windows.Media.Color color_topleft, System.Windows.Media.Color color_bottomright, bool color_invers, bool frame_invers)
        {
            System.Windows.Media.Color actcolback = color_back;
            System.Windows.Media.Color actcolhatch= color_hatch;

            if (color_invers == true)
            {
                actcolback  = color_hatch;
                actcolhatch = color_back;
            }

            // Ids 0–4 use the vector drawing; any other id uses the bitmap frame. The ids here
            // must match the insets set by the id constructor, or GetPadding will not match the
            // drawing.
            if (Id == 0)
            {
                FrameNone(drawingContext, width, height, actcolback);
            }
            else if (Id == 1)
            {
                if (frame_invers == false) FrameSingle(drawingContext, width, height, actcolback, color_topleft);
                else FrameSingle(drawingContext, width, height, actcolback, color_bottomright);
            }
            else if (Id == 2)
            {
                if (frame_invers) Frame3D(drawingContext, width, height, actcolback, color_bottomright, color_topleft);
                else Frame3D(drawingContext, width, height, actcolback, color_topleft, color_bottomright);
            }
            else if (Id == 3)
            {
                if (frame_invers) FrameOverlapped(drawingContext, width, height, actcolback, color_bottomright, color_topleft);
                else FrameOverlapped(drawingContext, width, height, actcolback, color_topleft, color_bottomright);
            }
            else if (Id == 4)
            {
                if (frame_invers) FrameEdge(drawingContext, width, height, actcolback, color_bottomright, color_topleft);
                else FrameEdge(drawingContext, width, height, actcolback, color_topleft, color_bottomright);
            }            
            else
            {
                // With a fully transparent background an image theme draws nothing at all, not
                // even its border or action images.
                if (actcolback.A != 0)
               {
                    Rect rect; 
                    ILasalFrameWork framework = frame_invers == false ? Frame0 : Frame1;
                    

                    if (framework != null)
                    {
                        ImageSource src;
                        double w;
                        double h;

                        // The inner fill extends one pixel into the border on each side. With
                        // width 100, Delta_l 4 and Delta_r -4: wx = 100 - 4 - 4 + 2 = 94, and the
                        // left edge drops to 3, covering x 3 to 96. The clamp keeps the width at
                        // most the control width.
                        int tldx = Delta_l;
                        int tldy = Delta_t;
                        double wx = width  - tldx + Delta_r + 2;
                        double hy = height - tldy + Delta_b + 2;
                        if (wx > width) wx  = width;
                        if (hy > height) hy = height;

                        if ((wx > 0) && (hy > 0))
                        {
                            if (tldx > 0) tldx--;
                            if (tldy > 0) tldy--;
                            rect = new Rect(tldx, tldy, wx, hy);
                            drawingContext.DrawRectangle(new SolidColorBrush(actcolback), null, rect);
                        }

                        // The top edge is stretched between the corners with one pixel of overlap
                        // at each end. With width 100 and 8-wide corners, w = 86 starting at x 7.
                        // All eight border slots are read here without a null check, so an image
                        // frame needs all of them loaded.
                        w = width - framework.Img_tl.Width - framework.Img_tr.Width + 2;
                        h = framework.Img_t.Height;
                        if ((w > 0) && (h > 0))
                        {
                            src  = framework.Img_t.GetImageSource(actcolback, actcolhatch, ColorCourse);
                            rect = new Rect(framework.Img_tl.Width - 1, 0, w, h);
                            drawingContext.DrawImage(src, rect);
                        }


                        // The bottom edge follows the same rule, aligned to the bottom of the
                        // control.
                        w = width - framework.Img_bl.Width - framework.Img_br.Width + 2;
                        h = framework.Img_b.Height;
                        if ((w > 0) && (h > 0))
                        {
                            src  = framework.Img_b.GetImageSource(actcolback, actcolhatch, ColorCourse);
                            rect = new Rect(framework.Img_bl.Width - 1, height - framework.Img_b.Height, w, h);
                            drawingContext.DrawImage(src, rect);
                        }


                        // The left and right edges are stretched vertically between their corners
                        // with the same one-pixel overlap.
                        w = framework.Img_l.Width;
                        h = height - framework.Img_tl.Height - framework.Img_bl.Height + 2;
                        if ((w > 0) && (h > 0))
                        {
                            src  = framework.Img_l.GetImageSource(actcolback, actcolhatch, ColorCourse);
                            rect = new Rect(0, framework.Img_tl.Height - 1, w, h);
                            drawingContext.DrawImage(src, rect);
                        }

                        w = framework.Img_r.Width;
                        h = height - framework.Img_tr.Height - framework.Img_br.Height + 2;
                        if ((w > 0) && (h > 0))
                        {
                            src  = framework.Img_r.GetImageSource(actcolback, actcolhatch, ColorCourse);
                            rect = new Rect(width - framework.Img_r.Width, framework.Img_tr.Height - 1, w, h);
                            drawingContext.DrawImage(src, rect);
                        }


                        // Corners are drawn after the edges so they cover the overlapping pixels.
                        src  = framework.Img_tl.GetImageSource(actcolback, actcolhatch, ColorCourse);
                        rect = new Rect(0, 0, framework.Img_tl.Width, framework.Img_tl.Height);
                        drawingContext.DrawImage(src, rect);

                        src  = framework.Img_tr.GetImageSource(actcolback, actcolhatch, ColorCourse);
                        rect = new Rect(width - framework.Img_tr.Width, 0, framework.Img_tr.Width, framework.Img_tr.Height);
                        drawingContext.DrawImage(src, rect);

                        src  = framework.Img_bl.GetImageSource(actcolback, actcolhatch, ColorCourse);
                        rect = new Rect(0, height - framework.Img_bl.Height, framework.Img_bl.Width, framework.Img_bl.Height);
                        drawingContext.DrawImage(src, rect);

                        src  = framework.Img_br.GetImageSource(actcolback, actcolhatch, ColorCourse);
                        rect = new Rect(width - framework.Img_br.Width, height - framework.Img_br.Height, framework.Img_br.Width, framework.Img_br.Height);
                        drawingContext.DrawImage(src, rect);

                        // The unpressed action image is always drawn last, on top of the frame; it
                        // comes from Frame0 even when Frame1 drew the border.
                        RenderAction(drawingContext, width, height, false);
                    }
                    else
                    {
                        FrameNone(drawingContext, width, height, actcolback);
                    }
                }
            }
        }

        /// <summary>
        /// Negates the right and bottom offsets into positive margins; theme id 3 gives
        /// Thickness(2,2,2,2).
        /// </summary>
        public System.Windows.Thickness GetPadding()
        {
            return (new Thickness((double) Delta_l, (double) Delta_t, (double) -Delta_r, (double) -Delta_b));
        }
        /// <summary>
        /// Returns inclusive pixel coordinates of the client area. Width 100 with insets 2/-2 gives
        /// X1 = 2 and X2 = 99 - 2 = 97.
        /// </summary>
        public void GetPadding(out ILasalRoom padding, double width, double height)
        {
            padding    = new LasalRoom();
            padding.X1 = Delta_l;
            padding.Y1 = Delta_t;
            padding.X2 = ((int)width - 1) + Delta_r;
            padding.Y2 = ((int)height - 1) + Delta_b;
        }

        /// <summary>
        /// Uses the same position rule as RenderAction. The size comes from Frame0's action image
        /// and is zero when there is none, giving a zero-size rectangle at the position.
        /// </summary>
        public void GetActionPosition(out Point xy1, out Point xy2, double width, double height)
        {
            double x = xpos_cx;
            double y = ypos_cx;
            double w = 0.0;
            double h = 0.0;

            if (x < 0.0)  x = width + x;
            if (y < 0.0)  y = height + y;
            if (Frame0.Img_cx != null)
            {
                w = Frame0.Img_cx.Width;
                h = Frame0.Img_cx.Height;
            }

            xy1 = new Point(x, y);
            xy2 = new Point(x + w, y + h);
        }
    }
}
