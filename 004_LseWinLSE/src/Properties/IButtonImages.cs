using System.Windows;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// Manage a set of Images to render an Button-Object
    /// </summary>
    public interface IButtonImages
    {
        /// <summary>
        /// Image Index for Picture for press button
        /// </summary>
        ushort IndexImagePress { get; }

        /// <summary>
        /// Image Index for Picture for release button
        /// </summary>
        ushort IndexImageRelease { get; }

        /// <summary>
        /// Image index for picture for button with focus and pressed
        /// </summary>
        ushort IndexImageSelPress { get; }

        /// <summary>
        /// Image index for Picture for the button with focus
        /// </summary>
        ushort IndexImageSelRelease { get; }

        /// <summary>
        /// Image index for Picture for the inactive button with an active action
        /// </summary>
        ushort IndexImageInPress { get; }

        /// <summary>
        /// Image index for picture for the inactive button, but inactive action
        /// </summary>
        ushort IndexImageInRelease { get; }

        /// <summary>
        /// Image Index for Picture for button title
        /// </summary>
        ushort IndexImageDescribe { get; set; }

        /// <summary>
        /// Horizontal Alignment
        /// </summary>
        HorizontalAlignment HorizontalContentAlignment { get; }

        /// <summary>
        /// Vertical Alignment
        /// </summary>
        VerticalAlignment VerticalContentAlignment { get; }      

        /// <summary>
        /// Returns a copy typed as IButtonImages. Only IndexImageDescribe has a setter here, so
        /// every other index can only change through the implementing type.
        /// </summary>
        IButtonImages DeepCopy();
    }
}
