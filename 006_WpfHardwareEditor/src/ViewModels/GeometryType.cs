namespace WpfHardwareEditor.ViewModels
{
    /// <summary>
    /// Shape of the line that ties a detail panel to the element it details
    /// (HardwareEditorContainerViewModel.DetailGeometryType). Only the straight line is drawn, and
    /// it is the default.
    /// </summary>
    public enum GeometryType
    {
        Line = 0
    }
}
