/*
 * ElementColumn uses ELEMENT_SCHEMA_COLUMN and ElementConnector uses Connector. Base comes first,
 * so it is the enum's default zero value.
 */
using System.Collections.Generic;

namespace WpfHardwareEditor.ViewModels.Types
{
    /// <summary>
    /// All types for the elements.
    /// </summary>
    public enum ElementTypes 
    {
        Base, 
        Led,
        Network,
        Label,
        Connector,
        Container,
        Stack,
        Generic,
        Category,
        ConnectorPin,
        Connection,
        SimpleLabel,
        TextBox,
        TempObject,
        ELEMENT_SCHEMA_COLUMN
    }
}
