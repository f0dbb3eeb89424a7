/*
 * Shows one project picture in a WPF window, placed and scaled from the project's main-window
 * geometry. The caller drives it through OnCreated for layout, owner and style, OnInitialized for
 * content, Show and parenting, OnChanged and OnEnd, and each step raises its own event last. On
 * closing, the window hands end handling to the picture and removes itself from the project, and
 * key presses go to the picture first. Project and Picture must be set before OnCreated, because
 * DoZoomPosition and the title read them without null checks.
 */
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picture;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace LseWin.LSE.WPF
{
    internal class LasalWindow : Window, ILasalWindow
    {
        /// <summary>
        /// The SetWindowLong index that replaces a window's owner.
        /// </summary>
        private const int GWL_HWNDPARENT = -8;
        
        /// <summary>
        /// Win32 SetWindowLong from user32.dll, used only to attach this window to an external
        /// owner handle.
        /// </summary>
        [DllImport("user32.dll", SetLastError = false)]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public ILasalProject Project { get; set; }

        public ILasalPicture Picture { get; set; }

        #region ILasalWindow Members
        public event OnProjectDelegate EventOnInitialized
        {
            // Synchronized accessors lock on the instance, so concurrent subscribe and unsubscribe
            // calls do not lose handlers.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { eventOnInitialized += value; }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { eventOnInitialized -= value; }
        }

        public event OnProjectDelegate EventOnCreated
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { eventOnCreated += value; }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { eventOnCreated -= value; }
        }

        public event OnProjectDelegate EventOnChanged
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { eventOnChanged += value; }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { eventOnChanged -= value; }
        }

        public event OnProjectDelegate EventOnEnd
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { eventOnEnd += value; }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { eventOnEnd -= value; }
        }
        #endregion

        #region constructor
        public LasalWindow()
        {
            // The handler is process-wide and is removed again in OnClosed.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            eventOnCreated = null;
            eventOnInitialized = null;
            eventOnChanged = null;
            eventOnEnd = null;
        }

        /// <summary>
        /// Writes the stack trace to LseCrash.txt in the local application data folder and replaces
        /// any earlier file; a non-Exception object writes nothing.
        /// </summary>
        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                System.IO.File.WriteAllText(string.Format("{0}\\LseCrash.txt", folder), ex.StackTrace.ToString());
            }
        }
        #endregion

        #region eventHandler, delegate
        private OnProjectDelegate eventOnInitialized;
        private OnProjectDelegate eventOnCreated;
        private OnProjectDelegate eventOnChanged;
        private OnProjectDelegate eventOnEnd;
        #endregion

        #region ILasalWindow Members

        public void OnCreated()
        {
            DoZoomPosition();
            this.HorizontalAlignment = HorizontalAlignment.Left;
            this.VerticalAlignment = VerticalAlignment.Top;
            this.ShowInTaskbar = false;
            this.SnapsToDevicePixels = true;
            this.Title = this.Picture.Name;
            // If the project has no top window, Owner stays null and OnInitialized sets the parent
            // or Topmost instead.
            Owner = Project.GetTopWindow();

            this.Margin = new Thickness(0, 0, 0, 0);
            this.Padding = new Thickness(0, 0, 0, 0);

            // When WindowStyle is false, the window has no border and a transparent background,
            // and it can be dragged only if WindowMoveable is set.
            if (Project.UserConfig.WindowStyle == false)
            {
                WindowStyle = WindowStyle.None;
                AllowsTransparency = true;
                this.Background = Brushes.Transparent;

                if (Project.UserConfig.WindowMoveable)
                    this.MouseMove += new MouseEventHandler(LasalWindow_MouseMove);
            }

            if (eventOnCreated != null)
            {
                eventOnCreated(this);
            }
        }

        /// <summary>
        /// Dieses Event wird im eventOnCreated ausgelöst.
        /// </summary>
        void LasalWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging starts only while the left button is held and the pointer is less than 40
            // units from the top of the window content.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point mousePos = e.GetPosition(null);

                if (mousePos.Y < 40)
                {
                    DragMove();
                }
            }
        }

        public void OnInitialized()
        {
            if (Picture != null)
            {
                if (Picture.Host is System.Windows.UIElement)
                {

                    // Stretch.Fill scales the host to the window size on both axes on its own, so
                    // the aspect ratio can change.
                    System.Windows.Controls.Viewbox viewBox = new System.Windows.Controls.Viewbox();
                    viewBox.Stretch = Stretch.Fill;
                    viewBox.VerticalAlignment = VerticalAlignment.Top;
                    viewBox.HorizontalAlignment = HorizontalAlignment.Left;
                    viewBox.Child = Picture.Host as System.Windows.UIElement;
                    this.Content = viewBox;
                }
                else
                    this.Content = Picture.Host;
            }

            // Show runs first because the native handle used below exists only once the window has
            // been created.
            this.Show();

            // Sollte die CG ein Fenster anzeigen, das nicht zu dieser
            // Software gehört dann sagen wir diesem das es als Parent eingebunden werden soll.
            if (Owner == null)
            {
                // Lc2Hwnd 0 makes the window topmost; any other value is set as its native owner
                // through GWL_HWNDPARENT.
                if (Project.Lc2Hwnd == 0)
                    Topmost = true;
                else
                {
                    // Call neded for pc2cli-dll
                    IntPtr thisHandle = new WindowInteropHelper(this).Handle;
                    SetWindowLong(thisHandle, GWL_HWNDPARENT, Project.Lc2Hwnd);
                }
            }

            if (eventOnInitialized != null)
            {
                eventOnInitialized(this);
            }
        }

        public void OnChanged()
        {
            if (Picture != null)
                Picture.OnChanged(true);

            if (eventOnChanged != null)
            {
                eventOnChanged(this);
            }
        }

        public void OnEnd()
        {
            // Closing first lets OnClosing finish the picture and drop the project reference
            // before the end event fires.
            Close();

            if (eventOnEnd != null)
            {
                eventOnEnd(this);
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (Picture != null)
            {
                // A picture whose Ima is BmpRelay first passes focus back through
                // FunctionDefaultFocus, then the picture is ended.
                if (Picture.Ima != null && Picture.Ima.Ima == AnyThingIma.BmpRelay)
                    Project.FunctionDefaultFocus(Picture);
                Picture.OnEnd();
            }

            if (Project != null)
                Project.DeleteWindowReference(this);

            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            // Removing a new delegate instance works because delegates compare by target and
            // method.
            AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            base.OnClosed(e);
        }

        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            if (Picture != null)
            {
                // Key down is forwarded with true and key up with false, before WPF handles the
                // key.
                Picture.OnKeyUpDown(e, true);
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            if (Picture != null)
            {
                Picture.OnKeyUpDown(e, false);
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// SetNewPos and SetNewSize ignore their arguments and recompute the layout from the
        /// current project values.
        /// </summary>
        public void SetNewPos(double dx, double dy)
        {
            DoZoomPosition();
        }

        public void SetNewSize(double fx, double fy)
        {
            DoZoomPosition();
        }

        /// <summary>
        /// Example: MainLeft 100, XPos 50 and widthFactor 2 give Left 200 plus the frame's left
        /// width. With WindowStyle true, 8 is added to the width and 33 to the height.
        /// </summary>
        private void DoZoomPosition()
        {
            double widthFactor = Project.MainWidthFactor;
            double heightFactor = Project.MainHeightFactor;

            Left = Project.MainLeft + (Picture.XPos * widthFactor);
            Top = Project.MainTop + (Picture.YPos * heightFactor);

            System.Windows.Thickness frame = LasalProject.GetBorderThickness(Project.UserConfig.MainFrame);
            Left += frame.Left;
            Top += frame.Top;

            if (Project.UserConfig.WindowStyle == true)
            {
                this.Width = (((ILasalUIControl)this.Picture.Host).Width * widthFactor) + 8;
                this.Height = (((ILasalUIControl)this.Picture.Host).Height * heightFactor) + 33;
            }
            else
            {
                this.Width = ((ILasalUIControl)this.Picture.Host).Width * widthFactor;
                this.Height = ((ILasalUIControl)this.Picture.Host).Height * heightFactor;
            }
        }
        #endregion
    }
}
