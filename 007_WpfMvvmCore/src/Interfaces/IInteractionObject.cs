using System.Collections.Generic;
using WpfMvvmCore.Classes;
using WpfMvvmCore.Mvvm;

namespace WpfMvvmCore.Interfaces
{
    /// <summary>
    /// An element the user can select, drag, size and drop on the canvas (sizes in millimetres).
    /// </summary>
    public interface IInteractionObject
    {
        MarginBinding ElementMargin { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double MinWidth { get; set; }
        double Angle { get; set; }
        double Zoom { get; set; }
        int GrowUnit { get; set; }
        double RasterSize { get; set; }

        double TranslateLeft { get; set; }
        double TranslateTop { get; set; }
        double TranslateWidth { get; set; }
        double TranslateHeight { get; set; }
        bool SetTranslate { get; set; }

        bool IsElementSelected { get; set; }
        bool IsLastSelected { get; set; }
        bool SelectionAllowed { get; set; }
        bool DragAllowed { get; set; }
        bool DropAllowed { get; set; }
        bool IsMain { get; set; }
        bool IsDummyObject { get; set; }
        bool IsUnPlaced { get; set; }
        bool HasDetail { get; set; }
        bool IsConnector { get; }
        bool IsConnectorPin { get; }

        string ImageUrl { get; set; }
        ViewModelBase ReferenceObject { get; set; }

        IEnumerable<IInteractionObject> GetStackElements();

        /// <summary>
        /// A new element of the same type with the same settings.
        /// </summary>
        ViewModelBase GetCopy();
    }
}
