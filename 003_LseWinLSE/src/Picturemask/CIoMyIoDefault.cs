/*
 * Default view model for a virtual object. It builds a label that is placed from the object's room
 * rectangle, styled from its attributes and at first shows only the object name. On each variable
 * change it recolors the label and appends the current value. The other lifecycle hooks do
 * nothing.
 */
using LseWin.LSE.ILasalUI;
using LseWin.LSE.WPF;
using LseWin.LSE.Project;
using System.Windows;
namespace LseWin.LSE.Picturemask
{
	public class CIoMyIoDefault : IMyIoViewModel
	{

		public ILasalUIControl CreateUIControl(IIoMyIoIntern src, int xoff, int yoff, double dx, double dy)
		{
			var ctrl = new LasalUIControlLabel();

			// Room coordinates are scaled by dx and dy and then shifted by the host offset before
			// they become the top-left margin.
			int x1 = (int)(((IPicBase)src).Room.X1 * dx) + xoff;
			int y1 = (int)(((IPicBase)src).Room.Y1 * dy) + yoff;
			int x2 = (int)(((IPicBase)src).Room.X2 * dx) + xoff;
			int y2 = (int)(((IPicBase)src).Room.Y2 * dy) + yoff;
			ctrl.Margin = new Thickness(x1, y1, 0, 0);
			ctrl.HorizontalAlignment = HorizontalAlignment.Left;
			ctrl.VerticalAlignment = VerticalAlignment.Top;
			// Room corners are inclusive pixels, hence the +1: with dx 1 and xoff 0, X1 10 and X2
			// 19 give a width of 10.
			ctrl.Width = x2 - x1 + 1;
			ctrl.Height = y2 - y1 + 1;

			ctrl.HorizontalContentAlignment = ((IPicBase)src).Attrib.HorizontalContentAlignment;
			ctrl.VerticalContentAlignment = ((IPicBase)src).Attrib.VerticalContentAlignment;
			ctrl.ThemeInvert = ((IPicBase)src).Attrib.FrameInvert;
			ctrl.Font = ((IPicBase)src).Project.FontService.FontSchemeGetFont(((IIoBase)src).IndexFontscheme);
			ctrl.Theme = ((IPicBase)src).Project.ThemeList.GetByCrc(((IIoBase)src).FrameType, ((IPicBase)src).Attrib.Thickness);

			ctrl.ActText = src.VirtualObjectName;
			return ctrl;
		}

		public void OnControlInitialized(IIoMyIoIntern src)
		{
		}

		public void OnControlCreated(IIoMyIoIntern src)
		{
		}

		public void OnVariableChanged(IIoMyIoIntern src)
		{
			double dbl;
			((IPicBase)src).Project.VariableList.GetValue(out dbl, ((IIoBase)src).Server, false, false);

			var ctrl = ((IPicBase)src).Element as LasalUIControlLabel;
			if (ctrl != null)
			{
				ctrl.ColorBackground = ((IIoBase)src).ColorBackground.Get();
				ctrl.ColorTopLeft = ((IIoBase)src).ColorFrameTopLeft.Get();
				ctrl.ColorBottomRight = ((IIoBase)src).ColorFrameBottomRight.Get();
				ctrl.ColorText = ((IIoBase)src).ColorText.Get();

				// For the object name Motor and the value 3.5, the label reads Motor(3.5).
				ctrl.ActText = src.VirtualObjectName + "(" + dbl.ToString() + ")";
			}
		}

		public void OnControlEnd(IIoMyIoIntern src)
		{
		}
	}
}
