/*
 * Parameterless callback carrying no data, so handlers learn only that it fired.
 */
namespace LseWin.LSE.Picturemask
{
    public delegate void VideoFinishedDelegate();
}
