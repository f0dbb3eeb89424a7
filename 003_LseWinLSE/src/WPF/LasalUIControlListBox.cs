/*
 * A WPF ListBox that draws a theme background behind its items, takes its font from an ILasalFont
 * and offers a context menu to copy the text of selected message items. Each color, theme and font
 * setter acts only on an actual change and then calls InvalidateVisual, so OnRender redraws with
 * the new values. The ILasalUIControl members are implemented explicitly and forward to the
 * inherited WPF members.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Themes;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;
using LseWin.LSE.Project;
using LseWin.LSE.FontList;
using LseWin.LSE.Messages;

namespace LseWin.LSE.WPF
{
    internal class LasalUIControlListBox : ListBox, ILasalUIControlListBox, ILasalUIControl
    {
        #region members
        private ILasalFont lsefont;

        /// <summary>
        /// Colors handed to the theme's Render in OnRender; they have no visible effect while Theme
        /// is null.
        /// </summary>
        protected Color color_hatch;
        protected Color color_back;
        protected Color color_tl;
        protected Color color_br;
        private bool theme_invers;
        private ILasalTheme theme;
        #endregion

        #region construct
        /// <summary>
        /// Border and background start transparent with zero thickness so that only the theme
        /// paints. Extended selection lets the user pick several lines with Ctrl or Shift for
        /// copying.
        /// </summary>
        public LasalUIControlListBox()
            : base()
        {
            BorderThickness = new Thickness(0, 0, 0, 0);
            Background = Brushes.Transparent;
            BorderBrush = Brushes.Transparent;

            theme = null;
            SelectionMode = SelectionMode.Extended;
        }
        #endregion

        #region interface
        public ILasalFont LseFont
        {
            get
            {
                return lsefont;
            }
            // Setting null keeps the FontFamily and FontSize already applied. FontSize is taken
            // from the font's raw size, not its FontPtSize.
            set
            {
                if (lsefont != value)
                {
                    lsefont = value;
                    if (lsefont != null)
                    {
                        FontFamily = lsefont.FontFamily;
                        FontSize = lsefont.FontSize;
                    }
                    InvalidateVisual();
                }
            }
        }

        public Color ColorHatch
        {
            get
            {
                return color_hatch;
            }
            set
            {
                if (color_hatch != value)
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
                if (color_back != value)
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
                if (color_tl != value)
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
                if (color_br != value)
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
                if (theme_invers != value)
                {
                    theme_invers = value;
                    InvalidateVisual();
                }
            }
        }

        public ILasalTheme Theme
        {
            get
            {
                return theme;
            }
            // The theme's padding becomes the border thickness, which insets the items from the
            // painted frame; clearing the theme resets it to zero.
            set
            {
                if (theme != value)
                {
                    theme = value;
                    InvalidateVisual();

                    if (theme != null)
                    {
                        BorderThickness = theme.GetPadding();
                    }
                    else
                    {
                        BorderThickness=new Thickness(0,0,0,0);
                    }
                }
            }
        }

        #endregion

        #region events
        /// <summary>
        /// The theme paints first, so anything the base class draws lies on top of it.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (theme != null)
            {
                theme.Render(drawingContext, Width, Height, color_back, color_hatch, color_tl, color_br, false, theme_invers);
            }

            base.OnRender(drawingContext);
        }
        #endregion

        #region ContextMenu
        /// <summary>
        /// Menu item that keeps the list box it acts on, so the click handlers can reach it through
        /// the sender.
        /// </summary>
        private class ContextMenuItem:MenuItem
        {
            public ListBox LBox { get; set; }

            public ContextMenuItem(ListBox lb)
                :base()
            {
                LBox = lb;
            }
        }

        /// <summary>
        /// A new menu is built on every opening and replaces whatever ContextMenu held before.
        /// </summary>
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            ContextMenu = new ContextMenu();

            ContextMenuItem ciCopy = new ContextMenuItem(this);
            ciCopy.Header = "Copy Selected Text";
            ciCopy.Click += new RoutedEventHandler(ContextClick_CopySelectedText);
            ContextMenu.Items.Add(ciCopy);

            ContextMenuItem ciAll = new ContextMenuItem(this);
            ciAll.Header = "Select All";
            ciAll.Click += new RoutedEventHandler(ContextClick_SelectAll);
            ContextMenu.Items.Add(ciAll);

            base.OnContextMenuOpening(e);
        }

        /// <summary>
        /// Joins the Text.Content of every selected LasalMessageLayout in SelectedItems order, each
        /// followed by CR LF; other item types are skipped. E.g. selected messages "A" and "B" give
        /// "A\r\nB\r\n". If none matched, text stays null and the clipboard is left untouched.
        /// </summary>
        void ContextClick_CopySelectedText(object sender, RoutedEventArgs e)
        {
            ContextMenuItem cmi = sender as ContextMenuItem;
            if (cmi != null)
            {
                String text = null;
                foreach (object obj in cmi.LBox.SelectedItems)
                {
                    LasalMessageLayout ilm = obj as LasalMessageLayout;
                    if (ilm != null)
                    {
                        text += ilm.Text.Content;
                        text += "\r\n";
                    }
                }

                if (text != null)
                {
                    Clipboard.Clear();
                    Clipboard.SetText(text);
                }
            }
        }

        void ContextClick_SelectAll(object sender, RoutedEventArgs e)
        {
            ContextMenuItem cmi = sender as ContextMenuItem;
            if (cmi != null)
            {
                cmi.LBox.SelectAll();
            }
        }

        #endregion

        #region ILasalUIControl Member

        /// <summary>
        /// Forwards to Visual.PointToScreen, which throws InvalidOperationException while the
        /// control is not connected to a presentation source.
        /// </summary>
        Point ILasalUIControl.PointToScreen(Point a)
        {
 	         return PointToScreen(a);
        }

        Visibility ILasalUIControl.Visibility { get { return Visibility; } set { Visibility = value; } }

        System.Windows.VerticalAlignment ILasalUIControl.VerticalAlignment { get { return VerticalAlignment; } set { VerticalAlignment = value; } }

        System.Windows.HorizontalAlignment ILasalUIControl.HorizontalAlignment { get { return HorizontalAlignment; } set { HorizontalAlignment = value; } }

        Thickness ILasalUIControl.Margin { get { return Margin; } set { Margin = value; } }

        /// <summary>
        /// The accessors attach handlers directly to the inherited routed events, so removing a
        /// handler through the interface removes it from the control itself.
        /// </summary>
        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseDown { add { MouseDown += value; } remove { MouseDown -= value; } }

        event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseUp { add { MouseUp += value; } remove { MouseUp -= value; } }

        event System.Windows.RoutedEventHandler ILasalUIControl.LostFocus { add { LostFocus += value; } remove { LostFocus -= value; } }
        event System.Windows.RoutedEventHandler ILasalUIControl.GotFocus { add { GotFocus += value; } remove { GotFocus -= value; } }

        #endregion
    }
}
