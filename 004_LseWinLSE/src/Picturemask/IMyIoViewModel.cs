/*
 * Contract returned by name from ILasalProject.GetMyIoInstance. CreateUIControl builds a control
 * for an IIoMyIoIntern source at an offset and scale, and the four On… callbacks receive that same
 * source.
 */
using System.Windows;
using LseWin.LSE.Images;
using LseWin.LSE.Picture;
using LseWin.LSE.Picturemask;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
namespace LseWin.LSE.Picturemask
{
    public interface IMyIoViewModel {
        ILasalUI.ILasalUIControl CreateUIControl(IIoMyIoIntern src, int xoff, int yoff, double dx, double dy);
        void OnControlInitialized(IIoMyIoIntern src);
        void OnControlCreated(IIoMyIoIntern src);
        void OnVariableChanged(IIoMyIoIntern src);
        void OnControlEnd(IIoMyIoIntern src);
    }

}
