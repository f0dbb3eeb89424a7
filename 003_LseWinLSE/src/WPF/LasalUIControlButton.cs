/*
 * A WPF button drawn by hand on top of a LasalUIControlFrame. Its properties hold texts, a text
 * color, a font, image alignment, and separate background images for the released and pressed
 * states, each in normal, selected and inactive form. OnRender picks one background image from the
 * selected, active and pressed flags and draws it stretched or aligned inside the padded area. It
 * then draws the describing image and the text for the current state. The explicit ILasalUIControl
 * members forward to the WPF members of the same name.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LseWin.LSE.FontList;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picturemask;

namespace LseWin.LSE.WPF
{
    internal class LasalUIControlButton : LasalUIControlFrame,
        ILasalUIControlButton
    {
        /// <summary>
        /// Selects the selected pair of background images in OnRender, unless the button is
        /// inactive.
        /// </summary>
        private bool selected;
        private bool active;
        /// <summary>
        /// When set, an inactive button shows only its background, leaving out the describing image
        /// and the text.
        /// </summary>
        private bool invisi;
        /// <summary>
        /// Pressed state: the pressed image and text are chosen over the released ones.
        /// </summary>
        private bool state;
        /// <summary>
        /// When set, images are stretched over the padded area instead of being placed by the image
        /// alignment.
        /// </summary>
        private bool zoom;
        private string textPressed;
        private string textReleased;
        /// <summary>
        /// Text color; OnRender builds a fresh SolidColorBrush from it on every render.
        /// </summary>
        private Color colorText;
        private ILasalFont font;
        private LasalUIControlFrame frame;
        /// <summary>
        /// Placement of images within the padded area, used by MakeRect when zoom is off.
        /// </summary>
        private HorizontalAlignment imageHorizontalAlignment;
        private VerticalAlignment imageVerticalAlignment;
        private ImageSource describingImage;
        private ImageSource backgroundImageReleased;
        private ImageSource backgroundImagePressed;
        private ImageSource selectedBackgroundImageReleased;
        private ImageSource selectedBackgroundImagePressed;
        private ImageSource inactiveBackgroundImageReleased;
        private ImageSource inactiveBackgroundImagePressed;
        private uint hook;

        /// <summary>
        /// Like every setter below, assigning an equal value does nothing; a different value is
        /// stored and InvalidateVisual is called, so OnRender runs again with it.
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected;
            }

            set
            {
                if (selected != value)
                {
                    selected = value;
                    InvalidateVisual();
                }
            }
        }

        public bool Active
        {
            get
            {
                return active;
            }

            set
            {
                if (active != value)
                {
                    active = value;
                    InvalidateVisual();
                }
            }
        }

        public bool InvisibleWhenInactive
        {
            get
            {
                return invisi;
            }

            set
            {
                if (invisi != value)
                {
                    invisi = value;
                    InvalidateVisual();
                }
            }
        }

        public bool State
        {
            get
            {
                return state;
            }

            set
            {
                if (state != value)
                {
                    // Each real state change toggles ThemeInvert, so a false-true-false sequence
                    // leaves ThemeInvert as it started, while ColorInvert simply follows the
                    // state.
                    ThemeInvert = !ThemeInvert;
                    state = value;
                    ColorInvert = value;
					InvalidateVisual();
                }
            }
        }

        public bool Zoom
        {
            get
            {
                return zoom;
            }

            set
            {
                if (zoom != value)
                {
                    zoom = value;
                    InvalidateVisual();
                }
            }
        }

        public string TextPressed
        {
            get
            {
                return textPressed;
            }

            set
            {
                if (textPressed != value)
                {
                    textPressed = value;
                    InvalidateVisual();
                }
            }
        }

        public string TextReleased
        {
            get
            {
                return textReleased;
            }

            set
            {
                if (textReleased != value)
                {
                    textReleased = value;
                    InvalidateVisual();
                }
            }
        }

        public Color ColorText
        {
            get
            {
                return colorText;
            }

            set
            {
                if (colorText != value)
                {
                    colorText = value;
                    InvalidateVisual();
                }
            }
        }

        public ILasalFont Font
        {
            get
            {
                return font;
            }

            set
            {
                if (font != value)
                {
                    font = value;
                    InvalidateVisual();
                }
            }
        }

        private LasalUIControlFrame Frame
        {
            get
            {
                return frame;
            }

            set
            {
                if (frame != value)
                {
                    frame = value;
                    InvalidateVisual();
                }
            }
        }

        public HorizontalAlignment ImageHorizontalAlignment
        {
            get
            {
                return imageHorizontalAlignment;
            }

            set
            {
                if (imageHorizontalAlignment != value)
                {
                    imageHorizontalAlignment = value;
                    InvalidateVisual();
                }
            }
        }

        public VerticalAlignment ImageVerticalAlignment
        {
            get
            {
                return imageVerticalAlignment;
            }

            set
            {
                if (imageVerticalAlignment != value)
                {
                    imageVerticalAlignment = value;
                    InvalidateVisual();
                }
            }
        }

        public ImageSource DescribingImage
        {
            get
            {
                return describingImage;
            }

            set
            {
                if (describingImage != value)
                {
                    describingImage = value;
                    InvalidateVisual();
                }
            }
        }

        public ImageSource BackgroundImageReleased
        {
            get
            {
                return backgroundImageReleased;
            }

            set
            {
                if (backgroundImageReleased != value)
                {
                    backgroundImageReleased = value;
                    InvalidateVisual();
                }
            }
        }

        public ImageSource BackgroundImagePressed
        {
            get
            {
                return backgroundImagePressed;
            }

            set
            {
                if (backgroundImagePressed != value)
                {
                    backgroundImagePressed = value;
                    InvalidateVisual();
                }
            }
        }

        public ImageSource SelectedBackgroundImageReleased
        {
            get
            {
                return selectedBackgroundImageReleased;
            }

            set
            {
                if (selectedBackgroundImageReleased != value)
                {
                    selectedBackgroundImageReleased = value;
                    InvalidateVisual();
                }
            }
        }

        public ImageSource SelectedBackgroundImagePressed
        {
            get
            {
                return selectedBackgroundImagePressed;
            }

            set
            {
                if (selectedBackgroundImagePressed != value)
                {
                    selectedBackgroundImagePressed = value;
                    InvalidateVisual();
                }
            }
        }

        public ImageSource InactiveBackgroundImageReleased
        {
            get
            {
                return inactiveBackgroundImageReleased;
            }

            set
            {
                if (inactiveBackgroundImageReleased != value)
                {
                    inactiveBackgroundImageReleased = value;
                    InvalidateVisual();
                }
            }
        }

        public ImageSource InactiveBackgroundImagePressed
        {
            get
            {
                return inactiveBackgroundImagePressed;
            }

            set
            {
                if (inactiveBackgroundImagePressed != value)
                {
                    inactiveBackgroundImagePressed = value;
                    InvalidateVisual();
                }
            }
        }

        public uint Hook
        {
            get
            {
                return hook;
            }

            set
            {
                if (hook != value)
                {
                    hook = value;
                    InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Places an image at its natural size inside the inclusive room coordinates. Example: with
        /// X1 10, X2 109 and an image 40 wide, centering gives 10 + (100 - 40) / 2 = 40 and right
        /// alignment gives 109 - 40 = 69; any other alignment keeps X1.
        /// </summary>
        private Rect MakeRect(ILasalRoom room, ImageSource img)
        {
            int tmpX = room.X1;
            int tmpY = room.Y1;

            if (imageHorizontalAlignment == HorizontalAlignment.Center)
            {
                // The +1 turns the inclusive corners into a width; the halved remainder is
                // truncated by the int cast.
                tmpX = (int)(room.X1 + (room.X2 - room.X1 + 1 - img.Width) / 2.0);
            }
            else if (imageHorizontalAlignment == HorizontalAlignment.Right)
            {
                tmpX = (int)(room.X2 - img.Width);
            }

            // Vertical placement follows the same scheme, with Top and Stretch keeping Y1.
            if (imageVerticalAlignment == VerticalAlignment.Center)
            {
                tmpY = (int)(room.Y1 + (room.Y2 - room.Y1 + 1 - img.Height) / 2.0);
            }
            else if (imageVerticalAlignment == VerticalAlignment.Bottom)
            {
                tmpY = (int)(room.Y2 - img.Height);
            }

            return new Rect(tmpX, tmpY, img.Width, img.Height);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The base frame is drawn first, so the background image, the describing image and the
            // text are drawn over it in that order.
            base.OnRender(drawingContext);

            ILasalRoom room;

            GetPadding(out room);
            // src starts as null, so when neither the selected nor the inactive case applies, the
            // normal pair is chosen below.
            ImageSource src = null;

            // Precedence: the inactive pair overrides the selected pair, and a null choice falls
            // back to the normal pair. For example, a button that is selected, inactive and
            // pressed, with no inactive pressed image, draws backgroundImagePressed rather than
            // the selected image.
            if (selected)
            {
                src = state ? selectedBackgroundImagePressed : selectedBackgroundImageReleased;
            }

            if (!active)
            {
                src = state ? inactiveBackgroundImagePressed : inactiveBackgroundImageReleased;
            }

            if (src == null)
            {
                src = state ? backgroundImagePressed : backgroundImageReleased;
            }

            if (src != null)
            {
                if (zoom)
                {
                    // Stretched over the padded area; width and height add 1 because X2 and Y2 are
                    // inclusive.
                    drawingContext.DrawImage(src, new Rect(room.X1, room.Y1, room.X2 - room.X1 + 1, room.Y2 - room.Y1 + 1));
                }
                else
                {
                    drawingContext.DrawImage(src, MakeRect(room, src));
                }
            }

            // The describing image and the text are drawn when the button is active, or when it is
            // inactive but InvisibleWhenInactive is not set.
            if (active || !invisi)
            {
                // The describing image uses the same zoom and alignment rules as the background
                // and is drawn above it.
                if (DescribingImage != null)
                {
                    if (zoom)
                    {
                        drawingContext.DrawImage(describingImage, new Rect(room.X1, room.Y1, room.X2 - room.X1 + 1, room.Y2 - room.Y1 + 1));
                    }
                    else
                    {
                        drawingContext.DrawImage(describingImage, MakeRect(room, describingImage));
                    }
                }

                // The text is the pressed or released string, matching the state; a null string
                // draws no text.
                string text = state ? textPressed : textReleased;

                if (text != null)
                {
                    // The text is placed by the control's own HorizontalAlignment and
                    // VerticalAlignment, not by the image alignment.
                    OnRenderText(drawingContext, text, new SolidColorBrush(colorText), HorizontalAlignment, VerticalAlignment, font, 0, 0);
                }
            }
        }

        /// <summary>
        /// No setup happens here; every field keeps its default, so a new button is inactive,
        /// released and unselected until the caller sets these.
        /// </summary>
        public LasalUIControlButton() { }

        /// <summary>
        /// These explicit members map ILasalUIControl onto the inherited WPF properties and routed
        /// events, so handlers added through the interface attach to the control's own events.
        /// </summary>
        Visibility ILasalUIControl.Visibility
        {
            get { return Visibility; }
            set { Visibility = value; }
        }

        VerticalAlignment ILasalUIControl.VerticalAlignment
        {
            get { return VerticalAlignment; }
            set { VerticalAlignment = value; }
        }

        HorizontalAlignment ILasalUIControl.HorizontalAlignment
        {
            get { return HorizontalAlignment; }
            set { HorizontalAlignment = value; }
        }

        Thickness ILasalUIControl.Margin
        {
            get { return Margin; }
            set { Margin = value; }
        }

        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseDown
        {
            add { MouseDown += value; }
            remove { MouseDown -= value; }
        }

        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseUp
        {
            add { MouseUp += value; }
            remove { MouseUp -= value; }
        }

        event System.Windows.RoutedEventHandler ILasalUIControl.LostFocus
        {
            add { LostFocus += value; }
            remove { LostFocus -= value; }
        }

        event System.Windows.RoutedEventHandler ILasalUIControl.GotFocus
        {
            add { GotFocus += value; }
            remove { GotFocus -= value; }
        }
    }
}
