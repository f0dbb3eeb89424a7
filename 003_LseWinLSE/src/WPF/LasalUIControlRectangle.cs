/*
 * Makes a rectangle control usable through ILasalUIControl by forwarding the interface's
 * properties and events to the members the class inherits. Code that holds only the interface
 * therefore reads and sets the real layout values and attaches handlers to the control's own
 * events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.WPF
{
// interface class LasalUIControlRectangle from lsg-file
internal class LasalUIControlRectangle : LasalUIControlFrame, ILasalUIControlRectangle
	{
	public LasalUIControlRectangle()
		: base()
		{ }

	#region interface ILasalUIControl
	/// <summary>
	/// In an explicit implementation, this.Visibility resolves to the inherited class member and
	/// not back to this property, so the getter and setter do not recurse. The same holds for every
	/// member below.
	/// </summary>
	Visibility ILasalUIControl.Visibility 
		{
		get
			{
			return this.Visibility;
			}
		set
			{
			this.Visibility = value;
			}
		}

	VerticalAlignment ILasalUIControl.VerticalAlignment
		{
		get
			{
			return this.VerticalAlignment;
			}
		set
			{
			this.VerticalAlignment = value;
			}
		}

	HorizontalAlignment ILasalUIControl.HorizontalAlignment
		{
		get
			{
			return this.HorizontalAlignment;
			}
		set
			{
			this.HorizontalAlignment = value;
			}
		}

	Thickness ILasalUIControl.Margin
		{
		get
			{
			return this.Margin;
			}
		set
			{
			this.Margin = value;
			}
		}

	event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseDown
		{
		add 
			{ 
			this.MouseDown += value;
			}
		remove
			{ 
			this.MouseDown -= value;
			}
		}

	event System.Windows.Input.MouseButtonEventHandler ILasalUIControl.MouseUp
		{
		add 
			{ 
			this.MouseUp += value;
			}
		remove
			{ 
			this.MouseUp -= value;
			}
		}

	event RoutedEventHandler ILasalUIControl.LostFocus
		{
		add 
			{ 
			this.LostFocus += value;
			}
		remove
			{ 
			this.LostFocus -= value;
			}
		}

	event RoutedEventHandler ILasalUIControl.GotFocus
		{
		add 
			{ 
			this.GotFocus += value;
			}
		remove
			{ 
			this.GotFocus -= value;
			}
		}
	#endregion
	}
}
