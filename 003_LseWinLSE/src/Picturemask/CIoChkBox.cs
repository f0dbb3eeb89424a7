/*
 * Checkbox picture element bound to the variable in Server. A left click, Return or Space toggles
 * the variable between 0 and 1 and shows the new state. ElementDynamic reads the variable each
 * cycle, reduces it to 0 or 1, and updates content and focus colours when anything changed. When
 * the value can't be read, the element is hidden.
 */
using System;

using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Picture;
using LseWin.LSE.Variables;
using LseWin.LSE.ILasalUI;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;


namespace LseWin.LSE.Picturemask
{
	class CIoChkBox : CIoBase
	{
		protected double act_numval;
		public CIoChkBox(LseRawData rawdata, ILasalProject main, bool writeprotect) : base(rawdata, main, writeprotect)
		{
			act_numval = 0;
		}

		protected CIoChkBox(CIoChkBox src) : base(src)
		{
			act_numval = src.act_numval;
		}

		public override IPicBase DeepCopy()
		{
			return new CIoChkBox(this);
		}

		public override bool Overload(uint loader, uint summary)
		{
			// LockOverload blocks overloading whatever the base would do.
			return (!LockOverload && base.Overload(loader, summary));
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			var lel = Project.UIFactory.CreateChkBoxUIControl(this, xoff, yoff, dx, dy, false);
			if (lel != null)
			{
				lel.MouseDown += MouseDown;
				lel.OnFocusChanged = OnFocusChanged;
				lel.KeyDown += KeyDown;
			}
			return lel;
		}

		void KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Space)
			{
				Action();
			}
		}

		void OnFocusChanged(FocusState state)
		{
			DoChkBoxColors(state);
		}

		void Action()
		{
			double val;
			if (!Writeprotected && Project.VariableList.GetValue(out val, Server, false, false))
			{
				// The toggle uses the freshly read server value, not act_numval: 0 becomes 1 and
				// any non-zero value, e.g. 5, becomes 0.
				act_numval = (val == 0) ? 1 : 0;
				// The displayed state is updated only if the write succeeds.
				if (Project.VariableList.SetValue(Server, act_numval))
				{
					var lel = Element as ILasalUIControlChkBox;
					if (lel != null)
					{
						lel.Content = act_numval != 0;
					}
				}
			}
		}

		void MouseDown(object sender, MouseButtonEventArgs e)
		{
			// A null event argument counts as a left click.
			if (e == null || e.ChangedButton == MouseButton.Left)
			{
				Action();
			}
		}

		public override bool ElementDynamic(bool changed)
		{
			double val;
			if (Project.VariableList.GetValue(out val, Server, true, true))
			{
				// Any non-zero value is treated as checked: 7 becomes 1.
				val = (val == 0) ? 0 : 1;
				if (val != act_numval)
				{
					act_numval = val;
					changed = true;
				}
				// The base gets the local change flag and decides the final result.
				changed = base.ElementDynamic(changed);
				if (changed)
				{
					var lel = Element as ILasalUIControlChkBox;
					if (lel != null)
					{
						lel.Content = act_numval != 0;
						DoChkBoxColors(lel.FocusState);
					}
				}
			}
			else
			{
				// Resetting to 0 means a later successful non-zero read counts as a change.
				Visible = false;
				act_numval = 0;
			}
			return changed;
		}
	}
}
