using LseWin.LSE.Communication;
using LseWin.LSE.Properties;



namespace LseWin.LSE.SetUp
{
    /// <summary>
    /// Startup settings. The doc keys in the form "startup:section:key" name the setting each
    /// property holds.
    /// </summary>
    public interface ILasalSetUpList
    {
        /// <summary>
        /// startup:pw:autoseek
        /// </summary>
        bool AutomaticSeekFirstInput { get; set; }

        /// <summary>
        /// Grouped bubble-help setup. Its DelayTime and RemainTime are uint, so negative durations
        /// cannot be expressed.
        /// </summary>
        ILasalBubbleHelpSetUp BubbleHelp { get; set; }

        /// <summary>
        /// Cursor colour for the active field. ColorCursorActiveChanged is the variant for a
        /// changed value.
        /// </summary>
        IColorSchemeLink ColorCursorActive { get; set; }

        IColorSchemeLink ColorCursorActiveChanged { get; set; }

        IColorSchemeLink ColorScreenBackground { get; set; }

        /// <summary>
        /// startup:system:datadrive
        /// </summary>
        string DataDrivePath { get; set; }

        /// <summary>
        /// startup:screen:delete_bg
        /// </summary>
        bool DeleteBackground { get; set; }

        /// <summary>
        /// Settable boolean with no startup key given, unlike its neighbours.
        /// </summary>
        bool DeleteEventbuffer { get; set; }

        /// <summary>
        /// startup:keyboard:disable_alt_esc
        /// </summary>
        bool DisableAltEsc { get; set; }

        /// <summary>
        /// startup:pw:display
        /// </summary>
        bool DisplayPassword { get; set; }

        /// <summary>
        /// Colour set for an active edit field. The two sets below are the changed-value and group
        /// variants.
        /// </summary>
        ILasalColorCollection EditcolorActive { get; set; }

        ILasalColorCollection EditcolorActiveChanged { get; set; }

        ILasalColorCollection EditcolorGroup { get; set; }

        /// <summary>
        /// startup:screen:edit_incdec
        /// </summary>
        bool EditorIncDec { get; set; }

        /// <summary>
        /// startup:keyboard:hotkeys_in_dlg
        /// </summary>
        bool HotkeysInMenu { get; set; }

        /// <summary>
        /// startup:screen:init_pic
        /// </summary>
        string InitPicture { get; set; }

        /// <summary>
        /// startup:pw:timeout
        /// </summary>
        uint LoginDelay { get; set; }

        /// <summary>
        /// Softkey geometry. Its Height, Width and No are bytes, limited to 0 to 255.
        /// </summary>
        ILasalSoftkeySetUp Softkey { get; set; }

        /// <summary>
        /// startup:screen:start_pic
        /// </summary>
        uint StartPictureNo { get; set; }

        /// <summary>
        /// startup:screen:start_anonymwindow
        /// </summary>
        uint StartWindowNo { get; set; }

        /// <summary>
        /// startup:screen:breaklogon
        /// </summary>
        string StartObjectName { get; set; }

        /// <summary>
        /// startup:system:target_notice
        /// </summary>
        string TargetNotice { get; set; }

        /// <summary>
        /// startup:keyboard:UseHostname
        /// </summary>
        bool UseHostname { get; set; }

        /// <summary>
        /// Settable boolean with no startup key given.
        /// </summary>
        bool WordWrap { get; set; }

        /// <summary>
        /// Get-only here. ILasalUserConfig exposes ScreenWidth with a setter.
        /// </summary>
        double ScreenWidth { get; }

        /// <summary>
        /// Get-only, paired with ScreenWidth.
        /// </summary>
        double ScreenHeight { get; }

        /// <summary>
        /// Mirrors ILasalUserConfig.AmericanDateFormat. That one is an IVarLabel and can be bound
        /// to a variable; this one is a plain bool.
        /// </summary>
        bool AmericanDateFormat { get; set; }

        /// <summary>
        /// Mirrors ILasalUserConfig.AmericanTimeFormat as a plain bool.
        /// </summary>
        bool AmericanTimeFormat { get; set; }

        /// <summary>
        /// Mirrors ILasalUserConfig.CommaSign as a plain bool.
        /// </summary>
        bool CommaSign { get; set; }

        /// <summary>
        /// Registers a connection string for a station number. The bool result reports success, so
        /// a failed registration must be checked by the caller.
        /// </summary>
        bool SetConnectionInfo(string connection, uint station, bool observe);

        /// <summary>
        /// Looks up the connection registered for a station through SetConnectionInfo.
        /// </summary>
        ILasalConnectionInfo GetConnectionInfo(uint station);


        /// <summary>
        /// Called, when all SetupServices/components/... are Created; After 
        /// Ctor() and before all .OnInitialized/OnChanged in Services; short before service-Start,
        /// but service-onChanged and language Init is called previously.
        /// </summary>
        void OnInitialized();

        /// <summary>
        /// to informing setup about a changed language by setting slider or switch in ui
        /// or manally by programmer
        /// </summary>
        void OnChanged();
    }
}
