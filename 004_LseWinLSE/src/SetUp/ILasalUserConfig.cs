using System.Windows;
using LseWin.LSE.Properties;


namespace LseWin.LSE.SetUp
{
    /// <summary>
    /// User and runtime configuration. Many members are tied to an offset in the setup data noted
    /// in their docs.
    /// </summary>
    public interface ILasalUserConfig
    {
        /// <summary>
        /// Source type for variable "EditorWindow..." STARTS("COL_SETUP", S/T_SETUP) +42
        /// </summary>
        IVarLabel AmericanDateFormat { get; set; }

        /// <summary>
        /// Source type for variable "EditorWindow..." STARTS("COL_SETUP", S/T_SETUP) +48
        /// </summary>
        IVarLabel AmericanTimeFormat { get; set; }

        /// <summary>
        /// Unique global application id
        /// </summary>
        uint ApplicationId { get; set; }

        /// <summary>
        /// Source type for variable "EditorWindow..." STARTS("COL_SETUP", S/T_SETUP) +54
        /// </summary>
        IVarLabel CommaSign { get; set; }

        /// <summary>
        /// Executable Directory
        /// </summary>
        string ExecutionDirectory { get; set; }

        /// <summary>
        /// Visible Client Height
        /// </summary>
        double ScreenHeight { get; set; }

        /// <summary>
        /// Visible Client Width
        /// </summary>
        double ScreenWidth { get; set; }

        /// <summary>
        /// Current Slectd language
        /// </summary>
        IVarLabel Language { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +36
        /// </summary>
        uint AlarmBufferSize { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +31 dashboard "show number" in edtor mode
        /// </summary>
        double DashBoardNumber { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +32 dashboard xpos in editor mode
        /// </summary>
        double DashBoardXPos { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +33 dashboard ypos in editor mode
        /// </summary>
        double DashBoardYPos { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +14 in user screen offset x
        /// </summary>
        double LocalScreenOffsetX { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +16 in user screen offset y
        /// </summary>
        double LocalScreenOffsetY { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +18 in user screen zoom x
        /// </summary>
        double LocalScreenZoomX { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +20 in user screen zoom y
        /// </summary>
        double LocalScreenZoomY { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +35 messagebuffer
        /// </summary>
        uint MessageBufferSize { get; set; }

        /// <summary>
        /// Main Window control
        /// </summary>
        Window MainFrame { get; set; }

        /// <summary>
        /// Enables/disables static chkbit overloading
        /// </summary>
        bool StaticChkBit { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +27 editor screen date mask
        /// </summary>
        double EditorWindowDate { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +25 editor screen ip address mask
        /// </summary>
        double EditorWindowIpAddress { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +24 editor screen numeric mask
        /// </summary>
        double EditorWindowNumeric { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +26 editor screen text mask
        /// </summary>
        double EditorWindowText { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +28 editor screen time mask
        /// </summary>
        double EditorWindowTime { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +30 PW Rest Zeit
        /// </summary>
        double SoftkeyXPos { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +29 softkey ypos in editor mode
        /// </summary>
        double SoftkeyYPos { get; set; }

        /// <summary>
        /// STARTSWITH("WORKSPACE")
        /// </summary>
        double StartPicture { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +44 Programm window style
        /// </summary>
        bool WindowStyle { get; set; }

        /// <summary>
        /// STARTS("COL_SETUP", S/T_SETUP) +45 Programm window moveable
        /// </summary>
        bool WindowMoveable { get; set; }

        /// <summary>
        /// Working directory
        /// </summary>
        string WorkspaceDirectory { get; set; }

        /// <summary>
        /// Call
        /// </summary>
        void OnInitialized();
    }
}
