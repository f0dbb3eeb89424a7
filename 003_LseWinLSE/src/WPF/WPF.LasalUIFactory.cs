/*
 * Builds WPF controls from picture-mask element descriptions, one factory method per element kind.
 * Nearly every method scales the element's Room corners by dx and dy, truncates them to int and
 * adds xoff and yoff. It then places the new control by its top-left margin and gives it an
 * inclusive width and height. Most methods also copy the frame inversion flag and look up a theme
 * from the project's theme list by frame type and thickness. Fonts come from the project's font
 * service, and images from its image list. Several methods subscribe the source's FillToolTip and
 * RemoveToolTip to the control's mouse events.
 */
using LseWin.LSE.ILasalUI;
using System.Windows;
using System.Windows.Media;

namespace LseWin.LSE.WPF
{
    /// <summary>
    /// Holds no fields, so each call is independent and returns a freshly constructed control; the
    /// source element is read but never modified.
    /// </summary>
    public class LasalUIFactory : ILasalUIFactory
    {
        /// <summary>
        /// xoff and yoff are added after scaling, so they are device offsets and are not themselves
        /// multiplied by dx or dy.
        /// </summary>
        public ILasalUIControlRectangle CreateRectangleUIControl(Picturemask.IPicRectangle src,
                                                                     int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlRectangle rect = new LasalUIControlRectangle();
            // The cast truncates toward zero. For example, with Room.X1 = 10, Room.X2 = 49, dx =
            // 1.5 and xoff = 5, x1 = (int)15.0 + 5 = 20 and x2 = (int)73.5 + 5 = 78. A negative
            // product such as -1.5 becomes -1, not -2.
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            // Only left and top are set; right and bottom stay zero so they do not shrink the
            // space the control is laid out in.
            rect.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            // Room corners are treated as inclusive pixels, hence the +1. In the example above the
            // width is 78 - 20 + 1 = 59. Identical corners give a size of 1, not 0.
            rect.Width = x2 - x1 + 1;
            rect.Height = y2 - y1 + 1;
            // With Left and Top alignment the margin acts as an absolute position inside the
            // parent. Under WPF's default Stretch alignment, an element with an explicit size
            // would be centered in the remaining space instead.
            rect.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            rect.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            rect.ThemeInvert = src.Attrib.FrameInvert;
            // The theme is whatever the theme list returns for this frame type and thickness pair,
            // and it is assigned directly without a check.
            rect.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);
            return rect;
        }

        public ILasalUIControlPolygon CreatePolygonUIControl(Picturemask.IPicPolygon src,
                                                            int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlPolygon polygon = new LasalUIControlPolygon();
            // The collection is created with capacity for every dot, so adding them does not
            // reallocate.
            PointCollection pts = new PointCollection(src.Dots.Length);
            for (int i = 0; i < src.Dots.Length; i++)
            {
                // Each vertex is scaled, truncated and offset on its own, with no +1 because these
                // are points, not box extents. The polygon gets no margin or size; its position
                // comes entirely from these coordinates.
                Point pt = new Point((int)(src.Dots[i].X * dx) + xoff, (int)(src.Dots[i].Y * dy) + yoff);
                pts.Add(pt);
            }
            polygon.Points = pts;
            // Line thickness is taken as stored and is not multiplied by dx or dy, so stroke width
            // does not follow the scaling.
            polygon.Thickness = src.Attrib.Thickness;
            return polygon;
        }

        /// <summary>
        /// Uses the same placement as the rectangle, plus content alignment, inversion, theme and a
        /// font chosen by the element's font scheme index.
        /// </summary>
        public ILasalUIControlLabel CreateTextUIControl(Picturemask.IPicText src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlLabel txt = new LasalUIControlLabel();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            txt.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            txt.Width = x2 - x1 + 1;
            txt.Height = y2 - y1 + 1;
            txt.HorizontalContentAlignment = src.Attrib.HorizontalContentAlignment;
            txt.VerticalContentAlignment = src.Attrib.VerticalContentAlignment;
            txt.ThemeInvert = src.Attrib.FrameInvert;
            // The font is resolved once, at creation time, from the project's font service using
            // the scheme index.
            txt.Font = src.Project.FontService.FontSchemeGetFont(src.IndexFontscheme);
            txt.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);
            return txt;
        }

        /// <summary>
        /// Reads nothing from src except Room; the control only receives its position and size
        /// here.
        /// </summary>
        public ILasalUIControlImage CreateImageUIControl(Picturemask.IPicBase src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlImage img = new LasalUIControlImage();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            img.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            img.Width = x2 - x1 + 1;
            img.Height = y2 - y1 + 1;
            img.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            img.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            return img;
        }

        /// <summary>
        /// Placed by its bounding box like the rectangle; Angle and Arc are copied unchanged, and
        /// thickness is not scaled.
        /// </summary>
        public ILasalUIControlCircle CreateCircleUIControl(Picturemask.IPicCircle src,
                                                                      int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlCircle cir = new LasalUIControlCircle();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;

            cir.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            cir.Width = x2 - x1 + 1;
            cir.Height = y2 - y1 + 1;
            cir.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            cir.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            cir.Angle = src.Angle;
            cir.Arc = src.Arc;
            cir.Thickness = src.Attrib.Thickness;

            return cir;
        }

        /// <summary>
        /// Shared setup for IIoBase sources that fills in an existing label instead of creating
        /// one. It applies the same placement, content alignment, inversion, font and theme steps
        /// as CreateTextUIControl.
        /// </summary>
        private void CreateTextUI(LasalUIControlLabel txt, Picturemask.IIoBase src,
                                int xoff, int yoff, double dx, double dy)
        {
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            txt.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            txt.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            txt.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            txt.Width = x2 - x1 + 1;
            txt.Height = y2 - y1 + 1;
            txt.HorizontalContentAlignment = src.Attrib.HorizontalContentAlignment;
            txt.VerticalContentAlignment = src.Attrib.VerticalContentAlignment;
            txt.ThemeInvert = src.Attrib.FrameInvert;
            txt.Font = src.Project.FontService.FontSchemeGetFont(src.IndexFontscheme);
            txt.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);
        }

        /// <summary>
        /// Constructs the text-scheme control and delegates all configuration to CreateTextUI,
        /// which works because the text-scheme control is passed where a LasalUIControlLabel is
        /// expected.
        /// </summary>
        public ILasalUIControlTextScheme CreateTextSchemeUIControl(Picturemask.IIoBase src,
                                                                    int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlTextScheme txtBox = new LasalUIControlTextScheme();
            this.CreateTextUI(txtBox, src, xoff, yoff, dx, dy);
            return txtBox;
        }

        /// <summary>
        /// radiostyle is passed to the constructor, so the check-box or radio appearance is fixed
        /// when the control is built.
        /// </summary>
        public ILasalUIControlChkBox CreateChkBoxUIControl(Picturemask.IIoBase src,
                                                            int xoff, int yoff, double dx, double dy, bool radiostyle)
        {
            LasalUIControlChkBox chkBox = new LasalUIControlChkBox(radiostyle);
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            chkBox.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            chkBox.Width = x2 - x1 + 1;
            chkBox.Height = y2 - y1 + 1;
            chkBox.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            chkBox.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            chkBox.ThemeInvert = src.Attrib.FrameInvert;
            chkBox.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);

            // The handlers are bound to src, so the control keeps the source element reachable
            // while the subscription exists. Each call subscribes a new control once.
            chkBox.MouseEnter += new System.Windows.Input.MouseEventHandler(src.FillToolTip);
            chkBox.MouseLeave += new System.Windows.Input.MouseEventHandler(src.RemoveToolTip);
            return chkBox;
        }

        /// <summary>
        /// Unlike the other placed controls, the button's position does not come from the Room
        /// offsets; those only feed its width and height.
        /// </summary>
        public ILasalUIControlButton CreateButtonUIControl(Picturemask.IPicButton src,
                                                            int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlButton btn = new LasalUIControlButton();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            // The margin is zero, so the button's placement depends on the alignment set below and
            // on its parent rather than on x1 and y1.
            btn.Margin = new System.Windows.Thickness(0, 0, 0, 0);
            btn.Width = x2 - x1 + 1;
            btn.Height = y2 - y1 + 1;
            // The element's content alignment is used as the button's own alignment within its
            // parent, not as alignment of its content.
            btn.HorizontalAlignment = src.Attrib.HorizontalContentAlignment;
            btn.VerticalAlignment = src.Attrib.VerticalContentAlignment;

            btn.ThemeInvert = src.Attrib.FrameInvert;
            btn.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);

            // When the source has no image set, none of the image or image-alignment properties
            // are assigned, and they keep the control's defaults.
            if (src.Images != null)
            {
                btn.ImageHorizontalAlignment = src.Images.HorizontalContentAlignment;
                btn.ImageVerticalAlignment = src.Images.VerticalContentAlignment;
                // Each of the seven state images is looked up by its own index. An index that
                // yields no image gives a null source, so a missing picture leaves that state
                // without an image instead of throwing.
                Images.ILasalImage img = src.Project.ImageList.Get(src.Images.IndexImagePress);
                btn.BackgroundImagePressed = img == null ? null : img.Source;
                img = src.Project.ImageList.Get(src.Images.IndexImageRelease);
                btn.BackgroundImageReleased = img == null ? null : img.Source;
                img = src.Project.ImageList.Get(src.Images.IndexImageDescribe);
                btn.DescribingImage = img == null ? null : img.Source;
                img = src.Project.ImageList.Get(src.Images.IndexImageSelRelease);
                btn.SelectedBackgroundImageReleased = img == null ? null : img.Source;
                img = src.Project.ImageList.Get(src.Images.IndexImageSelPress);
                btn.SelectedBackgroundImagePressed = img == null ? null : img.Source;
                img = src.Project.ImageList.Get(src.Images.IndexImageInRelease);
                btn.InactiveBackgroundImageReleased = img == null ? null : img.Source;
                img = src.Project.ImageList.Get(src.Images.IndexImageInPress);
                btn.InactiveBackgroundImagePressed = img == null ? null : img.Source;
            }   
            // The zoom setting and font are applied whether or not an image set exists.
            btn.Zoom = src.ZoomImages;
            btn.Font = src.Project.FontService.FontSchemeGetFont(src.IndexFontscheme);

            btn.MouseEnter += new System.Windows.Input.MouseEventHandler(src.FillToolTip);
            btn.MouseLeave += new System.Windows.Input.MouseEventHandler(src.RemoveToolTip);

            return btn;
        }

        /// <summary>
        /// Placed and themed like the other I/O controls, and it additionally carries the bar shape
        /// and a font from the element's font scheme.
        /// </summary>
        public ILasalUIControlBar CreateBarUIControl(Picturemask.IIoBar src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlBar bar = new LasalUIControlBar();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            bar.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            bar.Width = x2 - x1 + 1;
            bar.Height = y2 - y1 + 1;
            bar.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            bar.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            bar.HorizontalContentAlignment = src.Attrib.HorizontalContentAlignment;
            bar.VerticalContentAlignment = src.Attrib.VerticalContentAlignment;

            bar.ThemeInvert = src.Attrib.FrameInvert;
            bar.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);

            bar.BarShape = src.BarShape;
            bar.Font = src.Project.FontService.FontSchemeGetFont(src.IndexFontscheme);

            return bar;
        }

        /// <summary>
        /// Placed and themed by the shared pattern, with an optional background image taken from
        /// the project's image list.
        /// </summary>
        public ILasalUIControlIndicator CreateIndicatorUIControl(Picturemask.IIoIndicator src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlIndicator ind = new LasalUIControlIndicator();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            ind.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            ind.Width = x2 - x1 + 1;
            ind.Height = y2 - y1 + 1;
            ind.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            ind.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            ind.ThemeInvert = src.Attrib.FrameInvert;
            ind.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);

            Images.ILasalImage lImg = src.Project.ImageList.Get(src.IndexBackgroundImage);
            // A lookup that finds nothing explicitly clears the background image, so the control
            // never keeps a stale image source from elsewhere.
            if (lImg != null)
            {
                ind.BackgroundImage = lImg.Source;
            }
            else
            {
                ind.BackgroundImage = null;
            }
            return ind;
        }

        /// <summary>
        /// Follows the same steps as the indicator: placement, content alignment, inversion, theme
        /// and an optional background image.
        /// </summary>
        public ILasalUIControlScale CreateScaleUIControl(Picturemask.IIoScale src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlScale scale = new LasalUIControlScale();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            scale.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            scale.Width = x2 - x1 + 1;
            scale.Height = y2 - y1 + 1;
            scale.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            scale.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            scale.HorizontalContentAlignment = src.Attrib.HorizontalContentAlignment;
            scale.VerticalContentAlignment = src.Attrib.VerticalContentAlignment;

            scale.ThemeInvert = src.Attrib.FrameInvert;
            scale.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);

            Images.ILasalImage lImg = src.Project.ImageList.Get(src.IndexBackgroundImage);
            if (lImg != null)
            {
                scale.BackgroundImage = lImg.Source;
            }
            else
            {
                scale.BackgroundImage = null;
            }
            return scale;
        }

        /// <summary>
        /// Placed, aligned and themed like the scale but without a background image, and it adds
        /// the source's tooltip handlers on mouse enter and leave.
        /// </summary>
        public ILasalUIControlSlider CreateSliderUIControl(Picturemask.IIoSlider src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlSlider slider = new LasalUIControlSlider();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            slider.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            slider.Width = x2 - x1 + 1;
            slider.Height = y2 - y1 + 1;
            slider.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            slider.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            slider.HorizontalContentAlignment = src.Attrib.HorizontalContentAlignment;
            slider.VerticalContentAlignment = src.Attrib.VerticalContentAlignment;

            slider.ThemeInvert = src.Attrib.FrameInvert;
            slider.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);

            slider.MouseEnter += new System.Windows.Input.MouseEventHandler(src.FillToolTip);
            slider.MouseLeave += new System.Windows.Input.MouseEventHandler(src.RemoveToolTip);

            return slider;
        }

        /// <summary>
        /// Placed and themed, then given an optional background image with the same lookup-or-null
        /// rule as the indicator and scale.
        /// </summary>
        public ILasalUIControlTimeAnalog CreateTimeAnalogUIControl(Picturemask.IIoTimeAnalog src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlTimeAnalog time = new LasalUIControlTimeAnalog();
            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            time.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            time.Width = x2 - x1 + 1;
            time.Height = y2 - y1 + 1;
            time.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            time.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            time.ThemeInvert = src.Attrib.FrameInvert;
            time.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);

            Images.ILasalImage lImg = src.Project.ImageList.Get(src.IndexBackgroundImage);
            if (lImg != null)
            {
                time.BackgroundImage = lImg.Source;
            }
            else
            {
                time.BackgroundImage = null;
            }
            return time;
        }

        /// <summary>
        /// The font is assigned before placement; otherwise it follows the shared placement,
        /// content alignment, theme and tooltip steps.
        /// </summary>
        public ILasalUIControlComboBox CreateComboBoxUIControl(Picturemask.IIoBase src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlComboBox combo = new LasalUIControlComboBox();
            combo.Font = src.Project.FontService.FontSchemeGetFont(src.IndexFontscheme);

            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            combo.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            combo.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            combo.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            combo.Width = x2 - x1 + 1;
            combo.Height = y2 - y1 + 1;
            combo.HorizontalContentAlignment = src.Attrib.HorizontalContentAlignment;
            combo.VerticalContentAlignment = src.Attrib.VerticalContentAlignment;

            combo.ThemeInvert = src.Attrib.FrameInvert;
            combo.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);

            combo.MouseEnter += new System.Windows.Input.MouseEventHandler(src.FillToolTip);
            combo.MouseLeave += new System.Windows.Input.MouseEventHandler(src.RemoveToolTip);

            return combo;
        }

        /// <summary>
        /// Uses the same placement and tooltip wiring as the combo box. The inversion flag goes to
        /// FrameInvert rather than ThemeInvert as in the other controls.
        /// </summary>
        public ILasalUIControlEditor CreateEditorUIControl(Picturemask.IIoBase src, int xoff, int yoff, double dx, double dy)
        {
            LasalUIControlEditor editor = new LasalUIControlEditor();
            editor.Font = src.Project.FontService.FontSchemeGetFont(src.IndexFontscheme);

            int x1 = (int)(src.Room.X1 * dx) + xoff;
            int y1 = (int)(src.Room.Y1 * dy) + yoff;
            int x2 = (int)(src.Room.X2 * dx) + xoff;
            int y2 = (int)(src.Room.Y2 * dy) + yoff;
            editor.Margin = new System.Windows.Thickness(x1, y1, 0, 0);
            editor.Width = x2 - x1 + 1;
            editor.Height = y2 - y1 + 1;
            editor.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            editor.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            editor.HorizontalContentAlignment = src.Attrib.HorizontalContentAlignment;
            editor.VerticalContentAlignment = src.Attrib.VerticalContentAlignment;

            // The theme is set before the inversion flag here, the reverse of the order used in
            // the other methods.
            editor.Theme = src.Project.ThemeList.GetByCrc(src.FrameType,src.Attrib.Thickness);
            editor.FrameInvert = src.Attrib.FrameInvert;

            editor.MouseEnter += new System.Windows.Input.MouseEventHandler(src.FillToolTip);
            editor.MouseLeave += new System.Windows.Input.MouseEventHandler(src.RemoveToolTip);

            return editor;
        }

        /// <summary>
        /// Forwards its arguments unchanged. The offsets are ints and the size is passed as
        /// doubles, with no scaling applied. The given host is handed to the new host.
        /// </summary>
        public ILasalUIHost CreateUIHost(int xoff, int yoff, double width, double height,ILasalUIHost host)
        {
            return new LasalUIHost(xoff, yoff, width, height,host);
        }

        /// <summary>
        /// Returns a new window on each call with its Picture set to the given picture.
        /// </summary>
        public ILasalUI.ILasalWindow CreateWindow(Picture.ILasalPicture pic)
        {
            ILasalWindow window = new LasalWindow();
            window.Picture = pic;
            return window;
        }
    }
}
