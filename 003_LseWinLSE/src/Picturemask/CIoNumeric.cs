/*
 * Binds a numeric variable to an editor control and converts between the stored value and the
 * displayed unit. ElementStatic builds the editor and wires its callbacks. OnInputConfirm and the
 * increment/decrement path parse text, convert it back through the variable's unit, check the
 * limits and write it. ElementDynamic polls the variable each cycle, converts the value for
 * display, and redraws when the value, unit, comma setting or base state changed. act_numval holds
 * the last displayed value in display units and links the write path to the poll.
 */
using System;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Project;
using LseWin.LSE.Units;
namespace LseWin.LSE.Picturemask
{
	internal class CIoNumeric : CIoBase
	{
		protected bool hide;
		protected double act_numval;
		protected ILasalUnit act_unit;
		protected bool commasign;
		protected bool leadingzero;

		public CIoNumeric(LseRawData rawdata, bool hidden, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			hide = hidden;
			// NaN never equals any read value, so the first ElementDynamic always formats the
			// text.
			act_numval = Double.NaN;
			act_unit = null;
			commasign = false;
			leadingzero = false;
		}

		protected CIoNumeric(CIoNumeric src)
			: base(src)
		{
			hide = src.hide;
			act_numval = src.act_numval;
			act_unit = src.act_unit;
			commasign = src.commasign;
			leadingzero = src.leadingzero;
		}

		public override bool Overload(uint loader, uint summary)
		{
			if (LockOverload)
				return false;

			return base.Overload(loader, summary);
		}

		public override IPicBase DeepCopy()
		{
			return new CIoNumeric(this);
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			if (Server == null)
				return null;

			var v = Project.VariableList.Get((uint)Server.Value);
			// Leading-zero formatting is taken from the variable only once, when the control is
			// built.
			if (v != null)
				leadingzero = v.LeadingZero;

			ILasalUIControlEditor editor = this.Project.UIFactory.CreateEditorUIControl(this, xoff, yoff, dx, dy);
			if (editor != null)
			{
				editor.Type = EditorType.Numeric;
				editor.OnInputConfirm = new InputSaveDelegate(OnInputConfirm);
				editor.OnInputIncDec = new IncDecDelegate(OnInputIncDec);
				editor.OnInputEscape = new InputEscapeDelegate(OnInputEscape);
				editor.OnFocusChanged = new InputFocusDelegate(OnFocusChanged);
				editor.OnOpenToucheditor = new InputOpenToucheditorDelegate(OnOpenToucheditor);
			}

			return editor;
		}

		private void OnOpenToucheditor()
		{
			// Ansteuerung für den Toucheditor
			if ((Writeprotected == false) && (Visible))
			{
				this.Project.StartTouchEditor(TouchEditorType.Numeric, Server, this, null, null, null, null);
			}
		}

		private void OnFocusChanged(FocusState state)
		{
			DoEditorColors(state);
		}

		private void OnInputIncDec(bool increment, ref FocusState focus)
		{
			var editor = Element as ILasalUIControlEditor;
			if (editor != null)
			{
				string t = editor.GetActualEditorText();
				double exp;
				// The step is 1/exp, so an exp of 10 moves the value by 0.1 and an exp of 1 moves
				// it by 1.
				double v = this.Project.Library.ToDouble(out exp, t);
				if (increment)
					v += (1.0 / exp);
				else
					v -= (1.0 / exp);

				if (this.Project.SetUpList.EditorIncDec)
				{
					// With EditorIncDec set, the stepped value is written at once with no
					// out-of-range message; a value outside the limits is dropped, but focus is
					// still lost.
					OnInputConfirmSub(v.ToString(), false);
					focus = FocusState.Lost;
					return;
				}

				var var = this.Project.VariableList.Get(Server);
				double b;
				double a;
				if (var != null)
				{
					if (this.Project.VariableList.GetLimit(out b, out a, Server))
					{
						String txt;
						if (act_unit != null)
						{
							txt = act_unit.ToString(v, leadingzero);
							// The limits are converted with the same direction flag that
							// ElementDynamic uses, so v and both bounds are compared in display
							// units.
							act_unit.Recalculate(ref b, true, var.IsFloat);
							act_unit.Recalculate(ref a, true, var.IsFloat);
						}
						else
						{
							txt = this.Project.Library.FormatValue(v, 0, 0, false, true);
						}

						// A step that leaves the range changes neither the text nor the focus.
						if ((v >= b) && (v <= a))
						{
							editor.SetTextToActiveChanged(txt);
							DoEditorColors(FocusState.Active);
							focus = FocusState.Active;
						}
					}
				}
			}
		}


		private bool OnInputConfirmSub(String txt, bool do_errormessage)
		{
			var var = this.Project.VariableList.Get(Server);
			if (var != null)
			{
				var val = this.Project.Library.ToDouble(txt);
				// Keeps the value as typed, in display units, before the unit converts val for
				// storage.
				double val_min_max = val;
				var unit = var.GetUnit(null);
				if (unit != null)
					unit.Recalculate(ref val, false, var.IsFloat);

				bool okay = true;

				if (!var.CheckLimit(val))
				{
					if (do_errormessage)
					{
						double min, max;
						var.GetLimit(out min, out max);
						// The write still goes ahead when InputOutOfRange returns true.
						okay = this.Project.InputOutOfRange(val, min, max, unit, Server);
					}
					else
					{
						okay = false;
					}
				}

				if (okay)
				{
					if (this.Project.VariableList.SetValue(Server, val))
					{
						// The offset is added to the display-unit value because ElementDynamic
						// compares in display units; for example, a typed 5 gives act_numval
						// 22.123.
						act_numval = val_min_max + 17.123; // Magische Nummer. Damit der nächste Abgleich FALSE ergibt.
						return true;
					}
				}
			}

			return false;
		}


		private bool OnInputConfirm(String txt)
		{
			return OnInputConfirmSub(txt, true);
		}

		public override bool ElementDynamic(bool changed)
		{
			double dbl;
			if (this.Project.VariableList.GetValue(out dbl, Server, true, true))
			{
				var editor = Element as ILasalUIControlEditor;
				if (editor != null)
				{
					var unit = this.Project.VariableList.GetUnit((uint)Server.Value);
					if (unit != act_unit)
					{
						act_unit = unit;
						changed = true;
					}
					if (act_unit != null)
					{
						act_unit.Recalculate(ref dbl, true, this.Project.VariableList.IsFloat(Server));
					}

					if (dbl != act_numval)
					{
						act_numval = dbl;
						changed = true;
					}

					bool com = this.Project.SetUpList.CommaSign;
					if (com != commasign)
					{
						commasign = com;
						changed = true;
					}

					// The base call runs after the value, unit and comma checks, and its result
					// feeds the same redraw decision.
					changed = base.ElementDynamic(changed);
					if (changed)
					{
						dbl = act_numval;
						if (act_unit != null)
						{
							editor.ActText = act_unit.ToString(dbl, leadingzero);
						}
						else
						{
							editor.ActText = this.Project.Library.FormatValue(dbl, 0, 0, false, true);
						}

						var f = this.Project.FontService.FontSchemeGetFont(IndexFontscheme);
						// A font change also counts as a change for the caller, even though the
						// text has already been rewritten.
						if (f != editor.Font)
						{
							editor.Font = f;
							changed = true;
						}

						DoEditorColors(editor.FocusState);
					}
				}
			}
			else
			{
				Visible = false;
				act_numval = 0;
			}

			return changed;
		}
	}
}
