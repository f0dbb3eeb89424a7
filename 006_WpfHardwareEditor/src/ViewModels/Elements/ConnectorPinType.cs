/*
 * Five pin kinds; DEFAULT is first, so an unset value reads DEFAULT.
 */
namespace WpfHardwareEditor.ViewModels.Elements
{
    public enum ConnectorPinType 
    {
        DEFAULT,
        SERVER,
        UPLINK,
        DOWNLINK,
        AXIS
    }
}
