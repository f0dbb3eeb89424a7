/*
 * WPF control that plays one video file, given by path, drawn across its full width and height,
 * and raises VideoFinished when playback ends. Each render closes the previous player, opens a new
 * one on the path and starts it, so every re-render restarts the video from the beginning. Close,
 * Pause, Play and Stop act on whichever player the last render created.
 */
using System;
using System.Windows;
using System.Windows.Media;
using LseWin.LSE.WPF;

namespace LseWin.LSE.Picturemask
{
    internal class CVideo : LasalUIControl
    {
        private string dpne;
        MediaPlayer player = new MediaPlayer();
        /// <summary>
        /// Backing delegate for VideoFinished; add and remove lock on the instance so concurrent
        /// subscriptions are not lost.
        /// </summary>
        private VideoFinishedDelegate m;

        public event VideoFinishedDelegate VideoFinished
        {
            add
            {
                lock (this)
                {
                    m = (VideoFinishedDelegate)Delegate.Combine(m, value);
                }
            }
            remove
            {
                lock (this)
                {
                    m = (VideoFinishedDelegate)Delegate.Remove(m, value);
                }
            }
        }

        public CVideo(string dpne)
        {
            this.dpne = dpne;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (player != null)
            {
                // The handler is detached before closing, so an old player no longer raises
                // VideoFinished.
                player.MediaEnded -= player_MediaEnded;
                player.Close();
            }
            player = new MediaPlayer();
            // dpne must form an absolute URI, such as a full file path; the Uri constructor throws
            // for a relative one.
            Uri m_Uri = new Uri(dpne);
            player.Open(m_Uri);
            // add a eventhandler for the end of the video
            player.MediaEnded += new EventHandler(player_MediaEnded);
            drawingContext.DrawVideo(player,new Rect(0, 0, Width, Height));
            player.Play(); 
        }

        private void player_MediaEnded(object sender, EventArgs e)
        {
            if (m != null)
                m();
        }

        public void Close()
        {
            if (player != null)
                player.Close();
        }

        public void Pause()
        {
            if (player != null)
                player.Pause();
        }

        public void Play()
        {
            if (player != null)
                player.Play();
        }

        public void Stop()
        {
            if (player != null)
                player.Stop();
        }
    }
}
