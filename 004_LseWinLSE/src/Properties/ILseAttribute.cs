using System.Windows;


namespace LseWin.LSE.Properties
{
    /// <summary>
    /// Desribes Layout for an Window/Picture/Theme
    /// </summary>
    public interface ILseAttribute
    {
        /// <summary>
        /// Horizontal Alignment
        /// </summary>
        HorizontalAlignment HorizontalContentAlignment { get; }

        /// <summary>
        /// Vertical Alignment
        /// </summary>
        VerticalAlignment VerticalContentAlignment { get; }

        /// <summary>
        /// Attribute No 2.3 Rahmeninvertierung
        /// </summary>
        bool FrameInvert { get; }

        /// <summary>
        /// Attribute No 4.0.0.X = 0..255 Hatch Mask .0.0.0 
        /// Bitset for 8x8Matrix tiles. 
        /// Bit=0 Background, Bit=1 Hatch with ColorHatch), this color contains color scheme.
        /// </summary>
        byte Pattern { get; }

        /// <summary>
        /// Attribute No 3.2 Wert = Rahmenstärke in Pixel
        /// </summary>
        uint Thickness { get; }

        /// <summary>
        /// Returns a copy typed as ILseAttribute. Every property here is get-only, so a copy is the
        /// way to hold a variant without touching the shared instance.
        /// </summary>
        ILseAttribute DeepCopy();
    }
}
