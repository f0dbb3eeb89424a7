/*
 * Draws a themed frame around a control and lays out text inside it. The colours, inversion flags
 * and theme live in fields whose setters request a redraw only when the value changes. OnRender
 * hands them, with the element's Width and Height, to the theme. GetPadding asks the theme for the
 * inner area or falls back to the whole element, and OnRenderText uses that area to place and wrap
 * strings for subclasses that draw labels.
 */
using System.Windows;
using System.Windows.Media;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
    class LasalUIControlFrame : LasalUIControl
    {
        #region private fields

        /// <summary>
        /// Protected so derived controls can paint with the same colours; writing the fields
        /// directly skips InvalidateVisual, unlike the property setters.
        /// </summary>
        protected Color color_hatch;
        protected Color color_back;
        protected Color color_tl;
        protected Color color_br;
        /// <summary>
        /// Both flags are passed unchanged to the theme's Render; what they look like is decided by
        /// the theme.
        /// </summary>
        private bool theme_invers;
        private bool color_invers;
        /// <summary>
        /// While null, OnRender draws nothing and GetPadding falls back to the full element area.
        /// </summary>
        private LseWin.LSE.Themes.ILasalTheme theme;

        #endregion

        #region public interface

        public Color ColorHatch
        {
            get
            {
                return color_hatch;
            }

            set
            {
                // Comparing first means reassigning an unchanged colour causes no extra render
                // pass; the setters below follow the same pattern.
                if ( color_hatch != value )
                {
                    color_hatch = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorBackground
        {
            get
            {
                return color_back;
            }

            set
            {
                if ( color_back != value )
                {
                    color_back = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorTopLeft
        {
            get
            {
                return color_tl;
            }

            set
            {
                if ( color_tl != value )
                {
                    color_tl = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorBottomRight
        {
            get
            {
                return color_br;
            }

            set
            {
                if ( color_br != value )
                {
                    color_br = value;
                    InvalidateVisual();
                }
            }
        }

        public bool ThemeInvert
        {
            get
            {
                return theme_invers;
            }

            set
            {
                if ( theme_invers != value )
                {
                    theme_invers = value;
                    InvalidateVisual();
                }
            }
        }

        public bool ColorInvert
        {
            get
            {
                return color_invers;
            }

            set
            {
                if ( color_invers != value )
                {
                    color_invers = value;
                    InvalidateVisual();
                }
            }
        }

        public LseWin.LSE.Themes.ILasalTheme Theme
        {
            get
            {
                return theme;
            }

            set
            {
                // Themes are compared by reference, so a different theme object with identical
                // settings still triggers a redraw.
                if ( theme != value )
                {
                    theme = value;
                    InvalidateVisual();
                }
            }
        }

        #endregion

        public LasalUIControlFrame()
        {
            theme_invers = false;
            color_invers = false;
            theme = null;
        }

        /// <summary>
        /// Uses the explicitly set Width and Height rather than ActualWidth and ActualHeight, so
        /// those two properties must be assigned for the theme to get real dimensions.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if ( theme != null )
            {
                theme.Render( drawingContext, Width, Height, color_back, color_hatch, 
                    color_tl, color_br, color_invers, theme_invers );
            }
        }

        #region IPadding implementation

        /// <summary>
        /// Returns the inner drawing area as inclusive pixel coordinates. Without a theme it is the
        /// whole element: Width 100 and Height 40 give (0,0)-(99,39).
        /// </summary>
        public void GetPadding(out LseWin.LSE.Picturemask.ILasalRoom padding)
        {
            if ( theme != null )
            {
                theme.GetPadding( out padding, Width, Height );
            }
            else
            {
                padding = new LseWin.LSE.Picturemask.LasalRoom(); 
                padding.X1 = 0;
                padding.Y1 = 0;
                // The cast truncates, so a Width of 100.7 still yields X2 = 99.
                padding.X2 = (int)Width - 1;
                padding.Y2 = (int)Height - 1;

            }
        }

        /// <summary>
        /// Counts lines as one plus the number of '\n' characters: "a\nb" gives 2 and an empty
        /// string gives 1; a lone '\r' does not start a new line here.
        /// </summary>
        private int GetLineCount( string txt )
        {
            int li = 1;
            string str = txt;
            foreach( char c in str )
            {
                if ( c == '\n' ) li++;
            }
            return li;
        }

        /// <summary>
        /// Draws text aligned within the padding area and then shifted by dx and dy. Null or empty
        /// text draws nothing. Without a font it falls back to Arial at 10 pt, culture 1033,
        /// left-to-right.
        /// </summary>
        protected void OnRenderText( DrawingContext drawingContext, string text, 
            Brush brush, HorizontalAlignment h_align, VerticalAlignment v_align, 
            LseWin.LSE.FontList.ILasalFont font, double dx, double dy)
        {
            if ( text != null && text != "" )
            {
                FormattedText ft = null;

                if ( font != null )
                {
                    ft = new FormattedText(text, font.CultureInfo, font.FlowDirection,
                        font.TypeFace, font.FontPtSize, brush);
                }
                else
                {
                    ft = new FormattedText(text, new System.Globalization.CultureInfo(1033, false),
                        FlowDirection.LeftToRight,
                        new Typeface("Arial"),
                        (double)new FontSizeConverter().ConvertFrom("10pt"),
                        brush);
                }

                LseWin.LSE.Picturemask.ILasalRoom pad;

                // Padding is fetched on every call, so a changed theme or size takes effect on the
                // next render.
                GetPadding(out pad);

                double tyoffset = 0;
                double txoffset = 0;

                double txheight = 0;

                // Top and Bottom align within the padded rows; Center ignores padding and centres
                // on the whole Height, e.g. Height 40 and text height 12 give an offset of 14. Any
                // other value, such as Stretch, falls through to bottom alignment.
                if ( v_align == VerticalAlignment.Top)
                {
                    txheight = pad.Y2 - pad.Y1 + 1;
                    tyoffset = pad.Y1;
                }
                else if (v_align == VerticalAlignment.Center)
                {
                    txheight = Height;
                    tyoffset = (Height - ft.Height) / 2;
                }
                else
                {
                    txheight = pad.Y2 - pad.Y1 + 1;
                    // Puts the text's bottom edge on the last padded row: Y2 = 39 and text height
                    // 12 place its top at 27.
                    tyoffset = pad.Y2 - ft.Height;
                }

                // The height limit is only ever raised to the area height, never lowered below its
                // current value.
                if (txheight > ft.MaxTextHeight)
                    ft.MaxTextHeight = txheight;

                // Left and Right both start at X1 and limit the width to the padded span, letting
                // TextAlignment push right-aligned text towards X2; Center spans the full Width
                // from x = 0. Stretch falls into the right-aligned branch.
                if ( h_align == HorizontalAlignment.Left)
                {
                    ft.TextAlignment = TextAlignment.Left;
                    txoffset = pad.X1;
                    ft.MaxTextWidth = pad.X2 - pad.X1 + 1;
                }
                else if ( h_align == HorizontalAlignment.Center)
                {
                    ft.TextAlignment = TextAlignment.Center;
                    ft.MaxTextWidth = Width;
                }
                else
                {
                    ft.TextAlignment = TextAlignment.Right;
                    txoffset = pad.X1;
                    ft.MaxTextWidth = pad.X2 - pad.X1 + 1;
                }

                if ( font != null )
                {
                    if ( font.Bold )
                        ft.SetFontWeight(FontWeights.Bold);
                }

                // With trimming off and MaxLineCount set to the number of explicit lines, wrapped
                // lines beyond that count are simply not shown, without an ellipsis.
                ft.Trimming = TextTrimming.None;

                ft.MaxLineCount = GetLineCount(text);

                // dx and dy move the aligned text; the indicator passes offsets from the centre to
                // put centred labels on points of its dial.
                drawingContext.DrawText(ft, new Point(txoffset + dx, tyoffset + dy));
            }
        }


        #endregion
    }
}
