/*
 * Declares the control contracts the UI layer works through. A base control mirrors WPF element
 * events and layout properties. Bar, button, check box and circle controls add values, colours,
 * fonts and images on top of it. Bar, button and check box also inherit ILasalUIControlFrame, but
 * the circle does not. FocusState and EditorType give numeric codes with alias names.
 */
namespace LseWin.LSE.ILasalUI {
	using System.Windows;
	using System.Windows.Controls;
	using KeyEventArgs = System.Windows.Input.KeyEventArgs;
	using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
	using MouseEventArgs = System.Windows.Input.MouseEventArgs;
	using System.Windows.Threading;
	using System.Windows.Media;
	using LseWin.LSE.Project;
	using LseWin.LSE.Communication;
	using LseWin.LSE.FontList;
	using LseWin.LSE.Miscellaneous;
	using OnlineEvnofen;
	using LseWin.LSE.Properties;
	using LseWin.LSE.Schemes;
	using LseWin.LSE.Units;
	using DAY = System.Windows.Controls.Primitives.CalendarDayButton;

	
	/// <summary>
	/// Every member here has the same name and signature as a public member of WPF FrameworkElement
	/// or its bases, so a class deriving from a WPF control can satisfy this interface with
	/// inherited members alone.
	/// </summary>
	public interface ILasalUIControl {
		event System.Windows.Input.MouseButtonEventHandler MouseDown;
		event System.Windows.Input.MouseButtonEventHandler MouseUp;
		event System.Windows.Input.MouseEventHandler MouseMove;
		event System.Windows.Input.MouseEventHandler MouseLeave;
		event System.Windows.Input.MouseEventHandler MouseEnter;
		event RoutedEventHandler LostFocus;
		event RoutedEventHandler GotFocus;
		event System.Windows.Input.KeyEventHandler KeyDown;
		event System.Windows.Input.KeyEventHandler KeyUp;
		string Name { get; set; }
		double Width { get; set; }
		double Height { get; set; }
		bool Focusable { get; set; }
		Visibility Visibility { get; set; }
		VerticalAlignment VerticalAlignment { get; set; }
		HorizontalAlignment HorizontalAlignment { get; set; }
		Thickness Margin { get; set; }
		bool Focus();
		Point PointToScreen(Point pt);
	}



	public interface ILasalUIControlBar : ILasalUIControlFrame, ILasalUIControl {
		double MaxValue { get; set; }
		double MinValue { get; set; }
		double ActValue { get; set; }
		double Offset { get; set; }
		double ValueHiColor { get; set; }
		double ValueLoColor { get; set; }
		System.Windows.Media.Color ColorBar { get; set; }
		System.Windows.Media.Color ColorHi { get; set; }
		System.Windows.Media.Color ColorLo { get; set; }
		System.Windows.Media.Color ColorText { get; set; }
		ILasalFont Font { get; set; }
		HorizontalAlignment HorizontalContentAlignment { get; set; }
		VerticalAlignment VerticalContentAlignment { get; set; }
		string ActText { get; set; }
	}



	/// <summary>
	/// Six background images cover released and pressed for the normal, selected and inactive
	/// looks, and DescribingImage is separate from all six.
	/// </summary>
	public interface ILasalUIControlButton : ILasalUIControlFrame, ILasalUIControl {
		bool Selected { get; set; }
		bool Active { get; set; }
		bool InvisibleWhenInactive { get; set; }
		bool State { get; set; }
		bool Zoom { get; set; }
		string TextPressed { get; set; }
		string TextReleased { get; set; }
		System.Windows.Media.Color ColorText { get; set; }
		ILasalFont Font { get; set; }
		HorizontalAlignment ImageHorizontalAlignment { get; set; }
		VerticalAlignment ImageVerticalAlignment { get; set; }
		ImageSource DescribingImage { get; set; }
		ImageSource BackgroundImageReleased { get; set; }
		ImageSource BackgroundImagePressed { get; set; }
		ImageSource SelectedBackgroundImageReleased { get; set; }
		ImageSource SelectedBackgroundImagePressed { get; set; }
		ImageSource InactiveBackgroundImageReleased { get; set; }
		ImageSource InactiveBackgroundImagePressed { get; set; }
		uint Hook { get; set; }
	}



	public interface ILasalUIControlChkBox : ILasalUIControlFrame, ILasalUIControl {
		System.Windows.Media.Color ColorText { get; set; }
		bool Content { get; set; }
		/// <summary>
		/// OnFocusChanged is a settable delegate property rather than an event, and FocusState can
		/// only be read.
		/// </summary>
		InputFocusDelegate OnFocusChanged { get; set; }
		FocusState FocusState { get; }
	}




	public interface ILasalUIControlCircle : ILasalUIControl {
		/// <summary>
		/// Thickness here is a double, not the System.Windows.Thickness type that Margin uses.
		/// </summary>
		double Thickness { get; set; }
		System.Windows.Media.Color ColorFill { get; set; }
		System.Windows.Media.Color ColorFrame { get; set; }
		double Angle { get; set; }
		double Arc { get; set; }
	}



    /// <summary>
    /// Hover (3) is the only value without an alias, so a switch over this enum has at most four
    /// distinct cases.
    /// </summary>
    public enum FocusState : int {
        Passive, Active, ActiveAndChanged,
        Hover,

        Normal = Passive, Lost = Passive, LostFocus = Passive,
        Focused = Active, GotFocus = Active, Changing = Active,
        BecameFocused = ActiveAndChanged, Changed = ActiveAndChanged
    }

    /// <summary>
    /// String and IP are aliases of Text (1) and IpAddress (4), and Generic (5) is the last value.
    /// </summary>
    public enum EditorType : int {
        Numeric, Text, Date, Time, IpAddress,
        Generic,

        String = Text, IP = IpAddress
    }
}
