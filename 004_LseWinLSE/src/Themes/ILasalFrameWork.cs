/*
 * Holds ten settable image data slots that together make up a theme frame. It reports the frame's
 * minimum width and height through two out parameters rather than a return value. ILasalTheme
 * exposes two of these as Frame0 and Frame1.
 */
using LseWin.LSE.Images;


namespace LseWin.LSE.Themes
{
    public interface ILasalFrameWork
    {
        ILasalImageData Img_tl { get; set; }

        ILasalImageData Img_tr { get; set; }

        ILasalImageData Img_bl { get; set; }

        ILasalImageData Img_br { get; set; }

        ILasalImageData Img_l { get; set; }

        ILasalImageData Img_r { get; set; }

        ILasalImageData Img_t { get; set; }

        ILasalImageData Img_b { get; set; }

        ILasalImageData Img_c { get; set; }

        ILasalImageData Img_cx { get; set; }

        /// <summary>
        /// Mindest-Breite
        /// </summary>
        void GetMinWidthHeight(out uint xx, out uint yy);
    }
}
