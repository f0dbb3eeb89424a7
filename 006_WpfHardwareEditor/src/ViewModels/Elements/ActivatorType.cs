namespace WpfHardwareEditor.ViewModels.Elements
{
    /// <summary>
    /// Kind of an LED behaviour activator, stored as the int "TypeId" of an Activator node in .lhd
    /// files. A plain activator is 0, so an unparsable TypeId (read as 0) gives ActivatorControl;
    /// Undefined lies outside the stored range and is kept only when TypeId is missing.
    /// </summary>
    public enum ActivatorType
    {
        Undefined = -1,
        ActivatorControl = 0,
        GROUP_AND = 1,
        GROUP_OR = 2
    }
}
