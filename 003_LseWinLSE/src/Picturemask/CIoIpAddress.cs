/*
 * Binds one IP-address variable to an editor control. ElementStatic builds the editor and wires
 * its callbacks. The callbacks turn typed or stepped text into a number through the project
 * library and write it to the variable. ElementDynamic polls the variable each cycle and reformats
 * the text when the value differs from act_value. act_value is the state shared by the write path
 * and the poll, and a failed read hides the control and resets it to 0.
 */
using System;
using System.Windows;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Project;
namespace LseWin.LSE.Picturemask
{
	internal class CIoIpAddress : CIoBase
	{
		/// <summary>
		/// Last value shown in the editor, kept as the number the library produces for an address;
		/// ElementDynamic compares the polled value against it to decide whether to rewrite the
		/// text.
		/// </summary>
		protected double act_value;

		public CIoIpAddress(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			act_value = 0;
		}

		protected CIoIpAddress(CIoIpAddress src)
			: base(src)
		{
			act_value = src.act_value;
		}

		public override IPicBase DeepCopy()
		{
			return new CIoIpAddress(this);
		}

		public override bool Overload(uint loader, uint summary)
		{
			if (LockOverload)
				return false;

			return base.Overload(loader, summary);
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			if (Server == null)
				return null;

			ILasalUIControlEditor editor = this.Project.UIFactory.CreateEditorUIControl(this, xoff, yoff, dx, dy);
			if (editor != null)
			{
				editor.OnInputConfirm = new InputSaveDelegate(OnInputConfirm);
				editor.OnFocusChanged = new InputFocusDelegate(OnFocusChanged);
				editor.OnInputEscape = new InputEscapeDelegate(OnInputEscape);
				editor.OnOpenToucheditor = new InputOpenToucheditorDelegate(OnOpenToucheditor);
				editor.OnInputIncDec = new IncDecDelegate(OnInputIncDec);
				editor.Type = EditorType.IP;
			}

			return editor;
		}

		private void OnOpenToucheditor()
		{
			// Ansteuerung für den Toucheditor
			if ((Writeprotected == false) && (Visible))
			{
				this.Project.StartTouchEditor(TouchEditorType.IP, Server, this, null, null, null, null);
			}
		}

		private void OnFocusChanged(FocusState state)
		{
			DoEditorColors(state);
		}

		private bool OnInputConfirm(String txt)
		{
			double v = this.Project.Library.ToIpAddress(txt);
			// Offsetting act_value from the written number v makes dbl != act_value hold when
			// ElementDynamic next reads v back, so the text is rewritten; for example, v = 100
			// gives act_value 117.123.
			act_value = v + 17.123; // Magische Nummer. Damit der nächste Abgleich FALSE ergibt.
			return this.Project.VariableList.SetValue(Server, v);
		}

		private void OnInputIncDec(bool increment, ref FocusState focus)
		{
			var editor = Element as ILasalUIControlEditor;
			if (editor != null)
			{
				string t = editor.GetActualEditorText();
				var v = this.Project.Library.ToIpAddress(t);
				v = this.Project.Library.AddSubIpAddress(v, (increment ? 1 : -1));

				// With EditorIncDec set, each step is written straight to the variable and focus
				// is dropped; otherwise only the editor text changes, and the value waits for
				// confirmation.
				if (this.Project.SetUpList.EditorIncDec)
				{
					this.Project.VariableList.SetValue(Server, v);
					focus = FocusState.Lost;
					return;
				}

				String txt = this.Project.Library.FormatIpAddress(v);
				editor.SetTextToActiveChanged(txt);
				DoEditorColors(FocusState.Active);
				focus = FocusState.Active;
			}
		}

		public override bool ElementDynamic(bool changed)
		{
			changed = base.ElementDynamic(changed);

			double dbl;
			if (this.Project.VariableList.GetValue(out dbl, Server, true, true))
			{
				if (dbl != act_value)
				{
					act_value = dbl;
					changed = true;
				}

				var editor = Element as ILasalUIControlEditor;
				if (editor != null)
				{
					if (changed)
					{
						editor.ActText = this.Project.Library.FormatIpAddress((uint)(act_value));
						DoEditorColors(editor.FocusState);
					}
				}
			}
			else
			{
				Visible = false;
				act_value = 0;
			}

			return changed;
		}
	}
}
