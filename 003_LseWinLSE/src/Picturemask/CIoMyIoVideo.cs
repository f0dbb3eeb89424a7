/*
 * Binds a video control to a project variable. CreateUIControl builds a CVideo, places it from the
 * element's room scaled by dx/dy plus the offsets, and writes 0 to the bound server variable.
 * Later changes of that variable drive the video: 0 plays, 1 pauses and 2 stops. When playback
 * ends, 2 is written back, and OnControlEnd closes the video.
 */
using LseWin.LSE.ILasalUI;
using System.Windows;

namespace LseWin.LSE.Picturemask
{
    public class CIoMyIoVideo : IMyIoViewModel
    {
        /// <summary>
        /// Last variable value acted on. It starts at 0, so a first read of 0 does not call Play.
        /// </summary>
        double oldval = 0;
        /// <summary>
        /// Set only in OnVariableChanged. VideoFinished reads it, so it does nothing until a
        /// variable change has arrived.
        /// </summary>
        IIoMyIoIntern src;
        string name;
        public CIoMyIoVideo(string txt)
        {
            name = txt;
        }

        #region IMyIoViewModel Members
        public ILasalUIControl CreateUIControl(IIoMyIoIntern src, int xoff, int yoff, double dx, double dy)
        {
            CVideo Video = new CVideo((src as IPicBase).Project.ResourcePath + name);
            int v0_x = (int)((src as IPicBase).Room.X1 * dx) + xoff;
            int v0_y = (int)((src as IPicBase).Room.Y1 * dy) + yoff;
            int v1_x = (int)((src as IPicBase).Room.X2 * dx) + xoff;
            int v1_y = (int)((src as IPicBase).Room.Y2 * dy) + yoff;
            Video.Margin = new Thickness(v0_x, v0_y, 0, 0);
            Video.HorizontalAlignment = HorizontalAlignment.Left;
            Video.VerticalAlignment = VerticalAlignment.Top;
            // Room bounds are inclusive, hence the +1. For example, X1=10 and X2=109 with dx=1 and
            // xoff=0 give a width of 100.
            Video.Width = v1_x - v0_x + 1;
            Video.Height = v1_y - v0_y + 1;
            // The end of playback is reported by writing 2 to the bound variable (see
            // VideoFinished).
            Video.VideoFinished += new VideoFinishedDelegate(VideoFinished);
            if (null != src)
            {
                (src as IPicBase).Project.VariableList.SetValue((src as IIoBase).Server, 0);
            }
            return Video;
        }

        public void OnControlInitialized(IIoMyIoIntern src)
        {
            (src as IPicBase).Project.ProjectService.GetActualScreenNumber();
        }

        public void OnControlCreated(IIoMyIoIntern src)
        {
        }

        void VideoFinished()
        {
            if (null != src)
            {
                (src as IPicBase).Project.VariableList.SetValue((src as IIoBase).Server, 2);
            }
        }
        public void OnVariableChanged(IIoMyIoIntern src)
        {
            double val;
            this.src = src;
            if (null != (src as IIoBase).Server)
            {
                if ((src as IPicBase).Project.VariableList.GetValue(out val, (src as IIoBase).Server, false, false))
                {
                    // A command runs only when the value differs from the last one acted on.
                    // Values other than 0, 1 or 2 still update oldval but send no command.
                    if (val != oldval)
                    {
                        oldval = val;
                        CVideo Video = (src as IPicBase).Element as CVideo;
                        if (null != Video)
                        {
                            if (0 == val)
                            {
                                Video.Play();
                            }
                            if (1 == val)
                            {
                                Video.Pause();
                            }
                            if (2 == val)
                            {
                                Video.Stop();
                            }
                        }
                    }
                }
            }
        }

        public void OnControlEnd(IIoMyIoIntern src)
        {
            // The control is reached through the element stored on src, not through a reference
            // kept in this class.
            CVideo Crt = (src as IPicBase).Element as CVideo;
            if (null != Crt)
            {
                Crt.Close(); 
            }
        }
        #endregion
    }
}
