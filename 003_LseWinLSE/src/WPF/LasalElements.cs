/*
 * Holds two unrelated helpers. LasalUIControlTimeAnalog is a WPF control that draws an analog
 * clock face. Setting its hour, minute, second, colour or image redraws it, and OnRender turns the
 * time into three hand angles drawn over an optional image and gradient ellipse.
 * LasalCrc32IndexTable maps a hash of a list member's label to that member's position. It sorts
 * (crc, index) pairs once at construction and answers lookups by binary search. When several
 * members share a hash, it compares labels against the caller's member array.
 */
#define NOCRCINDEX

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Markup;

using LseWin.LSE.Properties;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Project;
using LseWin.LSE.Picturemask;

namespace LseWin.LSE.WPF
{
	internal class LasalUIControlTimeAnalog : LasalUIControlFrame, ILasalUIControlTimeAnalog
	{ 
        protected double second = 0.0;
        public double Second
        {
            get { return this.second; }
            set
            {
                // Every property setter redraws only when the stored value actually changes, so
                // assigning the same value on each update costs no render.
                if (this.second != value)
                {
                    this.second = value;
                    this.InvalidateVisual();
                }
            }
        }
        protected double minute = 0.0;
        public double Minute
        {
            get { return this.minute; }
            set 
            {
                if (this.minute != value)
                {
                    this.minute = value;
                    this.InvalidateVisual();
                }
            }
        }
        protected double hour = 0.0;
        public double Hour
        {
            get { return this.hour; }
            set 
            {
                if (this.hour != value)
                {
                    this.hour = value;
                    this.InvalidateVisual();
                }
            }
        }
        protected Color color_second;
        public Color ColorSecond
        {
            get { return this.color_second; }
            set 
            {
                if (this.color_second != value)
                {
                    this.color_second = value;
                    this.InvalidateVisual();
                }
            }
        }
        protected Color color_minute;
        public Color ColorMinute
        {
            get { return this.color_minute; }
            set
            {
                if (this.color_minute != value)
                {
                    this.color_minute = value;
                    this.InvalidateVisual();
                }
            }
        }
        protected Color color_hour;
        public Color ColorHour
        {
            get { return this.color_hour; }
            set
            {
                if (this.color_hour != value)
                {
                    this.color_hour = value;
                    this.InvalidateVisual();
                }
            }
        }
        protected ImageSource background_image = null;
		public ImageSource BackgroundImage
		{
			get { return this.background_image; }
			set 
            { if (this.background_image != value) { 
                this.background_image = value;
                this.InvalidateVisual(); 
            } }
		}
        /// <summary>
        /// Returns the point at angle ra (radians, counter-clockwise from the positive x axis) on
        /// the ellipse centred at (mx, my) with radii rx and ry.
        /// </summary>
        private Point CalculatePoint( double mx, double my, double rx, double ry, double ra )
        {
            Point dot = new Point();
            if (rx == ry)
            {
                dot.X = mx + rx * Math.Cos(ra);
                // The sine term is subtracted because WPF's y axis points down, so positive angles
                // turn counter-clockwise on screen.
                dot.Y = my - ry * Math.Sin(ra);
            }
            else
            {
                // w is the ellipse's parametric angle for the polar angle ra, since tan w = tan
                // ra·rx/ry. r is then the distance from the centre to (rx·cos w, ry·sin w), so the
                // point lies on the ellipse along direction ra.
                double w = Math.Atan(Math.Tan(ra) * rx / ry);
                double r = Math.Sqrt(Math.Pow(rx, 2.0) * Math.Pow(Math.Cos(w), 2.0) + Math.Pow(ry, 2.0) * Math.Pow(Math.Sin(w), 2.0));
                dot.X = mx + r * Math.Cos(ra);
                dot.Y = my - r * Math.Sin(ra);
            }
            return dot;
        }

        /// <summary>
        /// Draws the points as one closed polygon, with a segment from each point to the next and
        /// back to the first, filled with brush and outlined with pen.
        /// </summary>
        private void DrawShape(DrawingContext drawingContext, Point[] dot, System.Windows.Media.Pen pen, System.Windows.Media.Brush brush)
        {
            PathGeometry pathGeometry = new PathGeometry();
            pathGeometry.FillRule = FillRule.Nonzero;
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = dot[0];
            pathFigure.IsClosed = true;
            for (int i = 1; i < dot.Length; i++)
            {
                LineSegment lineSegment = new LineSegment();
                lineSegment.Point = dot[i];
                pathFigure.Segments.Add(lineSegment);
            }
            pathGeometry.Figures.Add(pathFigure);
            drawingContext.DrawGeometry(brush, pen, pathGeometry);
        }

        private void DrawIndicator(DrawingContext drawingContext, double alpha, Color col, double len)
        {
            // alpha comes in as a fraction of a full turn and becomes degrees, with 0 at 90°
            // (twelve o'clock), growing clockwise. Example: 0.25 → 90 − 90 = 0°, which points at
            // three o'clock.
            alpha = 90.0 + 360.0 * (-alpha);            
            double mx = Width / 2.0;
            double my = Height / 2.0;
            // The tip radius is len times eleven twelfths of the half-size, so len 1 keeps the tip
            // just inside the face. The tail radius is a tenth of the half-size scaled by len.
            double rx = len * (mx - mx / 12.0);
            double ry = len * (my - my / 12.0);
            double rx1 = len * (mx / 10.0);
            double ry1 = len * (my / 10.0);
            double ra = (alpha - 0.5) * Math.PI / 180;
            Point[] dot = new Point[4];
            dot[0] = new Point(mx, my);
            // The two tail points sit 0.4 rad either side of the opposite direction. Together with
            // the centre and the tip, they give the hand its four-point kite shape.
            dot[1] = CalculatePoint(mx, my, ry1, rx1, ra + Math.PI + 0.4);  // breite der Zeigerspitze
            dot[2] = CalculatePoint(mx, my, rx, ry, ra); // Länge des Zeigers
            dot[3] = CalculatePoint(mx, my, ry1, rx1, ra + Math.PI - 0.4);
            System.Windows.Media.Pen pen = new System.Windows.Media.Pen(new SolidColorBrush(col), 1);
            Color col2 = new Color();
            col2.A = this.color_hour.A;
            col2.B = (byte)(col.B / 2);
            col2.G = (byte)(col.G / 2);
            col2.R = (byte)(col.R / 2);
            // Fills the hand with a radial gradient from its colour to half that colour's
            // brightness.
            RadialGradientBrush brush = new RadialGradientBrush(col, col2);
            DrawShape(drawingContext, dot, pen, brush);
        }        
        
        private void DrawBackground(DrawingContext drawingContext)
        {
            // The image is stretched over the whole control. The gradient ellipse is drawn on top
            // of it only when the back colour is not fully transparent.
            if (this.background_image != null)
                drawingContext.DrawImage(this.background_image, new System.Windows.Rect(0, 0, this.Width, this.Height));
            if (this.color_back != null && this.color_back.A != 0)
            {
                double mx = this.Width / 2.0;
                double my = this.Height / 2.0;
                Color col = new Color();
                col.A = this.color_back.A;
                col.B = (byte)(this.color_back.B / 2);
                col.G = (byte)(this.color_back.G / 2);
                col.R = (byte)(this.color_back.R / 2);
                RadialGradientBrush brush = new RadialGradientBrush(this.color_back, col);
                System.Windows.Media.Pen pen = new System.Windows.Media.Pen(new SolidColorBrush(col), 1);
                drawingContext.DrawEllipse(brush, pen, new Point(mx, my), mx, my);
            }
        }                        

        protected override void OnRender(DrawingContext drawingContext)
        {            
            DrawBackground(drawingContext);

            // The hour hand's fraction is the seconds elapsed in a 12-hour cycle divided by 43200.
            // Example: 3:00:00 → 10800 / 43200 = 0.25, a quarter turn. Each part is taken modulo
            // its range first, so hour 15 draws like 3.
            double sec = this.hour % 12.0;
            sec = sec * 60 + this.minute % 60.0;
            sec = sec * 60 + this.second % 60.0;
            this.DrawIndicator(drawingContext, sec / 43200, this.color_hour, 0.7);
            
            // The minute hand also moves with the seconds. Example: 15:30 → 930 / 3600 ≈ 0.258 of
            // a turn.
            sec = this.minute % 60.0;
            sec = sec * 60 + this.second % 60.0;
            this.DrawIndicator(drawingContext, sec / 3600, this.color_minute, 0.85);
            
            // The second hand is drawn last and longest (0.95), so it lies over the other two
            // hands.
            this.DrawIndicator(drawingContext, this.second % 60.0 / 60, this.color_second, 0.95);
        }

        #region ILasalUIControl Members
        /// <summary>
        /// These explicit ILasalUIControl members only forward to the matching WPF properties and
        /// events of the control itself.
        /// </summary>
        Visibility ILasalUIControl.Visibility
        {
            get { return base.Visibility; }
            set { base.Visibility = value; }
        }

        VerticalAlignment ILasalUIControl.VerticalAlignment
        {
            get { return this.VerticalAlignment; }
            set { this.VerticalAlignment = value;}
        }

        HorizontalAlignment ILasalUIControl.HorizontalAlignment
        {
            get { return this.HorizontalAlignment; }
            set { this.HorizontalAlignment = value; }
        }

        Thickness ILasalUIControl.Margin
        {
            get { return this.Margin; }
            set { this.Margin = value; }
        }

        event MouseButtonEventHandler ILasalUIControl.MouseDown
        {
            add { base.MouseDown += value; }
            remove { base.MouseDown -= value; }
        }

        event MouseButtonEventHandler ILasalUIControl.MouseUp
        {
            add { base.MouseUp += value; }
            remove { base.MouseUp -= value; }
        }

        event RoutedEventHandler ILasalUIControl.LostFocus
        {
            add { base.LostFocus += value; }
            remove { base.LostFocus -= value; }
        }

        event RoutedEventHandler ILasalUIControl.GotFocus
        {
            add { base.GotFocus += value; }
            remove { base.GotFocus -= value; }
        }
		#endregion
	}
}
namespace LseWin.LSE.Miscellaneous
{
    /// <summary>
    /// Looks up members by hash in a sorted array instead of scanning every label. A result of
    /// uint.MaxValue means not found throughout.
    /// </summary>
    internal class LasalCrc32IndexTable
    {
        /// <summary>
        /// Pairs of (hash, position in the source array), sorted by hash ascending. The array stays
        /// null when the table was built from a null array, and then every lookup returns
        /// uint.MaxValue.
        /// </summary>
        LasalCrc32IndexTable.CrcIndex[] crcindex;

        public LasalCrc32IndexTable(IListMember[] src)
        {
            this.Make(src);
        }

        public uint GetIndex(int crc)
        {
            return this.GetIndex(crc, null, null);
        }

        /// <summary>
        /// The key is the label's string GetHashCode, so this finds only entries whose stored crc
        /// equals that value. A null label returns uint.MaxValue.
        /// </summary>
        public uint GetIndex(string label, IListMember[] src)
        {
            if (label != null)
                return this.GetIndex(label.GetHashCode(), label, src);
            return uint.MaxValue;
        }

        public uint GetIndex(int crc, string label, IListMember[] src)
        {
            uint res = uint.MaxValue;
            if (this.crcindex != null)
                {                
                bool dub;
                // Find returns the first slot of the run of entries that share crc, and sets dub
                // when that run holds more than one entry.
                res = this.Find(out dub, crc);
                if (res < this.crcindex.Length)
                {
                    // When the hash is shared and a label and source array are given, the run is
                    // walked and the first member whose label equals the requested one is
                    // returned. If none matches, the result is uint.MaxValue rather than a guess.
                    if (dub && label != null && src != null)
                    {
                        for (; res < this.crcindex.Length && this.crcindex[res].crc == crc; ++res)

                        {
                            uint idx = this.crcindex[res].index;
                            if (idx < this.crcindex.Length)
                            {
                                string item = src[idx].GetLabelOfMember();
                                if (item != null && label.Equals(item))
                                    return idx;
                            }
                        }
                        return uint.MaxValue;
                    }
                    // Without duplicates, or without a label to tell them apart, the first entry
                    // of the run is returned.
                    return this.crcindex[res].index;
                }
                else
                    res = uint.MaxValue;
            }
            return res;
        }

        private void Make(IListMember[] src)
        {
            if (src != null)
            {
                this.crcindex = new LasalCrc32IndexTable.CrcIndex[src.Length];
                for (uint idx = 0; idx < src.Length; ++idx)
                {
                    this.crcindex[idx] = new LasalCrc32IndexTable.CrcIndex();
                    this.crcindex[idx].index = idx;
                    this.crcindex[idx].crc = src[idx].GetCrcOfMember();
                }
            }
            // Array.Sort orders the entries by hash through CrcIndex.CompareTo. It is not a stable
            // sort, so entries with equal hashes may end up in any order.
            if (this.crcindex != null)
                Array.Sort(this.crcindex);
        }

        /// <summary>
        /// Binary search over anz entries starting at start. It returns the slot of some entry
        /// equal to crc, not necessarily the first one. Example: start 0, anz 5 → mid 2; the left
        /// half is 0..1 (anz/2 = 2) and the right half is 3..4 ((anz−1)/2 = 2).
        /// </summary>
        private uint FindSub(uint start, uint anz, int crc)
        {
            if (anz > 0)
            {
                uint mid = start + anz / 2;
                int mcrc = this.crcindex[mid].crc;
                if (crc < mcrc)
                    return this.FindSub(start, anz / 2, crc);
                else if (crc > mcrc)
                    return this.FindSub(mid + 1, (anz - 1) / 2, crc);
                else
                    return mid;
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// Tables of one entry are compared directly, and an empty table returns uint.MaxValue.
        /// Larger tables use FindSub, whose not-found result of uint.MaxValue passes through
        /// unchanged.
        /// </summary>
        private uint Find(out bool multhash, int crc)
        {
            multhash = false;
            if (this.crcindex.Length > 1)
            {
                uint res = this.FindSub(0, (uint)crcindex.Length, crc);
                if (res < this.crcindex.Length)
                {
                    // Steps back to the first entry of the run of equal hashes, so the caller can
                    // scan the whole run forward.
                    for (; res > 0 && crc == this.crcindex[res-1].crc; --res)
                        ;
                    // The hash counts as shared when the entry after the first one in the run has
                    // the same hash.
                    if (res < (this.crcindex.Length-1) && crc == this.crcindex[res + 1].crc)
                        multhash = true;
                }
                return res;
            }
            else if (this.crcindex.Length == 1 && this.crcindex[0].crc == crc)
                return 0;
            return uint.MaxValue;
        }

        private struct CrcIndex : IComparable
        {
            public int crc;
            public uint index;

            /// <summary>
            /// Orders by crc only; the index plays no part. A null argument sorts after this entry,
            /// and an object of another type compares as equal.
            /// </summary>
            public int CompareTo(object obj)
            {
                if (obj != null)
                {
                    if (obj is LasalCrc32IndexTable.CrcIndex)
                    {
                        LasalCrc32IndexTable.CrcIndex s = (LasalCrc32IndexTable.CrcIndex)obj;
                        if (this.crc < s.crc)
                            return -1;
                        else if (this.crc > s.crc)
                            return 1;
                    }
                    return 0;
                }
                return -1;
            }
        }
    }
}
