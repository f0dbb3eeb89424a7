using LseWin.LSE.Project;
using OnlineEvnofen.Lasal32;

namespace LseWin.LSE.Communication
{
    /// <summary>
    /// Hands the progress the library reports during a file call on to the caller's delegate.
    /// Finish reports 100 once; later reports are dropped.
    /// </summary>
    internal class ProgressFileTransfer
    {
        private ProgressInPercentDelegate progress;
        private CB_PROGRESS_FUNCTYPE callback;
        private bool finished;

        public ProgressFileTransfer(ProgressInPercentDelegate progress)
        {
            this.progress = progress;
            this.callback = null;
            this.finished = false;
        }

        public void DllCallback(uint value)
        {
            if (!finished && progress != null)
            {
                progress(value);
            }
        }

        public void Finish()
        {
            if (!finished && progress != null)
            {
                progress(100);
            }
            finished = true;
        }

        /// <summary>
        /// The delegate is kept in a field so it lives as long as the transfer.
        /// </summary>
        public CB_PROGRESS_FUNCTYPE GetDllCallback()
        {
            if (callback == null)
            {
                callback = new CB_PROGRESS_FUNCTYPE(DllCallback);
            }
            return callback;
        }
    }
}
