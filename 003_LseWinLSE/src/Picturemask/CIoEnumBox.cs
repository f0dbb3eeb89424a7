using LseWin.LSE.Menus;
using LseWin.LSE.Project;
using LseWin.LSE.Variables;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Selection field of an enumeration variable: like the pull-down field, but the lines come
	/// from the menu the server variable names itself (its menu index); a field menu is used only
	/// when the variable has none.
	/// </summary>
	internal class CIoEnumBox : CIoComboBox
	{
		public CIoEnumBox(LseRawData rawdata, ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
		}

		protected CIoEnumBox(CIoEnumBox src)
			: base(src)
		{
		}

		public override IPicBase DeepCopy()
		{
			return new CIoEnumBox(this);
		}

		/// <summary>
		/// Menu index 0xFFFF of the variable means "no menu".
		/// </summary>
		protected override ILasalMenu GetMenuTemplate()
		{
			ILasalVariable var = Project.VariableList.Get(Server);
			if (var != null && var.IndexMenu != ushort.MaxValue && Project.MenuService != null)
				return Project.MenuService.Get(var.IndexMenu);
			return base.GetMenuTemplate();
		}
	}
}
