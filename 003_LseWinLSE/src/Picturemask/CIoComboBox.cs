using System.Windows;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Menus;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Selection field of a pull-down menu: it shows the text of the menu line whose value equals
	/// the server variable. A click, Return or Space opens the drop-down with the currently active
	/// lines; choosing a line writes its value to the server variable and runs the line's
	/// function.
	/// </summary>
	internal class CIoComboBox : CIoBase
	{
		/// <summary>
		/// Index of the menu in the project's menu list; ushort.MaxValue for none.
		/// </summary>
		protected ushort index_menue;

		/// <summary>
		/// The menu copy used while the field is built.
		/// </summary>
		private ILasalMenu menu;

		/// <summary>
		/// The lines offered by the open drop-down, in drop-down order.
		/// </summary>
		private ILasalMenuLine[] act_items;

		/// <summary>
		/// Loader of the last overload, reapplied to a menu copy made later; uint.MaxValue for
		/// none.
		/// </summary>
		private uint act_loader;

		private string act_text;
		private double act_numval;
		private FocusState focus_state;

		/// <summary>
		/// Set while the drop-down is filled and opened; the preselection made then is no choice
		/// of the user.
		/// </summary>
		private bool opening;

		public CIoComboBox(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			index_menue = rawdata.index_menue;
			menu = null;
			act_items = null;
			act_loader = uint.MaxValue;
			act_text = null;
			act_numval = 0;
			focus_state = FocusState.Normal;
		}

		protected CIoComboBox(CIoComboBox src)
			: base(src)
		{
			index_menue = src.index_menue;
			menu = null;
			act_items = null;
			act_loader = src.act_loader;
			act_text = null;
			act_numval = 0;
			focus_state = FocusState.Normal;
		}

		public override IPicBase DeepCopy()
		{
			return new CIoComboBox(this);
		}

		/// <summary>
		/// The menu the field selects from; the enum box takes the menu of its variable.
		/// </summary>
		protected virtual ILasalMenu GetMenuTemplate()
		{
			if (index_menue != ushort.MaxValue && Project.MenuService != null)
				return Project.MenuService.Get(index_menue);
			return null;
		}

		/// <summary>
		/// A copy of the menu template, loaded with the last overload, so the shared menu stays
		/// unchanged.
		/// </summary>
		private ILasalMenu MakeMenu()
		{
			ILasalMenu templ = GetMenuTemplate();
			if (templ == null)
				return null;
			ILasalMenu copy = templ.DeepCopy();
			if (act_loader != uint.MaxValue && !LockOverload)
				copy.Overload(act_loader);
			return copy;
		}

		public override bool Overload(uint loader, uint summary)
		{
			if (LockOverload)
				return false;
			if ((summary == 0) || (summary == Summary))
			{
				act_loader = loader;
				bool ret = base.Overload(loader, summary);
				if (menu != null && menu.Overload(loader))
					ret = true;
				return ret;
			}
			return false;
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			menu = MakeMenu();
			act_text = null;
			focus_state = FocusState.Normal;
			ILasalUIControlComboBox combo = Project.UIFactory.CreateComboBoxUIControl(this, xoff, yoff, dx, dy);
			if (combo != null)
			{
				combo.OnConfirmDropDown = OnConfirmDropDown;
				combo.MouseDown += MouseDown;
				combo.KeyDown += KeyDown;
				combo.GotFocus += GotFocus;
				combo.LostFocus += LostFocus;
				if (menu != null)
				{
					combo.DropDownFont = Project.FontService.FontSchemeGetFont(menu.IndexFontscheme);
					// Normal lines use text and text background, the selected line bar and bar
					// background.
					if (menu.ColorTextBackground != null) combo.ColorComboBackground = menu.ColorTextBackground.Call(Project);
					if (menu.ColorText != null) combo.ColorComboText = menu.ColorText.Call(Project);
					if (menu.ColorTextInactive != null) combo.ColorComboTextInactive = menu.ColorTextInactive.Call(Project);
					if (menu.ColorBarBackground != null) combo.ColorComboSelectedBackground = menu.ColorBarBackground.Call(Project);
					if (menu.ColorBar != null) combo.ColorComboSelectedText = menu.ColorBar.Call(Project);
				}
			}
			return combo;
		}

		private void GotFocus(object sender, RoutedEventArgs e)
		{
			focus_state = FocusState.Focused;
			DoComboBoxColors(focus_state);
		}

		private void LostFocus(object sender, RoutedEventArgs e)
		{
			focus_state = FocusState.Normal;
			DoComboBoxColors(focus_state);
		}

		private void KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return || e.Key == Key.Space)
				OpenDropDown();
			else if (e.Key == Key.Escape)
				OnInputEscape();
		}

		private void MouseDown(object sender, MouseButtonEventArgs e)
		{
			// A null argument counts as a left click.
			if (e == null || e.ChangedButton == MouseButton.Left)
				OpenDropDown();
		}

		/// <summary>
		/// Value of a menu line; a line without readable value gives false.
		/// </summary>
		private bool GetLineValue(out double value, ILasalMenuLine line)
		{
			value = 0;
			return line != null && line.Value != null && Project.VariableList.GetValue(out value, line.Value, false, false);
		}

		/// <summary>
		/// Fills the drop-down with the active lines and opens it, preselecting the line of the
		/// current value. Nothing opens while the field is write-protected or hidden.
		/// </summary>
		private void OpenDropDown()
		{
			ILasalUIControlComboBox combo = Element as ILasalUIControlComboBox;
			if (combo == null || menu == null || Writeprotected || !Visible)
				return;
			act_items = menu.GetActItems();
			combo.ClearDropDown();
			int selected = -1;
			if (act_items != null)
			{
				for (int i = 0; i < act_items.Length; i++)
				{
					ILasalMenuLine line = act_items[i];
					if (line == null)
						continue;
					// A line whose state scheme reports "inactive" is shown but cannot take focus.
					bool inactive = line.GetState(Project) == StateSchemeResult.OnTrue;
					combo.AddDropDown(line.ToString(Project), (uint)i, menu.LineHeight, inactive);
					if (selected < 0 && GetLineValue(out double lv, line) && lv == act_numval)
						selected = i;
				}
			}
			combo.ComboSelectionIndex = selected;
			opening = true;
			combo.OpenDropDown();
			opening = false;
		}

		/// <summary>
		/// Writes the value of the chosen line and runs its function.
		/// </summary>
		private void OnConfirmDropDown(uint selectedindex)
		{
			if (opening || Writeprotected || act_items == null || selectedindex >= act_items.Length)
				return;
			ILasalMenuLine line = act_items[selectedindex];
			if (line == null)
				return;
			double value;
			if (GetLineValue(out value, line) && Project.VariableList.SetValue(Server, value))
			{
				act_numval = value;
				// The shown text is looked up again in the next dynamic pass.
				act_text = null;
			}
			if (line.Gfunct != null)
				line.Gfunct.Call(true, Project, Picture);
		}

		/// <summary>
		/// Text of the first line whose value equals value, or null.
		/// </summary>
		private string GetLineText(double value)
		{
			if (menu != null && menu.MemLine != null)
			{
				foreach (ILasalMenuLine line in menu.MemLine)
				{
					if (GetLineValue(out double lv, line) && lv == value)
						return line.ToString(Project);
				}
			}
			return null;
		}

		/// <summary>
		/// An unreadable server variable hides the field; a value without menu line shows an
		/// empty text.
		/// </summary>
		public override bool ElementDynamic(bool changed)
		{
			ILasalUIControlComboBox combo = Element as ILasalUIControlComboBox;
			double value;
			if (combo != null && Project.VariableList.GetValue(out value, Server, true, true))
			{
				if (value != act_numval)
				{
					act_numval = value;
					changed = true;
				}
				string text = GetLineText(act_numval) ?? string.Empty;
				if (!text.Equals(act_text))
				{
					act_text = text;
					changed = true;
				}
				changed = base.ElementDynamic(changed);
				if (changed)
				{
					combo.ActText = act_text;
					DoComboBoxColors(focus_state);
				}
			}
			else
			{
				Visible = false;
				act_text = null;
			}
			return changed;
		}

		public override void ElementEnd()
		{
			menu = null;
			act_items = null;
		}
	}
}
