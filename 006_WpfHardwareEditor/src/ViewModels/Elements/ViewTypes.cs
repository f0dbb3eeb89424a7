namespace WpfHardwareEditor.ViewModels.Elements
{
    /// <summary>
    /// View of a module, stored as the int "TypeId" of a VisualView node in .lhd files (0 when
    /// missing). The numbers match the host's visual view type ids (normal, drive minimal, drive
    /// without IO).
    /// </summary>
    public enum ViewTypes
    {
        NORMAL = 0,
        DRVMINIMAL = 1,
        DRVNOIO = 2
    }
}
