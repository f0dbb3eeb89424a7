/*
 * Central contract of a loaded project. It exposes the project's lists and schemes, a set of
 * services, lifecycle and runtime events, and calls that load, run and end the project and open
 * pictures, windows and touch editors. All list and scheme properties have setters. The services
 * are get-only except ScreenService and HookService. Runtime notifications such as access checks,
 * LED, beep and shutdown, connection state, soft reset, progress, out-of-range input and variable
 * changes each have a method alongside an event of similar name.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using LseWin.LSE.Alarms;
using LseWin.LSE.CheckBits;
using LseWin.LSE.ColorPalette;
using LseWin.LSE.Communication;
using LseWin.LSE.FontList;
using LseWin.LSE.Functions;
using LseWin.LSE.HostNames;
using LseWin.LSE.HotKeys;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Images;
using LseWin.LSE.Menus;
using LseWin.LSE.Messages;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Objects;
using LseWin.LSE.Picture;
using LseWin.LSE.Picturemask;
using LseWin.LSE.Properties;
using LseWin.LSE.Schemes;
using LseWin.LSE.SetUp;
using LseWin.LSE.TextList;
using LseWin.LSE.Themes;
using LseWin.LSE.Units;
using LseWin.LSE.Variables;

namespace LseWin.LSE.Project
{
  public interface ILasalProject
  {
    #region events

    /// <summary>
    /// Project and picture lifecycle events all use OnProjectDelegate, which carries only the
    /// sender. The picture ones pair by name with the FireOnPicture… methods near the end.
    /// </summary>
    event OnProjectDelegate OnProjectInitialized;
    event OnProjectDelegate OnProjectCreated;
    event OnProjectDelegate OnProjectChanged;
    event OnProjectDelegate OnProjectEnd;
    event OnProjectDelegate OnPictureInitialized;
    event OnProjectDelegate OnPictureCreated;
    event OnProjectDelegate OnPictureChanged;
    event OnProjectDelegate OnPictureEnd;
    event OnIsAccessDelegate OnIsAccess;
    event OnFunctionLseDelegate OnFunctionLed;
    event OnFunctionLseDelegate OnFunctionBeep;
    event OnFunctionLseDelegate OnFunctionShutDown;
    event OnConnectionDelegate OnConnectionFailed;
    event OnConnectionDelegate OnOfflineDetected;
    event OnConnectionDelegate OnOnlineDetected;
    event OnProjectDelegate OnSoftReset;
    event OnProgressBarDelegate OnProgressBar;
    event OnInputOutOfRangeDelegate OnInputOutOfRange;
    event OnVariableChangeDelegate OnVariableChangePre;
    event OnVariableChangeDelegate OnVariableChangePost;
    event OnOpenTouchEditorDelegate OnOpenTouchEditor;
    event OnLogMessageDelegate OnLogMessage;
    event OnClickOutsideDelegate OnClickOutside;

    #endregion

    void TimexStart();
    long TimexStop(string txt);
    long TimeStamp(string txt);

    #region properties

    /// <summary>
    /// Same get-only CRC as ILasalProjectService.LseProjectCrc. ILasalProjectEntryList.LseCrc32 and
    /// ILasalProjectEntry.FileCrc are further uint CRCs of the same width.
    /// </summary>
    uint LseProjectCrc
    {
      get;
    }

    bool IsInitialized
    {
      get;
    }

    bool VoV
    {
      get;
    }

    string VovObjectName
    {
      get;
    }

    bool ExternConnection
    {
      get;
    }

    string ExternConnectionIpAddress
    {
      get;
    }

    int Lc2Hwnd
    {
      get;
      set;
    }

    ILasalUIFactory UIFactory
    {
      get;
      set;
    }

    ILasalFunctionStack FunctionStack
    {
      get;
    }

    ILasalAlarmConfigList AlarmConfigList
    {
      get;
      set;
    }

    ILasalChkBitSequenceList ChkBitSequenceList
    {
      get;
      set;
    }

    /// <summary>
    /// The nine scheme lists share the ILasalSchemeList type, so only the property tells them
    /// apart. They match the nine scheme kinds 11 to 19 of AnyThingIma, from UnitScheme to
    /// ServerScheme.
    /// </summary>
    ILasalSchemeList ColorScheme
    {
      get;
      set;
    }

    ILasalSchemeList ScreenScheme
    {
      get;
      set;
    }

    ILasalSchemeList ServerScheme
    {
      get;
      set;
    }

    ILasalSchemeList TextScheme
    {
      get;
      set;
    }

    ILasalSchemeList UnitScheme
    {
      get;
      set;
    }

    ILasalSchemeList FontScheme
    {
      get;
      set;
    }

    ILasalSchemeList ImageScheme
    {
      get;
      set;
    }

    ILasalSchemeList ObjectScheme
    {
      get;
      set;
    }

    ILasalSchemeList StateScheme
    {
      get;
      set;
    }

    ILasalObjectList ObjectList
    {
      get;
      set;
    }

    ILasalTextPool TextPool
    {
      get;
      set;
    }

    ILasalThemeList ThemeList
    {
      get;
      set;
    }

    ILasalUnitList UnitList
    {
      get;
      set;
    }

    ILasalVariableList VariableList
    {
      get;
      set;
    }

    ILasalConnection Connection
    {
      get;
      set;
    }

    ILasalFontList FontList
    {
      get;
      set;
    }

    ILasalFunctionList FunctionList
    {
      get;
      set;
    }

    ILasalHostNameList HostNameList
    {
      get;
      set;
    }

    ILasalHotKeyList HotKeyList
    {
      get;
      set;
    }

    ILasalImageList ImageList
    {
      get;
      set;
    }

    ILasalColorPalette ColorPalette
    {
      get;
      set;
    }

    ILasalProjectEntryList ProjectList
    {
      get;
      set;
    }

    ILasalSetUpList SetUpList
    {
      get;
      set;
    }

    ILasalMenuList MenuList
    {
      get;
      set;
    }

    ILasalLibrary Library
    {
      get;
      set;
    }

    /// <summary>
    /// UserConfig, Alarm, SRam, MessageBuffer, AlarmBuffer and ChkBitCompiler have no setter,
    /// unlike the lists above. MessageBuffer and AlarmBuffer share the ILasalMessageBuffer type.
    /// </summary>
    ILasalUserConfig UserConfig
    {
      get;
    }

    ILasalAlarm Alarm
    {
      get;
    }

    ILasalSRam SRam
    {
      get;
    }

    ILasalMessageBuffer MessageBuffer
    {
      get;
    }

    ILasalMessageBuffer AlarmBuffer
    {
      get;
    }

    long TimeMS
    {
      get;
    }

    long TimeDiffMS(long reftime_ms);

    ILasalChkBitCompiler ChkBitCompiler
    {
      get;
    }

    #endregion

    #region services

    ILasalAlarmService AlarmService
    {
      get;
    }

    ILasalChkBitService ChkBitService
    {
      get;
    }

    ILasalCommunicationService CommunicationService
    {
      get;
    }

    ILasalFunctionService FunctionService
    {
      get;
    }

    ILasalHostNameService HostNameService
    {
      get;
    }

    ILasalHotKeyService HotKeyService
    {
      get;
    }

    ILasalImageService ImageService
    {
      get;
    }

    ILasalMenuService MenuService
    {
      get;
    }

    ILasalSchemeService SchemeService
    {
      get;
    }

    ILasalSetUpService SetUpService
    {
      get;
    }

    ILasalUnitService UnitService
    {
      get;
    }

    ILasalVariableService VariableService
    {
      get;
    }

    ILasalProjectService ProjectService
    {
      get;
    }

    /// <summary>
    /// ScreenService and HookService are the only services with setters; every other service
    /// property is get-only.
    /// </summary>
    ILasalScreenService ScreenService
    {
      get;
      set;
    }

    ILasalTextPoolService TextPoolService
    {
      get;
    }

    ILasalColorPaletteService ColorPaletteService
    {
      get;
    }

    /// <summary>
    /// The ILasalSoftkeyService lookups take a softkey floor number, the same kind of value
    /// StartWindow and StartPicture take as softfloorno.
    /// </summary>
    ILasalSoftkeyService SoftkeyService
    {
      get;
    }

    ILasalFontService FontService
    {
      get;
    }

    ILasalHookService HookService
    {
      get;
      set;
    }

    #endregion

    /// <summary>
    /// Position and scale factors are get-only here. SetMainHostSize, SetNewPos and SetNewSize near
    /// the end take position and size values.
    /// </summary>
    double MainTop
    {
      get;
    }

    double MainLeft
    {
      get;
    }

    double MainWidthFactor
    {
      get;
    }

    double MainHeightFactor
    {
      get;
    }

    IMyIoViewModel GetMyIoInstance(string name);
    /// <summary>
    /// The result comes back through out, separate from the bool return. The scheme argument is an
    /// AnyThingIma scheme kind, e.g. ColorScheme (14), given with a scheme number and the loader
    /// label.
    /// </summary>
    bool CallScheme(out IAnyThing result, AnyThingIma scheme, uint schemeno, IVarLabel loader);

    string ProjectPath
    {
      get;
    }

    string ProjectName
    {
      get;
    }

    string ResourcePath
    {
      get;
      set;
    }

    string Workspace
    {
      get;
    }

    void DeleteWindowReference(ILasalWindow win);
    /// <summary>
    /// StartTouchEditor is the only one of these calls that gives its four callbacks null defaults.
    /// StartWindow and OpenTouchEditor need all four passed explicitly, even if null.
    /// </summary>
    bool StartTouchEditor(TouchEditorType ttype, IVarLabel varlabel, IIoBase act_io, OnProjectDelegate eventOnCreated = null, OnProjectDelegate eventOnInitialized = null, OnProjectDelegate eventOnChanged = null, OnProjectDelegate eventOnEnd = null);
    /// <summary>
    /// StartWindow and StartPicture take the same number, softkey floor and uint loader; only
    /// StartWindow takes the four OnProjectDelegate callbacks.
    /// </summary>
    bool StartWindow(uint no, uint softfloorno, uint loader, OnProjectDelegate eventOnCreated, OnProjectDelegate eventOnInitialized, OnProjectDelegate eventOnChanged, OnProjectDelegate eventOnEnd);
    bool StartPicture(uint no, uint softfloorno, uint loader);
    /// <summary>
    /// Paths come either split into dp and ne or joined as dpne. IUserClass.OnCreated receives dp
    /// and ne by ref, so it can change them. LoadProjectAndOverrule adds an object name to the
    /// joined form.
    /// </summary>
    bool StartProject(string dp, string ne);
    bool LoadProject(string dp, string ne);
    bool LoadProject(string dpne);
    bool LoadProjectAndOverrule(string dpne, string overrule_objectname);
    bool RunProject();
    void EndProject();
    void SystemError(string text);
    /// <summary>
    /// FunctionOverload and FunctionOverloadObject repeat the ILasalProjectService signatures, each
    /// acting on an ILasalPicture picture or window.
    /// </summary>
    bool FunctionOverload(IVarLabel loader, uint summary, ILasalPicture picwin);
    bool FunctionOverloadObject(IVarLabel soll, IVarLabel loader, ILasalPicture picwin);
    void FunctionLed(IVarLabel lednumber, IVarLabel state);
    /// <summary>
    /// The caller passes a preselected ClickOutsideState and receives one back. HasToClose, value
    /// 0, is also what an unassigned ClickOutsideState holds.
    /// </summary>
    ClickOutsideState FunctionClickOutside(ILasalPicture pic, ClickOutsideState preselect);
    void FunctionBeep(IVarLabel value);
    void FunctionShutDown(IVarLabel value);
    void FunctionReturn(ILasalPicture picwin);
    /// <summary>
    /// Same signature as ILasalProjectService.OpenTouchEditor with callbacks. OnOpenTouchEditor is
    /// the event of matching name.
    /// </summary>
    bool OpenTouchEditor(uint varno, TouchEditorType ttype, OnProjectDelegate eventOnCreated, OnProjectDelegate eventOnInitialized, OnProjectDelegate eventOnChanged, OnProjectDelegate eventOnEnd);
    bool FunctionEdit(uint varno, bool opentoucheditor, ILasalPicture picwin);
    void FunctionDefaultFocus(ILasalPicture picwin);
    uint GetActualScreenNumber();
    /// <summary>
    /// whoami says which kind of caller asks, e.g. Button (5). P_VISU and Picture equal Screen, and
    /// P_PROG equals Window, so aliases select the same kind.
    /// </summary>
    bool IsAccess(uint accessno, AccessWhoAmI whoami, double parameter);
    /// <summary>
    /// Each of the three connection calls takes a Collection&lt;uint&gt; of stations and pairs with
    /// OnConnectionFailed, OnOfflineDetected or OnOnlineDetected.
    /// </summary>
    void ConnectionFailed(Collection<uint> offlinestations);
    void OfflineDetected(Collection<uint> offlinestations);
    void OnlineDetected(Collection<uint> onlinestations);
    void SoftReset();
    bool ProgressBar(string id, double step, double finish);
    bool InputOutOfRange(double binary_value, double binary_lolim, double binary_hilim, ILasalUnit unit, IVarLabel var);
    /// <summary>
    /// The Pre call hands back suppresspostmessage through out, a flag named for the Post call that
    /// follows. Both calls get the new and old data as object, plus the variable number and
    /// variable.
    /// </summary>
    bool VariableChangedPre(out bool suppresspostmessage, object actdata, object olddata, uint varno, ILasalVariable var);
    bool VariableChangedPost(object actdata, object olddata, uint varno, ILasalVariable var);
    ILasalUIHost CreateLasalUIHost(int xoff, int yoff, double width, double height, ILasalUIHost host);
    ILasalPicture GetTopPicture();
    ILasalPicture GetRootPicture();
    Window GetTopWindow();
    string GetRuntimeFileDPNE(string extention);
    /// <summary>
    /// Add and remove take the same ILasalUIHost type that ISoftkey.Host exposes.
    /// </summary>
    void SoftkeyHostRemove(ILasalUIHost softhost);
    void SoftkeyHostAdd(ILasalUIHost softhost);
    double GetDashBoardHeight();
    /// <summary>
    /// Takes a LogEntryType level, whose uppercase aliases such as LASAL_ERR map onto the three
    /// base values.
    /// </summary>
    void AddLogEntry(LogEntryType logtype, string text);
    ImageSource GetProjectIcon(string name);
    /// <summary>
    /// Named after the OnPicture… events, one per lifecycle step, each with only a sender.
    /// </summary>
    void FireOnPictureCreated(object sender);
    void FireOnPictureInitialized(object sender);
    void FireOnPictureChanged(object sender);
    void FireOnPictureEnd(object sender);
    void SetMainHostSize(double xx, double yy);
    void SetNewPos(double x0, double y0);
    void SetNewSize(double xx, double yy);
    void HideShowWindows(bool visible);
    bool OnKeyUpDown(KeyEventArgs e, bool press);
  }
}
