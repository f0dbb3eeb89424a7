/*
 * Implements the input/output fields of a picture mask. CIoBase holds the color links, the server
 * variable link and flags common to all I/O fields. It refreshes colors and write protection on
 * each dynamic pass, recolors its UI control when focus changes, and moves focus to the field
 * whose server variable matches a requested number. CIoString adds a text editor control. Its
 * dynamic pass reads the server variable as a string and pushes the text to the editor only when
 * it or the colors changed. Confirmed input is written back to the same variable.
 */
namespace LseWin.LSE.Picturemask
{
	using System;
	using System.Windows.Input;
	using System.Windows;
	using LseWin.LSE;
	using LseWin.LSE.Properties;
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Project;
	using LseWin.LSE.ILasalUI;
	using LseWin.LSE.SetUp;

	/* I/O =============================================================================================== */
	internal class CIoBase : CPicBase, IIoBase, IPicBase
	{
		/// <summary>
		/// Color links resolved against the project on each dynamic pass; any of them may be null,
		/// and every use checks for that.
		/// </summary>
		public IColorSchemeLinkM ColorBackground { get; set; }
		public IColorSchemeLinkM ColorHatch { get; set; }
		public IColorSchemeLinkM ColorFrameTopLeft { get; set; }
		public IColorSchemeLinkM ColorFrameBottomRight { get; set; }
		public IColorSchemeLinkM ColorText { get; set; }
		public byte FrameType { get; set; }
		public byte IndexFontscheme { get; set; }
		/// <summary>
		/// Variable link this field displays and edits; it may refer to a variable by number or by
		/// CRC.
		/// </summary>
		public IVarLabel Server { get; set; }
		/// <summary>
		/// When true, Overload does nothing and returns false, so the field keeps its links.
		/// </summary>
		public bool LockOverload { get; set; }
		/// <summary>
		/// Group number matched against the summary argument of Overload; a summary of 0 matches
		/// every field.
		/// </summary>
		public UInt16 Summary { get; set; }
		/// <summary>
		/// Forces Writeprotected to true on every dynamic pass, whatever the server variable
		/// allows.
		/// </summary>
		public bool OnlyOutput { get; set; }
		public IAnyPara NewBubbleText { get; set; }

		/// <summary>
		/// Leaves all properties at their C# defaults, so OnlyOutput is false here, unlike the
		/// project constructor.
		/// </summary>
		public CIoBase()
		{
		}
		
		/// <summary>
		/// A new field starts as output only (OnlyOutput true) with no links set.
		/// </summary>
		public CIoBase(ILasalProject main) : base(main)
		{
			ColorBackground = null;
			ColorHatch = null;
			ColorFrameTopLeft = null;
			ColorFrameBottomRight = null;
			ColorText = null;
			Server = null;
			LockOverload = false;
			Summary = 0;
			FrameType = 0;
			IndexFontscheme = 0;
			OnlyOutput = true;
			NewBubbleText = null;
		}
		
		/// <summary>
		/// The writeprotect argument becomes OnlyOutput, so a true value makes the field
		/// display-only.
		/// </summary>
		public CIoBase(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(main)
		{
			Room = rawdata.room;
			Attrib = rawdata.attrib;
			Chkbit = rawdata.chkbit;
			Statescheme = rawdata.statescheme;
			OnlyOutput = writeprotect;
			ColorBackground = rawdata.color_background;
			ColorHatch = rawdata.color_hatch;
			ColorFrameTopLeft = rawdata.color_frametl;
			ColorFrameBottomRight = rawdata.color_framebr;
			ColorText = rawdata.color_text;
			Server = rawdata.server;
			LockOverload = rawdata.lock_overload;
			Summary = rawdata.summary;
			FrameType = rawdata.frametype;
			IndexFontscheme = rawdata.index_fontscheme;
			NewBubbleText = rawdata.NewBubbleText;
		}
		
		/// <summary>
		/// Deep copies every non-null link so the copy can be overloaded without changing src; null
		/// links stay null.
		/// </summary>
		protected CIoBase(CIoBase src)
			: base(src)
		{
			if (src.ColorBackground != null)
			{
				ColorBackground = src.ColorBackground.DeepCopy();
			}
			if (src.ColorHatch != null)
			{
				ColorHatch = src.ColorHatch.DeepCopy();
			}
			if(src.ColorFrameBottomRight != null)
			{
				ColorFrameBottomRight = src.ColorFrameBottomRight.DeepCopy();
			}
			if(src.ColorFrameTopLeft != null)
			{
				ColorFrameTopLeft = src.ColorFrameTopLeft.DeepCopy();
			}
			if (src.ColorText != null)
			{
				ColorText = src.ColorText.DeepCopy();
			}
			if (src.Server != null)
			{
				Server = src.Server.DeepCopy();
			}
			if (src.NewBubbleText != null)
			{
				NewBubbleText = src.NewBubbleText.DeepCopy();
			}

			LockOverload = src.LockOverload;
			Summary = src.Summary;
			FrameType = src.FrameType;
			IndexFontscheme = src.IndexFontscheme;
			OnlyOutput = src.OnlyOutput;
		}
		
		/// <summary>
		/// Shows a tooltip built from the server link and bubble text, but only while the field is
		/// visible.
		/// </summary>
		public void FillToolTip(Object o, MouseEventArgs e)
		{
			if (Visible)
			{
				MakeToolTip(o as DependencyObject, Server, NewBubbleText);
			}
		}
		
		public void RemoveToolTip(Object o, MouseEventArgs e)
		{
			KillToolTip(o as DependencyObject);
		}
		
		/// <summary>
		/// Unlike the copy constructor, this assigns the link references, so the field ends up
		/// sharing the same link objects with src.
		/// </summary>
		public void Merge(IIoBase src)
		{
			base.Merge((IPicBase)src);
			ColorBackground = src.ColorBackground;
			ColorHatch = src.ColorHatch;
			ColorFrameTopLeft = src.ColorFrameTopLeft;
			ColorFrameBottomRight = src.ColorFrameBottomRight;
			ColorText = src.ColorText;
			FrameType = src.FrameType;
			IndexFontscheme = src.IndexFontscheme;
			Server = src.Server;
			LockOverload = src.LockOverload;
			Summary = src.Summary;
			OnlyOutput = src.OnlyOutput;
			NewBubbleText = src.NewBubbleText;
		}
		
		/// <summary>
		/// Overloads only when unlocked and the summary is 0 or equals Summary, e.g. summary 3
		/// reaches a field with Summary 3 but not one with Summary 4. Every non-null link is
		/// overloaded even after k is true, and the result is true if any of them reported a
		/// change.
		/// </summary>
		public override bool Overload(uint loader, UInt32 summary)
		{
			if (!LockOverload)
			{
				if ((summary == 0) || (summary == Summary))
				{
					Boolean k = base.Overload(loader, summary);
					if ((ColorBackground != null) && ColorBackground.Overload(loader, Project)) k = true;
					if ((ColorHatch != null) && ColorHatch.Overload(loader, Project)) k = true;
					if ((ColorFrameTopLeft != null) && ColorFrameTopLeft.Overload(loader, Project)) k = true;
					if ((ColorFrameBottomRight != null) && ColorFrameBottomRight.Overload(loader, Project)) k = true;
					if ((ColorText != null) && ColorText.Overload(loader, Project)) k = true;
					if ((Server != null) && Server.Overload(loader, Project)) k = true;
					if ((NewBubbleText != null) && NewBubbleText.Overload(loader, Project)) k = true;
					return k;
				}
			}
			return false;
		}
		
		public override IPicBase DeepCopy()
		{
			return new CIoBase(this);
		}

		/// <summary>
		/// The base I/O field creates no control; subclasses such as CIoString build their own.
		/// </summary>
		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			return null;
		}
		public override void ElementEnd()
		{
		}

		/// <summary>
		/// Write protection is set from the server first and then forced on by OnlyOutput, so this
		/// order lets OnlyOutput win. Colors are recalculated only while visible, and each link may
		/// set changed through the ref argument.
		/// </summary>
		public override Boolean ElementDynamic(Boolean changed)
		{
			DoVisualAndWriteprotectedFlags(Server);
			if(OnlyOutput) Writeprotected = true;
			if (Visible)
			{
				if (ColorText != null) ColorText.Call(ref changed, Project);
				if (ColorBackground != null) ColorBackground.Call(ref changed, Project);
				if (ColorFrameTopLeft != null) ColorFrameTopLeft.Call(ref changed, Project);
				if (ColorFrameBottomRight != null) ColorFrameBottomRight.Call(ref changed, Project);
				if (ColorHatch != null) ColorHatch.Call(ref changed, Project);
			}
			return changed;
		}
		
		/// <summary>
		/// A field that just became focused takes the project's changed-edit colors, a focused one
		/// takes the active-edit colors, and any other state restores the field's own link colors.
		/// A missing collection leaves the colors untouched, and null links are skipped.
		/// </summary>
		public void DoChkBoxColors(FocusState state)
		{
			ILasalUIControlChkBox p = Element as ILasalUIControlChkBox;
			if (p == null)
			{
				return;
			}
			if (state == FocusState.BecameFocused)
			{
				ILasalColorCollection c = Project.SetUpList.EditcolorActiveChanged;
				if (c != null)
				{
					p.ColorBackground = c.ColorBackground.Call(Project);
					p.ColorText = c.ColorText.Call(Project);
					p.ColorTopLeft = c.ColorFrameTopLeft.Call(Project);
					p.ColorBottomRight = c.ColorFrameBottomRight.Call(Project);
					p.ColorHatch = c.ColorHatch.Call(Project);
				}
			}
			else if (state == FocusState.Focused)
			{
				ILasalColorCollection c = Project.SetUpList.EditcolorActive;
				if (c != null)
				{
					p.ColorBackground = c.ColorBackground.Call(Project);
					p.ColorText = c.ColorText.Call(Project);
					p.ColorTopLeft = c.ColorFrameTopLeft.Call(Project);
					p.ColorBottomRight = c.ColorFrameBottomRight.Call(Project);
					p.ColorHatch = c.ColorHatch.Call(Project);
				}
			}
			else
			{
				if (ColorBackground != null) p.ColorBackground = ColorBackground.Get();
				if (ColorHatch != null) p.ColorHatch = ColorHatch.Get();
				if (ColorText != null) p.ColorText = ColorText.Get();
				if (ColorFrameTopLeft != null) p.ColorTopLeft = ColorFrameTopLeft.Get();
				if (ColorFrameBottomRight != null) p.ColorBottomRight = ColorFrameBottomRight.Get();
			}
		}
		
		/// <summary>
		/// Same focus color rules as DoChkBoxColors, applied to an editor control.
		/// </summary>
		public void DoEditorColors(FocusState state)
		{
			ILasalUIControlEditor p = Element as ILasalUIControlEditor;
			if (p == null)
			{
				return;
			}
			if (state == FocusState.BecameFocused)
			{
				ILasalColorCollection c = Project.SetUpList.EditcolorActiveChanged;
				if (c != null)
				{
					p.ColorBackground = c.ColorBackground.Call(Project);
					p.ColorHatch = c.ColorHatch.Call(Project);
					p.ColorText = c.ColorText.Call(Project);
					p.ColorTopLeft = c.ColorFrameTopLeft.Call(Project);
					p.ColorBottomRight = c.ColorFrameBottomRight.Call(Project);
				}
			}
			else if (state == FocusState.Focused)
			{
				ILasalColorCollection c = Project.SetUpList.EditcolorActive;
				if (c != null)
				{
					p.ColorBackground = c.ColorBackground.Call(Project);
					p.ColorHatch = c.ColorHatch.Call(Project);
					p.ColorText = c.ColorText.Call(Project);
					p.ColorTopLeft = c.ColorFrameTopLeft.Call(Project);
					p.ColorBottomRight = c.ColorFrameBottomRight.Call(Project);
				}
			}
			else
			{
				if (ColorBackground != null) p.ColorBackground = ColorBackground.Get();
				if (ColorHatch != null) p.ColorHatch = ColorHatch.Get();
				if (ColorText != null) p.ColorText = ColorText.Get();
				if (ColorFrameTopLeft != null) p.ColorTopLeft = ColorFrameTopLeft.Get();
				if (ColorFrameBottomRight != null) p.ColorBottomRight = ColorFrameBottomRight.Get();
			}
		}
		
		/// <summary>
		/// Same focus color rules as DoChkBoxColors, applied to a combo box control.
		/// </summary>
		public void DoComboBoxColors(FocusState state)
		{
			ILasalUIControlComboBox p = Element as ILasalUIControlComboBox;
			if (p == null)
			{
				return;
			}
			if (state == FocusState.BecameFocused)
			{
				ILasalColorCollection c = Project.SetUpList.EditcolorActiveChanged;
				if (c != null)
				{
					p.ColorBackground = c.ColorBackground.Call(Project);
					p.ColorHatch = c.ColorHatch.Call(Project);
					p.ColorText = c.ColorText.Call(Project);
					p.ColorTopLeft = c.ColorFrameTopLeft.Call(Project);
					p.ColorBottomRight = c.ColorFrameBottomRight.Call(Project);
				}
			}
			else if (state == FocusState.Focused)
			{
				ILasalColorCollection c = Project.SetUpList.EditcolorActive;
				if (c != null)
				{
					p.ColorBackground = c.ColorBackground.Call(Project);
					p.ColorHatch = c.ColorHatch.Call(Project);
					p.ColorText = c.ColorText.Call(Project);
					p.ColorTopLeft = c.ColorFrameTopLeft.Call(Project);
					p.ColorBottomRight = c.ColorFrameBottomRight.Call(Project);
				}
			}
			else
			{
				if (ColorBackground != null) p.ColorBackground = ColorBackground.Get();
				if (ColorHatch != null) p.ColorHatch = ColorHatch.Get();
				if (ColorText != null) p.ColorText = ColorText.Get();
				if (ColorFrameTopLeft != null) p.ColorTopLeft = ColorFrameTopLeft.Get();
				if (ColorFrameBottomRight != null) p.ColorBottomRight = ColorFrameBottomRight.Get();
			}
		}
		
		/// <summary>
		/// A CRC link is first turned into a variable number so it can be compared with varno.
		/// Focus moves only if the field is editable, visible, has a focusable control and the
		/// number matches. The method returns true only if focus really moved, and the touch editor
		/// kind follows the concrete subclass, with None for any other type.
		/// </summary>
		public override bool FunctionEdit(uint varno, bool opentoucheditor)
		{
			IVarLabel serv = Server;
			if (serv != null)
			{
				if (serv.Ima == VarLabelIma.VarCrc)
				{
					serv = new VarLabel(VarLabelIma.VarNo, Project.VariableList.GetVarNoByCrc((int)serv.Value));
				}
				if ((serv.Ima == VarLabelIma.VarNo) && (!Writeprotected) && Visible && (Element != null))
				{
					if (serv.Value == varno)
					{
						if (Element.Focusable)
						{
							if (Element.Focus())
							{
								if (opentoucheditor)
								{
									TouchEditorType editor = TouchEditorType.None;
									if (this is CIoDate) editor = TouchEditorType.Date;
									else if (this is CIoTime) editor = TouchEditorType.Time;
									else if (this is CIoString) editor = TouchEditorType.String;
									else if (this is CIoIpAddress) editor = TouchEditorType.IpAddress;
									Project.StartTouchEditor(editor, Server, (IIoBase)this);
								}
								return true;
							}
						}
					}
				}
			}
			return false;
		}
		/// <summary>
		/// varno stays UInt32.MaxValue when the link is neither a number nor a CRC, or when the CRC
		/// lookup returns that value, and then false is returned without trying to focus.
		/// </summary>
		public override bool FunctionEditFirstInput(bool opentoucheditor)
		{
			IVarLabel serv = Server;
			if (serv != null)
			{
				uint varno = UInt32.MaxValue;
				if (serv.Ima == VarLabelIma.VarNo) varno = (UInt32)serv.Value;
				else if (serv.Ima == VarLabelIma.VarCrc) varno = Project.VariableList.GetVarNoByCrc((int)serv.Value);
				if (varno != UInt32.MaxValue) return FunctionEdit(varno, opentoucheditor);
			}
			return false;
		}
		/// <summary>
		/// When the picture was opened through the ESC key, escaping returns from the picture;
		/// otherwise focus goes back to the picture's default field.
		/// </summary>
		protected void OnInputEscape()
		{
			if((Picture != null) && (Picture.Ima != null) && (Picture.Ima.Ima == AnyThingIma.Ima_KEY_ESC))
			{
				Project.FunctionReturn(Picture);
				return;
			}
			Project.FunctionDefaultFocus(Picture);
		} // OnInputEscape
	} // class CIoBase


	/* STRING ============================================================================================ */
	internal class CIoString : CIoBase
	{
		/// <summary>
		/// hide is set from the constructor argument. act_string caches the last text sent to the
		/// editor, so unchanged values are not pushed again.
		/// </summary>
		protected Boolean hide;
		protected String act_string;
		
		public CIoString(LseRawData rawdata, Boolean hidden, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			hide = hidden;
			act_string = null;
		}
		protected CIoString(CIoString src)
			: base(src)
		{
			hide = src.hide;
			act_string = src.act_string;
		}
		
		public override IPicBase DeepCopy()
		{
			return (IPicBase) new CIoString(this);
		}
		
		public override Boolean Overload(uint loader, UInt32 summary)
		{
			if (LockOverload == false)
			{
				return base.Overload(loader, summary);
			}
			return false;
		}
		
		/// <summary>
		/// Wires the editor's confirm, focus, escape and touch editor callbacks to this field and
		/// returns the editor, or null if the factory made none.
		/// </summary>
		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			ILasalUIControlEditor p = Project.UIFactory.CreateEditorUIControl(this, xoff, yoff, dx, dy);
			if (p != null)
			{
				p.OnInputConfirm = OnInputConfirm;
				p.OnFocusChanged = OnFocusChanged;
				p.OnInputEscape = OnInputEscape;
				p.OnOpenToucheditor = OnOpenToucheditor;
				p.Type = EditorType.String;
			}
			return (ILasalUIControl)p;
		}
		/// <summary>
		/// Opens the string touch editor only for a visible field that is not write protected.
		/// </summary>
		private void OnOpenToucheditor()
		{
			if (Writeprotected == false)
			{
				if (Visible == true)
				{
					Project.StartTouchEditor(TouchEditorType.String, Server, (IIoBase)this);
				}
			}
		}
		private void OnFocusChanged(FocusState state)
		{
			DoEditorColors(state);
		}
		/// <summary>
		/// The editor receives the result of SetString, which reports whether the text could be
		/// written to the server variable.
		/// </summary>
		private Boolean OnInputConfirm(String txt)
		{
			return Project.VariableList.SetString(Server, txt);
		}
		/// <summary>
		/// Runs only when the element is an editor, and the base pass runs first so color changes
		/// count too. A change is detected against the cache, e.g. cached "12" and read "13" gives
		/// changed, while "12" again keeps the previous flag. Null after null is no change. When
		/// changed, the text is pushed and the colors are reapplied for the current focus state.
		/// </summary>
		public override Boolean ElementDynamic(Boolean changed)
		{
			ILasalUIControlEditor p = Element as ILasalUIControlEditor;
			if (p != null)
			{
				changed = base.ElementDynamic(changed);
				String actstring;
				if (Project.VariableList.GetString(out actstring, Server, true))
				{
					if (actstring == null)
					{
						if (act_string != null)
						{
							act_string = null;
							changed = true;
						}
					}
					else if (actstring.Equals(act_string) == false)
					{
						act_string = actstring;
						changed = true;
					}
					if (changed)
					{
						p.ActText = act_string;
						DoEditorColors(p.FocusState);
					}
				}
				else
				{
					// If the read fails, the field is hidden and the cache is cleared, so the next
					// successful read, even of the same text, counts as a change.
					Visible = false;
					act_string = null;
				}
			}
			return changed;
		}
	}
}
