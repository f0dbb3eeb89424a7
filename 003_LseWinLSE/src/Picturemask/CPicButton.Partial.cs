using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Objects;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.HotKeys;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Functions;
using LseWin.LSE.SetUp;
using LseWin.LSE.WPF;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Represents the lasal picture element button
	/// </summary>
	internal class CPicButton : CPicBase, IPicButton
	{
		/// <summary>
		/// Represents the ui button control for mono theme support
		/// </summary>
		protected ILasalUIControlButton button;
		
		/// <summary>
		/// The summary of this element
		/// </summary>
		private ushort summary;
		
		/// <summary>
		/// The alternativ object to display
		/// </summary>
		private IAnyThing anything;
		
		/// <summary>
		/// The misc variable to load into an object
		/// </summary>
		private IVarLabel loader;
	
		/// <summary>
		/// The target variable to modify
		/// </summary>
		protected IVarLabel server;
		
		/// <summary>
		/// True if overload is locked
		/// </summary>
		private bool lock_overload;
		
		/// <summary>
		/// True in case of mouse double click
		/// </summary>
		private bool doubleclick;
		
		/// <summary>
		/// The type of trigger key action
		/// </summary>
		protected ETriggerType trigger_type;
	
		/// <summary>
		/// The type of curser stop selector action
		/// </summary>
		private ECursorStopSelector cursorstop_selector;
		
		/// <summary>
		/// Stores the hookid of enabled hotkeys
		/// </summary>
		private uint hookid;
		
		/// <summary>
		/// Reference to a lasal object container
		/// </summary>
		private ILasalObject lseobj;
		
		/// <summary>
		/// True in case this button is activated
		/// </summary>
		private bool activated;
		
		/// <summary>
		/// Gets or sets the background color
		/// </summary>
		public IColorSchemeLinkM ColorBackground { get; set; }
		
		/// <summary>
		/// Gets or sets the hatch color
		/// </summary>
		public IColorSchemeLinkM ColorHatch { get; set; }
		
		/// <summary>
		/// Gets or sets the frame bottom right color
		/// </summary>
		public IColorSchemeLinkM ColorFrameBottomRight { get; set; }
		
		/// <summary>
		/// Gets or sets the frame top left color
		/// </summary>
		public IColorSchemeLinkM ColorFrameTopLeft { get; set; }
		
		/// <summary>
		/// Gets or sets the color of the text
		/// </summary>
		public IColorSchemeLinkM ColorText { get; set; }
		
		/// <summary>
		/// Gets or sets the index of the font scheme
		/// </summary>
		public byte IndexFontscheme { get; set; }
		
		/// <summary>
		/// Gets or sets the frame type
		/// </summary>
		public byte FrameType { get; set; }
	
		/// <summary>
		/// Gets or sets the text to show when the button is released
		/// </summary>
		public IAnyPara TextReleased { get; set; }
		
		/// <summary>
		/// Gets or sets the text to show when the button is pressed
		/// </summary>
		public IAnyPara TextPressed { get; set; }
	
		/// <summary>
		/// Gets or sets the button images information
		/// </summary>
		public IButtonImages Images { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether to zoom images
		/// </summary>
		public bool ZoomImages { get; set; }
	
		/// <summary>
		/// Gets or sets the hotkey code
		/// </summary>
		public ushort HotkeyCode { get; set; }
		
		/// <summary>
		/// Gets or sets the function collection
		/// </summary>
		public ILseFunctPosNeg Gfunct { get; set; }
		
		/// <summary>
		/// Gets or sets the access
		/// </summary>
		public ushort Access { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether this momentary position is
		/// </summary>
		public bool ActMomentary { get; set; }
		
		/// <summary>
		/// Gets or sets the set position
		/// </summary>
		public double SetValue { get; set; }
		
		/// <summary>
		/// Gets or sets the reset position
		/// </summary>
		public double ResetValue { get; set; }

		/// <summary>
		/// Gets or sets the new formatable bubble text
		/// </summary>
		public IAnyPara NewBubbleText { get; set; }
		
		/// <summary>
		/// Initializes a new instance of the CPicButton class
		/// </summary>
		public CPicButton(ILasalProject main) : base(main)
		{
			ColorText =  new ColorSchemeLinkM();
			ColorBackground =  new ColorSchemeLinkM();
			ColorHatch =  new ColorSchemeLinkM();
			ColorFrameTopLeft =  new ColorSchemeLinkM();
			ColorFrameBottomRight =  new ColorSchemeLinkM();
			trigger_type = ETriggerType.OnChanged;
			cursorstop_selector = ECursorStopSelector.StopNone;
			// 65535 is the summary this element keeps when it is not loaded from a file; Overload
			// compares against it.
			summary = 65535;
			hookid = 0;
			ActMomentary = false;
			SetValue = 1.0;
			ResetValue = 0.0;
			NewBubbleText = null;
		}
	
		/// <summary>
		/// Initializes a new instance of the CPicButton class
		/// </summary>
		public CPicButton(LseFile file, ILasalProject main) : this(main)
		{
			ColorSchemeLinkM newcs_text =  new ColorSchemeLinkM();
			ColorSchemeLinkM newcs_background =  new ColorSchemeLinkM();
			ColorSchemeLinkM newcs_hatch =  new ColorSchemeLinkM();
			ColorSchemeLinkM newcs_frametl =  new ColorSchemeLinkM();
			ColorSchemeLinkM newcs_framebr =  new ColorSchemeLinkM();
			this.Chkbit = ChkBitLinkM.Create(file);
			this.Room = LasalRoom.Create(file);
			this.Gfunct = LseFunctPosNeg.Create(file);
			anything = AnyThing.Create(file);
			this.Attrib = LseAttribute.Create(file);
			newcs_framebr.ReadRGB(file);
			newcs_frametl.ReadRGB(file);
			newcs_background.ReadRGB(file);
			newcs_hatch.ReadRGB(file);
			// The reads below follow the compiled file layout field by field, so the order and
			// every Skip width must stay as they are; moving, adding or dropping a read shifts
			// every field after it.
			file.Skip(2);
			file.Skip(2);
			trigger_type = (ETriggerType)file.ReadEnum16();
			file.Read16(out summary);
			file.Skip(2);
			file.Skip(4);
			file.Read08(out byte frametype);
			FrameType = frametype;
			loader = VarLabel.Create(file);
			file.Read16(out ushort access); Access = access;
			newcs_hatch.ReadSchemeLink(file);
			newcs_background.ReadSchemeLink(file);
			newcs_frametl.ReadSchemeLink(file);
			newcs_framebr.ReadSchemeLink(file);
			Statescheme = StateSchemeLinkM.Create(file);
			ButtonImages newimgz = ButtonImages.Create(file);
			TextReleased = AnyPara.Create(file);
			server = VarLabel.Create(file);
			file.Read08(out byte indexfs);
			IndexFontscheme = indexfs;
			newcs_text.ReadRGB(file);
			file.Skip(2);
			newcs_text.ReadSchemeLink(file);
			file.Read16(out ushort hotkeycode); HotkeyCode = hotkeycode;
			file.Skip(1);
			file.ReadBool08(out bool shrinkandfit);
			ZoomImages = shrinkandfit;
			file.ReadBool08(out lock_overload);
			file.ReadBool08(out doubleclick);
			file.Skip(1);
			file.Read08(out byte textalignment);
			if(newimgz != null)
				newimgz.SetAlignment(textalignment);
			cursorstop_selector = (ECursorStopSelector)file.ReadEnum08();
			TextPressed = AnyPara.Create(file);
			// Files from compiler versions below 55 carry no momentary data, so the constructor
			// defaults apply: stationary, set 1.0, reset 0.0.
			if(file.CompilerVersion >= 55)
			{
				file.ReadMomentaryStationary(out bool mom, out double sv, out double rv);
				ActMomentary = mom;
				SetValue = sv;
				ResetValue = rv;
			}
			// The bubble text exists only from compiler version 57 on; older files leave
			// NewBubbleText null.
			if(file.CompilerVersion >= 57)
			{
				NewBubbleText = AnyPara.Create(file);
			}
			// The colour links are assigned only once every read has finished, so the properties
			// keep their constructor defaults until the end of the read sequence.
			Images = newimgz;
			ColorText = newcs_text;
			ColorBackground = newcs_background;
			ColorHatch = newcs_hatch;
			ColorFrameTopLeft = newcs_frametl;
			ColorFrameBottomRight = newcs_framebr;
			// A file with no pressed text shows a copy of the released text in both states; the
			// copy keeps the two from sharing one object.
			if(TextPressed == null && TextReleased != null)
				TextPressed = TextReleased.DeepCopy();
		}
	
		/// <summary>
		/// Initializes a new instance of the CPicButton class
		/// </summary>
		protected CPicButton(CPicButton src) : base(src)
		{
			if(src.ColorBackground != null) ColorBackground = src.ColorBackground.DeepCopy();
			if(src.ColorHatch != null) ColorHatch = src.ColorHatch.DeepCopy();
			if(src.ColorFrameBottomRight != null) ColorFrameBottomRight = src.ColorFrameBottomRight.DeepCopy();
			if(src.ColorFrameTopLeft != null) ColorFrameTopLeft = src.ColorFrameTopLeft.DeepCopy();
			if(src.ColorText != null) ColorText = src.ColorText.DeepCopy();
			FrameType = src.FrameType;
			IndexFontscheme = src.IndexFontscheme;
			summary = src.summary;
			HotkeyCode = src.HotkeyCode;
			ZoomImages = src.ZoomImages;
			lock_overload = src.lock_overload;
			doubleclick = src.doubleclick;
			Access = src.Access;
			if(src.Gfunct != null) Gfunct = src.Gfunct.DeepCopy();
			if(src.anything != null) anything = src.anything.DeepCopy();
			if(src.loader != null) loader = src.loader.DeepCopy();
			if(src.TextReleased != null) TextReleased = src.TextReleased.DeepCopy();
			if(src.TextPressed != null) TextPressed = src.TextPressed.DeepCopy();
			if(src.server != null) server = src.server.DeepCopy();
			trigger_type = src.trigger_type;
			cursorstop_selector = src.cursorstop_selector;
			if(src.Images != null) Images = src.Images.DeepCopy();
			ActMomentary = src.ActMomentary;
			SetValue = src.SetValue;
			ResetValue = src.ResetValue;
			if(src.NewBubbleText != null)
				NewBubbleText = src.NewBubbleText.DeepCopy();
		}

		/// <summary>
		/// Fills the tooltip.
		/// </summary>
		/// <param name="o">The dependencyobject being hooked</param>
		/// <param name="e">Additional mouse event information.</param>
		public void FillToolTip(object o, MouseEventArgs e)
		{
			if(Element.Focusable == true && Visible && !Writeprotected)
				MakeToolTip(o as DependencyObject, server, NewBubbleText);
		}
		
		/// <summary>
		/// Removes the tooltip.
		/// </summary>
		/// <param name="o">The dependencyobject being hooked</param>
		/// <param name="e">Additional mouse event information.</param>
		public void RemoveToolTip(object o, MouseEventArgs e)
		{
			KillToolTip(o as DependencyObject);
		}
	
		/// <summary>
		/// Replaces elements with the overload element corresponding to the
		/// old set of localizations, index and variant variablestrings, as well as
		/// input variables with local configured variables.
		/// </summary>
		public override bool Overload(uint loader, uint summary)
		{
			bool retval = false;
			if(lock_overload == false) {
				// A summary of 0 matches every element, and any other value matches only the
				// summary read from the file. Nothing is replaced while lock_overload is set.
				if(summary == 0 || summary == this.summary) {
					// The result is true when the base or any one of the links below reports a
					// change; every link is still overloaded even after one has reported true.
					retval = base.Overload(loader, summary);
					if(this.Gfunct != null && Gfunct.Overload(loader, Project))
						retval = true;
					if(ColorBackground != null && ((IColorSchemeLink)ColorBackground).Overload(loader, Project))
						retval = true;
					if(ColorFrameBottomRight != null && ((IColorSchemeLink)ColorFrameBottomRight).Overload(loader, Project))
						retval = true;
					if(ColorFrameTopLeft != null && ((IColorSchemeLink)ColorFrameTopLeft).Overload(loader, Project))
						retval = true;
					if(ColorHatch != null && ((IColorSchemeLink)ColorHatch).Overload(loader, Project))
						retval = true;
					if(ColorText != null && ((IColorSchemeLink)ColorText).Overload(loader, Project))
						retval = true;
					if(anything != null && anything.Overload(loader, Project))
						retval = true;
					// The embedded object gets the caller's summary rather than this element's
					// own.
					if(lseobj != null && lseobj.Overload(loader, summary))
						retval = true;
					if(server != null && server.Overload(loader, Project))
						retval = true;
					if(NewBubbleText != null && NewBubbleText.Overload(loader, Project))
						retval = true;
				}
			}
			return retval;
		}

		
		/// <summary>
		/// Creates an objecthost
		/// </summary>
		private ILasalUIHost MakeObjectHost(ILasalRoom padding)
		{
			if(anything != null && anything.Ima == AnyThingIma.PObject) {
				ILasalObject templ = Project.ObjectList.Get(anything.Value) as ILasalObject;
				if(templ != null) {
					lseobj = templ.DeepCopy();
					// The embedded object is a deep copy of the template, so overloading it with
					// the loader value leaves the shared template in the project list unchanged.
					if(loader != null)
						lseobj.Overload((uint)loader.Value, 0);
					// calculate offset
					int x = padding.X1;
					int y = padding.Y1;
					int width = padding.X2 - padding.X1 + 1;
					int height = padding.Y2 - padding.Y1 + 1;
					switch(Attrib.HorizontalContentAlignment)
					{
					case HorizontalAlignment.Center:
						x += (width - ( lseobj.Room.X2 - lseobj.Room.X1 + 1 )) / 2;
						break;
					case HorizontalAlignment.Right:
						x += width - ( lseobj.Room.X2 - lseobj.Room.X1 + 1 );
						break;
					}
					switch(Attrib.VerticalContentAlignment)
					{
					case VerticalAlignment.Center:
						y += (height - ( lseobj.Room.Y2 - lseobj.Room.Y1 + 1 )) / 2;
						break;
					case VerticalAlignment.Bottom:
						y += height - ( lseobj.Room.Y2 - lseobj.Room.Y1 + 1 );
						break;
					}
					return lseobj.ElementStatic(Picture,x,y,1.0,1.0,host);
				}
			}
			return null;
		}
		
		/// <summary>
		/// Makes a deeper copy of this element
		/// </summary>
		public override IPicBase DeepCopy()
		{
			return new CPicButton(this);
		}
	
		/// <summary>
		/// Returns a L-R Control
		/// </summary>
		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			// create button manualy
			ILasalUIControlButton newbutton = Project.UIFactory.CreateButtonUIControl(
				this, xoff, yoff, dx, dy);
			if(newbutton != null)
			{
				// create host to be able to add a lasal object
				int x = (int)(Room.X1 * dx) + xoff;
				int y = (int)(Room.Y1 * dy) + yoff;
				ILasalUIHost newhost = Project.CreateLasalUIHost(x,y,newbutton.Width,newbutton.Height,parenthost);
				// Add our created button (having an unmanaged panel instead an managed panel)
				// [this is a very bad thing, but its necessary to be combatible with LSE]
				newhost.Add(newbutton);
				
				// Register some events
				newhost.MouseUp += MouseUp;
				newhost.MouseDown += MouseDown;
				newhost.MouseLeave += MouseLeave;
				newhost.GotFocus += GotFocus;
				newhost.LostFocus += LostFocus;
				newhost.KeyDown += KeyDown;
				newhost.KeyUp += KeyUp;
				// attach an object when requested
				ILasalRoom padding = new LasalRoom();
				// This default padding covers the whole button with no border and is used when the
				// button has no theme; a themed button replaces it with its own inner padding.
				padding.X1 = 0; // sets a border with a width of 0 pixel
				padding.Y1 = 0; // sets a border with a width of 0 pixel
				padding.X2 = (int)newbutton.Width - 1;
				padding.Y2 = (int)newbutton.Height - 1;
				if(newbutton.Theme != null)
					newbutton.GetPadding(out padding);
				// MakeObjectHost also stores the created object in lseobj, which ElementDynamic,
				// ElementEnd and Hook then rely on.
				ILasalUIHost newobject = MakeObjectHost(padding);
				if(newobject != null)
					newhost.Add(newobject);
				// Done
				button = newbutton;
				return newhost;
			}
			return null;
		}
		
		/// <summary>
		/// Handles pressing buttons
		/// </summary>
		private void KeyUp(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Return || e.Key == Key.Space)
				ButtonRelease();
		}
		
		/// <summary>
		/// Handles pressing buttons
		/// </summary>
		private void KeyDown(object sender, KeyEventArgs e)
		{
			if(e.Key == Key.Return || e.Key == Key.Space)
				ButtonPress();
		}
		
		/// <summary>
		/// Handles gotfocus on buttons
		/// </summary>
		private void OnFocusChanged(FocusState state)
		{
			DoButtonColors(state);
		}
		
		/// <summary>
		/// Handles gotfocus on buttons
		/// </summary>
		private void GotFocus(object sender, RoutedEventArgs e)
		{
			OnFocusChanged(FocusState.Focused);
		}
		
		/// <summary>
		/// Handles lostfocus on buttons
		/// </summary>
		private void LostFocus(object sender, RoutedEventArgs e)
		{
			Project.FunctionStack.ClearRepeater();
			OnFocusChanged(FocusState.Normal);
		}

		/// <summary>
		/// Handles a mouse leave event
		/// </summary>
		private void MouseLeave(object sender, MouseEventArgs e)
		{
			Project.FunctionStack.ClearRepeater();
			LasalUIControlButton b = button as LasalUIControlButton;
			// Leaving the button while it is pressed releases it only for momentary buttons or
			// when the variable cannot be read. A readable stationary variable keeps its toggled
			// value.
			if(b != null && b.State == true && activated == true) {
				double state;
				// We can not overwrite stationary buttons state if
				// the variable is physically exists here anyway, whatever.
				if(ActMomentary || !Project.VariableList.GetValue(out state, server, false, false))
					MouseUp(sender, null);
			}
		}
		
		/// <summary>
		/// Does the button function(s)
		/// </summary>
		public virtual void PerformFunctionButton(bool press, ETriggerType trigger)
		{
			ILseFunct f = null;
			if(Gfunct != null)
				f = Gfunct.Get(press);
			if(server != null || f != null) {
				// The repeater is queued even when only the variable or only a function exists. It
				// always carries SetValue, whether this is a press or a release.
				Project.FunctionStack.Add(new LasalFunctionRepeater(trigger, f, Picture, server, SetValue));
			}
		}
		
		/// <summary>
		/// Sets a value for the button
		/// </summary>
		private void SetButtonValue(IVarLabel vl, double value)
		{
			// A NaN set or reset value means the variable is not written.
			if(vl != null && !Double.IsNaN(value))
				Project.VariableList.SetValue(vl, value);
		}
		
		/// <summary>
		/// Called by the release events of the button
		/// </summary>
		private void ButtonRelease()
		{
			Project.FunctionStack.ClearRepeater();
			// A release counts only after a press on this button has set activated, so a stray
			// mouse-up or key-up does nothing.
			if(!Writeprotected && activated) {
				bool state = false;
				PerformFunctionButton(false,ETriggerType.OnChanged);
				// A momentary button writes the reset value on release. A stationary button only
				// reads its state back, because the toggle was already written on press.
				if(ActMomentary)
					SetButtonValue(server, ResetValue);
				else
					GetStationaryState(ref state);
				LasalUIControlButton b = button as LasalUIControlButton;
				if(b != null) {
					b.State = state;
				}
				activated = false;
			}
		}
		
		/// <summary>
		/// Gets the stationary state, but only as as a hint
		/// because we know that without this value presence it costs nothing
		/// </summary>
		private bool GetStationaryState(ref bool state)
		{
			double returns;
			// We dont need the stationary button physically so we can
			// skip to physically check the variable
			if(Project.VariableList.GetValue(out returns, server, true, false)) {
				// The comparison is exact, so a variable holding any value other than SetValue
				// counts as not set.
				if(returns == SetValue)
					state = true;
				else
					state = false;
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Called by the press events of the button
		/// </summary>
		private void ButtonPress()
		{
			Project.FunctionStack.ClearRepeater();
			if(!Writeprotected) {
				bool state = true;
				LasalUIControlButton b = button as LasalUIControlButton;
				// This is set before any write, so the release that follows is honoured even if no
				// value could be written.
				activated = true;
				// Only update button value on press event
				if(ActMomentary)
					SetButtonValue(server, SetValue);
				else if(GetStationaryState(ref state)) {
					// The button toggles: when the variable equals SetValue it writes ResetValue,
					// otherwise it writes SetValue. The second read picks up the value the
					// variable actually holds afterwards.
					SetButtonValue(server, state?ResetValue:SetValue); // invert last result value
					GetStationaryState(ref state); // fetch result writeback
				}
				// The press uses the configured trigger type, while a release always uses
				// OnChanged.
				PerformFunctionButton(true, trigger_type);
				if(b != null)
					b.State = state;
			}
		}
		
		/// <summary>
		/// Called by the mousedown event of the button
		/// </summary>
		private void MouseDown(object sender, MouseButtonEventArgs e)
		{
			// A null argument comes from the synthetic call in MouseLeave and is treated as the
			// left button.
			if(e == null || e.ChangedButton == MouseButton.Left)
				ButtonPress();
		}
		
		/// <summary>
		/// Called by the mouseup event of the button
		/// </summary>
		private void MouseUp(object sender, MouseButtonEventArgs e)
		{
			if(e == null || e.ChangedButton == MouseButton.Left)
				ButtonRelease();
		}
		
		/// <summary>
		/// Returns true if the element should be stopped at
		/// (tab index and cursor appearance)
		/// </summary>
		
		public override bool IsFocusableWithKeyboard(bool preselect)
		{
			// Buttons set to stop only on writable variables are reached by keyboard focus only
			// while their variable is writable; all others follow the preselect request.
			if(cursorstop_selector == ECursorStopSelector.StopOnlyWritableVariables)
				return preselect && server != null && !Writeprotected;
			else
				return preselect;
		}

		/// <summary>
		/// Renders the element dynamically
		/// </summary>
		/// <returns>
		/// Returns true if the rendering actually changed pixels or not
		/// </returns>
		public override bool ElementDynamic(bool changed)
		{
			DoVisualAndWriteprotectedFlags(server);
			// Colours, access and texts are refreshed while the element is visible, or whenever a
			// change is already pending.
			if(Visible || changed) {
				if(lseobj != null)
					lseobj.ElementDynamic();
				DoAccess(ref changed, Access);
				// Call runs on every colour link without a null check, so these links must not be
				// null by this point.
				ColorBackground.Call(ref changed, Project);
				ColorHatch.Call(ref changed, Project);
				ColorText.Call(ref changed, Project);
				ColorFrameTopLeft.Call(ref changed, Project);
				ColorFrameBottomRight.Call(ref changed, Project);
				LasalUIControlButton b = button as LasalUIControlButton;
				if(b != null) {
					if(changed) {
						b.ColorBackground = ColorBackground.Get();
						b.ColorBottomRight = ColorFrameBottomRight.Get();
						b.ColorTopLeft = ColorFrameTopLeft.Get();
						b.ColorHatch = ColorHatch.Get();
						b.ColorText = ColorText.Get();
					}
					// Only the write-protect flag decides whether the button is active.
					bool action = (Writeprotected) ? false : true;
					if(b.Active != action) {
						changed = true;
						b.Active = action;
					}
					// update state from variable in case its not momentary
					bool state;
					// For stationary buttons the shown state follows the variable each cycle, so
					// changes made elsewhere are displayed.
					if(!ActMomentary) {
						state = b.State;
						if(GetStationaryState(ref state) && state != b.State) {
							changed = true;
							b.State = state;
						}
					}
					string ptext, rtext;
					ptext = Project.TextPool.Get(TextPressed);
					rtext = Project.TextPool.Get(TextReleased);
					if(b.TextPressed != ptext) {
						b.TextPressed = ptext;
						changed = true;
					}
					if(b.TextReleased != rtext) {
						b.TextReleased = rtext;
						changed = true;
					}
				}
			}
			return changed;
		}
		
		/// <summary>
		/// Performs end actions for the button
		/// </summary>
		public override void ElementEnd()
		{
			if(lseobj != null)
				lseobj.ElementEnd();
		}
		
		/// <summary>
		/// Modifies the hotkey associated with this element
		/// </summary>
		/// <param name="hookid">
		/// The id of the hook to disconnect</param>
		uint HookDisableButton(uint hookid)
		{
			LasalUIControlButton b = button as LasalUIControlButton;
			if(hookid != 0 && Project.HookService != null)
				Project.HookService.DisConnect(hookid);
			if(b != null)
				b.Hook = 0; // from lpc = hotkey/autostop Disabled
			return 0;
		}

		/// <summary>
		/// Modifies the hotkey associated with this element
		/// </summary>
		/// <param name="hotkeycode">
		/// The 65535 in case of none hotkey or a value from 0 to 9 (hotkey)</param>
		uint HookEnableButton(uint hotkeycode)
		{
			LasalUIControlButton b = button as LasalUIControlButton;
			if(b != null) {
				// The hook value is stored one higher than the hotkey code, so 0 keeps its meaning
				// as disabled; code 0 is stored as 1.
				b.Hook = hotkeycode + 1u;
				if(Project.HookService != null) {
					Point pos = GetAbsolutOffset();
					Point end = new Point(pos.X + b.Width, pos.Y + b.Height);
					return Project.HookService.Connect(pos, end, hotkeycode);
				} else
					return 1;
			}
			return 0;
		}

		/// <summary>
		/// Respects LPC "BOOL hook(BOOL set)"
		/// </summary>
		/// <param name="state">
		/// True in case the hook is activated or false for deactivation
		/// </param>
		public override void Hook(bool state)
		{
			if(Project.HookService != null) {
				if(state == true) {
					if(Visible && !Writeprotected) {
						// 65535 means the element has no hotkey. A nonzero hookid means it is
						// already connected, so it is not connected twice.
						if(hookid == 0 && HotkeyCode != 65535) {
							hookid = HookEnableButton(HotkeyCode);
						}
					} else
						state = false;
				}
				if(state == false) {
					if(hookid != 0)
						hookid = HookDisableButton(hookid);
					// Hook object
					if(lseobj != null)
						lseobj.Hook(false);
				}
			}
		}
		
		/// <summary>
		/// Called by ui events about button states
		/// </summary>
		public void DoButtonColors(FocusState state)
		{
			ILasalUIControlButton b = button;
			if(b != null) // construct in progress
			{
				if(state == FocusState.Hover) {
					// A hover or focus colour set from the setup list overrides the element's
					// colours, with hatch set to the background colour. When that set is absent,
					// the element keeps whatever colours it had.
					var cs = Project.SetUpList.EditcolorActiveChanged;
					if(cs != null) {
						b.ColorBackground = cs.ColorBackground.Call(Project);
						b.ColorHatch = b.ColorBackground;
						b.ColorText = cs.ColorText.Call(Project);
						b.ColorTopLeft = cs.ColorFrameTopLeft.Call(Project);
						b.ColorBottomRight = cs.ColorFrameBottomRight.Call(Project);
						return;
					}
				} else if(state == FocusState.Focused) {
					var cs = Project.SetUpList.EditcolorActive;
					if(cs != null) {
						b.ColorBackground = cs.ColorBackground.Call(Project);
						b.ColorHatch = b.ColorBackground;
						b.ColorText = cs.ColorText.Call(Project);
						b.ColorTopLeft = cs.ColorFrameTopLeft.Call(Project);
						b.ColorBottomRight = cs.ColorFrameBottomRight.Call(Project);
						return;
					}
				} else { // Focus_Normal
					// The normal state restores the element's own colour links as last resolved by
					// ElementDynamic.
					b.ColorBackground = ColorBackground.Get();
					b.ColorHatch = ColorHatch.Get();
					b.ColorText = ColorText.Get();
					b.ColorTopLeft = ColorFrameTopLeft.Get();
					b.ColorBottomRight = ColorFrameBottomRight.Get();
				}
			}
		}
	}
}
