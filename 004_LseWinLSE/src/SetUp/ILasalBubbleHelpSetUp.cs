using LseWin.LSE.Properties;



namespace LseWin.LSE.SetUp
{
    /// <summary>
    /// Setup values for bubble help: layout, colours, frame, font and the timing values.
    /// </summary>
    public interface ILasalBubbleHelpSetUp
    {
        /// <summary>
        /// Settable as a whole. ILseAttribute itself exposes only getters.
        /// </summary>
        ILseAttribute Attrib { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +12, STARTS("COL_BUBBLE", S/T_SETUP) +6
        /// </summary>
        ILasalColorCollection Color { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +23 DelayTime in SetUp
        /// </summary>
        uint DelayTime { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +10
        /// </summary>
        byte FrameType { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +22 Index FontScheme(long 2 or 3 bytes) used in Setup
        /// </summary>
        byte IndexFontScheme { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +19 Remaintime in Setup, ms
        /// </summary>
        uint RemainTime { get; set; }
    }
}
