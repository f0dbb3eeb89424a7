namespace LseWin.LSE.Menus
{
  using LseWin.LSE.Miscellaneous;
  using LseWin.LSE.Project;

  /// <summary>
  /// Passes every call straight to the project's menu list.
  /// </summary>
  class LasalMenuService : ILasalMenuService
  {
    private ILasalProject project;

    public LasalMenuService(ILasalProject main)
    {
      this.project = main;
    }

    /// <summary>
    /// returns a am existing menu by its index
    /// </summary>
    /// <param name="index">the index of the menu</param>
    /// <returns>an interface to the menu. Zero if the index is invalid.</returns>
    public ILasalMenu Get(uint index)
    {
      return project.MenuList.Get(index) as ILasalMenu;
    }

    /// <summary>
    /// returns a an existing menu by its name
    /// </summary>
    /// <param name="label">the name of the menu</param>
    /// <returns>an interface to the menu. Zero, if the name is invalid.</returns>
    public ILasalMenu Get(string label)
    {
      return project.MenuList.Get(label) as ILasalMenu;
    }

    /// <summary>
    /// returns the index of a menu, which is identified by its name
    /// </summary>
    /// <param name="label">the name of the menu</param>
    /// <returns>the menu index. uint.MaxValue if the menu does not exist.</returns>
    public uint GetIndex(string label)
    {
      return project.MenuList.GetIndex(label);
    }

    /// <summary>
    /// reads the name of a menu
    /// </summary>
    /// <param name="index">the index of the menu</param>
    /// <returns>the name of the menu. Zero, if the index is invalid.</returns>
    public string GetLabel(uint index)
    {
      return project.MenuList.GetLabel(index);
    }

    /// <summary>
    /// reads the amount of existing menus
    /// </summary>
    /// <returns>the number of existing menus</returns>
    public uint GetAmount()
    {
      return project.MenuList.GetAmount();
    }

    /// <summary>
    /// exchanges a existing menu with a new one
    /// </summary>
    /// <param name="index">the index of the menu to exchange</param>
    /// <param name="src">the new menu</param>
    /// <returns>true, if succeeded, false, if failed</returns>
    public bool XChange(uint index, ILasalMenu src)
    {
      return project.MenuList.XChange(index, src);
    }

    /// <summary>
    /// exchanges a existing menu with a new one
    /// </summary>
    /// <param name="label">the name of the menu to exchange</param>
    /// <param name="src">the new menu</param>
    /// <returns>true, if succeeded, false, if failed</returns>
    public bool XChange(string label, ILasalMenu src)
    {
      return project.MenuList.XChange(label, src);
    }


    /// <summary>
    /// digs a new menu item at the end of the existing ones
    /// </summary>
    /// <param name="src">the new menu</param>
    /// <returns>true, if succeded, false, if failed</returns>
    public bool Add(ILasalMenu src)
    {
      return project.MenuList.Add(src);
    }
  }
}
