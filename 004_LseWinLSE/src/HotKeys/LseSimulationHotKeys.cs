/*
 * Declares hotkeys with a trigger type and a numeric code. A copyable list finds a hotkey by code
 * or by a WPF key event, and a narrower service offers count, index and code lookups.
 */
namespace LseWin.LSE.HotKeys {
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Project;
	using LseWin.LSE.Properties;
	using LseWin.LSE.Picture;

	
	/// <summary>
	/// StopNone is an alias of Default (0), so the two cannot be told apart at run time.
	/// </summary>
	public enum ECursorStopSelector : byte { Default = 0, OnlyKeyboard, OnlyHid, StopOnlyWritableVariables, StopNone = Default }
	/// <summary>
	/// Msg500ms, Msg2ms, Pressed and Msg100ms share the values 0 to 3 with the first four names,
	/// and OnChanged (4) has no alias.
	/// </summary>
	public enum ETriggerType : byte { AutoRepeat = 0, Contineous, SingleShot, AutoRepeatImmediate, OnChanged,
		Msg500ms = AutoRepeat, Msg2ms = Contineous, Pressed = SingleShot, Msg100ms = AutoRepeatImmediate }



	public interface ILasalHotKey {
		ILseFunctPosNeg Gfunct { get; set; }
		ETriggerType TriggerType { get; set; }
		uint HotkeyCode { get; set; }
		ILasalHotKey DeepCopy();
		bool Call(bool edge, ILasalProject main, ILasalPicture picture);
	}



	public interface ILasalHotKeyList {
		ILasalHotKeyList DeepCopy();
		uint GetAmount();
		ILasalHotKey Get(uint index);
		ILasalHotKey GetHotkey(uint hotkeycode);
		ILasalHotKey GetHotkey(KeyEventArgs e);
	}



	public interface ILasalHotKeyService {
		uint GetAmount();
		ILasalHotKey Get(uint index);
		ILasalHotKey GetHotkey(uint hotkeycode);
	}
}
