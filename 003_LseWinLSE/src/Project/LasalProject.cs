/*
 * Holds one loaded project as the shared root of a visualization runtime; its lists and services
 * are built with this object. LoadProject resets the lists, then reads the project entry list and
 * each listed file into fresh lists that replace the current ones. RunProject draws the dashboard,
 * the global picture and the start picture into the main UI host. A 7 ms dispatcher timer drives
 * the connection and, once IsInitialized is set, the function stack, SRam and change propagation
 * to every visible layer. Windows stack above the current picture, shown pictures are kept for
 * FunctionReturn, and many outward actions are only raised as events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Threading;

namespace LseWin.LSE.Project
{
   public class LasalProject : ILasalProject
   {
      /// <summary>
      /// First millisecond value seen by TimeStamp. Zero means not yet recorded, so the first call
      /// stores its own time and reports 0.
      /// </summary>
      private long tms_memo;

      public void TimexStart()
      {
         // StopWatch for development
      }

      public long TimexStop(string txt)
      {
         // StopWatch for development
         return 0;
      }

      /// <summary>
      /// Writes txt to the console, prefixed by the milliseconds elapsed since the first TimeStamp
      /// call, and returns that count. For example, a first call at 5000 ms logs 0, and a later
      /// call at 5120 ms logs 120.
      /// </summary>
      public long TimeStamp(string txt)
      {
         long tms = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
         if (tms_memo == 0) { tms_memo = tms; }
         tms -= tms_memo;
         Console.WriteLine(tms.ToString() + ": " + txt);
         return tms;
      }

      #region ILasalProject Member

      /// <summary>
      /// Set true at the very end of OnInitialized and false again in EndProject. While it is
      /// false, each refresh tick runs only Connection.Run and skips the function stack, SRam and
      /// OnChanged.
      /// </summary>
      public bool IsInitialized
      {
         get;
         private set;
      }

      /// <summary>
      /// Fixed at construction. When true, StartPicture falls back to the setup start window or an
      /// object picture if the picture file cannot be read. ReadFile and RunProject also skip the
      /// global picture, and GetRuntimeFileDPNE returns null.
      /// </summary>
      public bool VoV
      {
         get;
         private set;
      }

      public int Lc2Hwnd { get; set; }

      /// <summary>
      /// CRC read from the LSEMPC.CRC file after a fully successful load. Zero means no file CRC,
      /// and LseProjectCrc then falls back to the computed value.
      /// </summary>
      private uint lsecrcfile_crc;

      /// <summary>
      /// Running CRC built by ReadFile. It starts from the entry list's own CRC, and AddCrc extends
      /// it with each file's CRC.
      /// </summary>
      private uint lsecalculated_crc;

      /// <summary>
      /// The getter prefers the file CRC whenever it is nonzero. The private setter writes only the
      /// computed value, so reading this property inside ReadFile gives the running sum only while
      /// lsecrcfile_crc is 0.
      /// </summary>
      public uint LseProjectCrc
      {
         get {
            if (lsecrcfile_crc != UInt32.MinValue) { return lsecrcfile_crc; }
            return lsecalculated_crc; }
         private set { lsecalculated_crc = value; }
      }

      /// <summary>
      /// Object name given to the last LoadProjectAndOverrule call. It is null after LoadProject,
      /// which passes no name.
      /// </summary>
      public string VovObjectName { get; private set; }

      public bool ExternConnection { get; private set;}

      /// <summary>
      /// Null unless the constructor taking forceipadress was used. That constructor writes the
      /// address after the chained constructor has set it to null.
      /// </summary>
      public string ExternConnectionIpAddress { get; private set; }

      #region Delegates

      /* Entities */
      public event OnProjectDelegate OnProjectInitialized;
      /// <summary>
      /// OnIsAccess, OnProgressBar, OnInputOutOfRange, OnVariableChangePre, OnVariableChangePost,
      /// OnOpenTouchEditor and OnClickOutside let a handler change the outcome through their event
      /// args. OnFunctionLed, OnFunctionBeep and OnFunctionShutDown are the only path by which
      /// those functions take effect.
      /// </summary>
      public event OnProjectDelegate OnProjectCreated;
      public event OnProjectDelegate OnProjectChanged;
      public event OnProjectDelegate OnProjectEnd;
      public event OnProjectDelegate OnPictureInitialized;
      public event OnProjectDelegate OnPictureCreated;
      public event OnProjectDelegate OnPictureChanged;
      public event OnProjectDelegate OnPictureEnd;
      public event OnIsAccessDelegate OnIsAccess;
      public event OnFunctionLseDelegate OnFunctionLed;
      public event OnFunctionLseDelegate OnFunctionBeep;
      public event OnFunctionLseDelegate OnFunctionShutDown;
      public event OnConnectionDelegate OnConnectionFailed;
      public event OnConnectionDelegate OnOfflineDetected;
      public event OnConnectionDelegate OnOnlineDetected;
      public event OnProjectDelegate OnSoftReset;
      public event OnProgressBarDelegate OnProgressBar;
      public event OnInputOutOfRangeDelegate OnInputOutOfRange;
      public event OnVariableChangeDelegate OnVariableChangePre;
      public event OnVariableChangeDelegate OnVariableChangePost;
      public event OnOpenTouchEditorDelegate OnOpenTouchEditor;
      public event OnLogMessageDelegate OnLogMessage;
      public event OnClickOutsideDelegate OnClickOutside;
      #endregion

      /// <summary>
      /// Created once in the constructor. ClearRepeater is called before each picture or window
      /// start, and Run is called on every refresh tick once the project is initialized.
      /// </summary>
      public LseWin.LSE.Functions.ILasalFunctionStack FunctionStack { get; private set; }

      /// <summary>
      /// Must be set before StartWindowSub or CreateLasalUIHost is used. The constructor without a
      /// UI factory leaves it null.
      /// </summary>
      public ILasalUI.ILasalUIFactory UIFactory { get; set; }
      /// <summary>
      /// path only without filename 
      /// </summary>
      public string ProjectPath { get; private set; }

      /// <summary>
      /// LSE enginee relative filename without path
      /// </summary>
      public string ProjectName { get; private set; }

      private string resource_path;

      /// <summary>
      /// path resources (not the lse engineering tool resources)
      /// </summary>
      public string ResourcePath
      {
         // Falls back to ProjectPath until something assigns a path. LoadResourceAssembly searches
         // here first for user assemblies.
         get { if (resource_path == null) { return ProjectPath; } return resource_path; }
         set { resource_path = value; }
      }

      /// <summary>
      /// path for read and write vitual elements
      /// </summary>
      public string Workspace
      {
         // Prefers the workspace directory from the user config. GetRuntimeFileDPNE appends the
         // file name to this value directly, without adding a separator.
         get { if (UserConfig.WorkspaceDirectory != null) { return UserConfig.WorkspaceDirectory; } return ProjectPath; }
      }

      /// <summary>
      /// language stuff and multiple text handling
      /// </summary>
      public LseWin.LSE.TextList.ILasalTextPool TextPool { get; set; }
      
      /// <summary>
      /// communication engine between puc and visualisation
      /// </summary>
      public LseWin.LSE.Communication.ILasalConnection Connection { get; set; }

      /// <summary>
      /// setup flags and values
      /// </summary>
      public LseWin.LSE.SetUp.ILasalSetUpList SetUpList { get; set; }

      /// <summary>
      /// central list of all main entities
      /// </summary>
      public ILasalProjectEntryList ProjectList { get; set; }
      
      /// <summary>
      /// list of LASAL hotkeys
      /// </summary>
      public LseWin.LSE.HotKeys.ILasalHotKeyList HotKeyList { get; set; }
      
      /// <summary>
      /// list of software fonts
      /// </summary>
      public LseWin.LSE.FontList.ILasalFontList FontList { get; set; }
      
      /// <summary>
      /// list of alarm configurations
      /// </summary>
      public LseWin.LSE.Alarms.ILasalAlarmConfigList AlarmConfigList { get; set; }
      
      /// <summary>
      /// list of check bit sequences
      /// </summary>
      public LseWin.LSE.CheckBits.ILasalChkBitSequenceList ChkBitSequenceList { get; set; }
      
      /// <summary>
      /// list of function blocks
      /// </summary>
      public LseWin.LSE.Functions.ILasalFunctionList FunctionList { get; set; }
      
      /// <summary>
      /// list of g variable host assignments
      /// </summary>
      public LseWin.LSE.HostNames.ILasalHostNameList HostNameList { get; set; }
      
      /// <summary>
      /// list of pictures
      /// </summary>
      public LseWin.LSE.Images.ILasalImageList ImageList { get; set; }
      
      /// <summary>
      /// list of variables
      /// </summary>
      public LseWin.LSE.Variables.ILasalVariableList VariableList { get; set; }
      
      /// <summary>
      /// list of visualization objects
      /// </summary>
      public LseWin.LSE.Objects.ILasalObjectList ObjectList { get; set; }
      
      /// <summary>
      /// list of display units
      /// </summary>
      public LseWin.LSE.Units.ILasalUnitList UnitList { get; set; }
      
      /// <summary>
      /// display of units
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList UnitScheme { get; set; }
      
      /// <summary>
      /// display of screens
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList ScreenScheme { get; set; }
      
      /// <summary>
      /// display of colors (active red, save green etc.)
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList StateScheme { get; set; }
      
      /// <summary>
      /// display of softfont
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList FontScheme { get; set; }
      
      /// <summary>
      /// display of special character strings
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList TextScheme { get; set; }
      
      /// <summary>
      /// display of visualization objects
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList ObjectScheme { get; set; }
      
      /// <summary>
      /// display of images
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList ImageScheme { get; set; }
      
      /// <summary>
      /// LASAL color palette
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList ColorScheme { get; set; }
      /// <summary>
      /// Filled from the IMA_SERVERSCHEME entry. CallScheme reads it for IMA_SCHEMESERVER.
      /// </summary>
      public LseWin.LSE.Schemes.ILasalSchemeList ServerScheme { get; set; }
      /// <summary>
      /// Replaced only when a main host exists. Without one, ReadFile skips the touch editor theme
      /// list entry.
      /// </summary>
      public LseWin.LSE.Themes.ILasalThemeList ThemeList { get; set; }
      
      /// <summary>
      /// list of popup menus
      /// </summary>
      public LseWin.LSE.Menus.ILasalMenuList MenuList { get; set; }
      
      /// <summary>
      /// LSE library
      /// </summary>
      public LseWin.LSE.Miscellaneous.ILasalLibrary Library { get; set; }
      
      /// <summary>
      /// color palette
      /// </summary>
      public LseWin.LSE.ColorPalette.ILasalColorPalette ColorPalette { get; set; }

      private LseWin.LSE.Messages.ILasalMessageBuffer message_buffer;
      /// <summary>
      /// LASAL message buffer (protocol handling)
      /// </summary>
      public LseWin.LSE.Messages.ILasalMessageBuffer MessageBuffer
      {
         // Created on first access with this project, after the constructor has explicitly cleared
         // the field. OnCreated sizes it from UserConfig.MessageBufferSize. EndProject ends it but
         // keeps the same instance for the next load.
         get {
            if (message_buffer == null) {
               message_buffer = new LseWin.LSE.Messages.LasalMessageBuffer(this); }
            return message_buffer; }
      }

      private LseWin.LSE.Messages.ILasalMessageBuffer alarm_buffer;
      /// <summary>
      /// A second, separate LasalMessageBuffer, sized from UserConfig.AlarmBufferSize. In
      /// GetMyIoInstance, both the AlarmTemporary and AlarmHistory views read from this one buffer.
      /// </summary>
      public LseWin.LSE.Messages.ILasalMessageBuffer AlarmBuffer
      {
         get {
            if (alarm_buffer == null) {
               alarm_buffer = new LseWin.LSE.Messages.LasalMessageBuffer(this); }
            return alarm_buffer; }
      }

      private LseWin.LSE.Alarms.ILasalAlarm alarm;
      /// <summary>
      /// Created on first access. EndProject calls OnEnd on it, and OnInitialized, OnChanged and
      /// EndProject all reach it through this property.
      /// </summary>
      public LseWin.LSE.Alarms.ILasalAlarm Alarm
      {
         get {
            if(alarm == null) {
               alarm = new LseWin.LSE.Alarms.LasalAlarm(this); }
            return alarm; }
      }

      /// <summary>
      /// Wall-clock milliseconds taken from DateTime.Now ticks at 10,000 ticks per millisecond.
      /// Changing the system time therefore shifts the values.
      /// </summary>
      public long TimeMS
      {
         get { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; }
      }

      /// <summary>
      /// Milliseconds since reftime_ms, which must be a TimeMS value. For example, TimeMS 1,000,250
      /// and reftime 1,000,000 give 250.
      /// </summary>
      public long TimeDiffMS(long reftime_ms)
      {
         return TimeMS - reftime_ms;
      }

      /// <summary>
      /// Created once in the constructor. It is kept across EndProject and reloads, unlike the
      /// lists that InitList rebuilds.
      /// </summary>
      public LseWin.LSE.SetUp.ILasalUserConfig UserConfig { get; private set; }


      private LseWin.LSE.Alarms.ILasalAlarmService alarmService;

      /// <summary>
      /// Every service property from here on creates its service on first access and keeps it for
      /// the life of this project. EndProject, InitList and reloads never reset these fields.
      /// </summary>
      public LseWin.LSE.Alarms.ILasalAlarmService AlarmService
      {
         get {
            if (alarmService == null) { alarmService = new LseWin.LSE.Alarms.LasalAlarmService(this); }
            return alarmService; }
      }

      private LseWin.LSE.ColorPalette.ILasalColorPaletteService colorPaletteService;

      public LseWin.LSE.ColorPalette.ILasalColorPaletteService ColorPaletteService
      {
         get {
            if (colorPaletteService == null) { colorPaletteService = new LseWin.LSE.ColorPalette.LasalColorPaletteService(this); }
            return colorPaletteService; }
      }

      /// <summary>
      /// Created once in the constructor and never replaced.
      /// </summary>
      public LseWin.LSE.CheckBits.ILasalChkBitCompiler ChkBitCompiler { get; private set; }

      private LseWin.LSE.CheckBits.ILasalChkBitService chkBitService;

      public LseWin.LSE.CheckBits.ILasalChkBitService ChkBitService
      {
         get {
            if (chkBitService == null) { chkBitService = new LseWin.LSE.CheckBits.LasalChkBitService(this); }
            return chkBitService; }
      }


      private LseWin.LSE.Communication.ILasalCommunicationService communicationService;

      public LseWin.LSE.Communication.ILasalCommunicationService CommunicationService
      {
         get {
            if (communicationService == null) { communicationService = new LseWin.LSE.Communication.LasalCommunicationService(this); }
            return communicationService; }
      }



      private LseWin.LSE.Functions.ILasalFunctionService functionService;

      public LseWin.LSE.Functions.ILasalFunctionService FunctionService
      {
         get {
            if (functionService == null) { functionService = new LseWin.LSE.Functions.LasalFunctionService(this); }
            return functionService; }
      }


      private LseWin.LSE.HostNames.ILasalHostNameService hostNameService;

      public LseWin.LSE.HostNames.ILasalHostNameService HostNameService
      {
         get {
            if (hostNameService == null) { hostNameService = new LseWin.LSE.HostNames.LasalHostNameService(this); }
            return hostNameService; }
      }


      private LseWin.LSE.HotKeys.ILasalHotKeyService hotKeyService;

      public LseWin.LSE.HotKeys.ILasalHotKeyService HotKeyService
      {
         get {
            if (hotKeyService == null) { hotKeyService = new LseWin.LSE.HotKeys.LasalHotKeyService(this); }
            return hotKeyService; }
      }


      private LseWin.LSE.Images.ILasalImageService imageService;

      public LseWin.LSE.Images.ILasalImageService ImageService
      {
         get {
            if (imageService == null) { imageService = new LseWin.LSE.Images.LasalImageService(this); }
            return imageService; }
      }



      private LseWin.LSE.Menus.ILasalMenuService menuService;

      public LseWin.LSE.Menus.ILasalMenuService MenuService
      {
         get {
            if (menuService == null) { menuService = new LseWin.LSE.Menus.LasalMenuService(this); }
            return menuService; }
      }


      private LseWin.LSE.Schemes.ILasalSchemeService schemeService;

      public LseWin.LSE.Schemes.ILasalSchemeService SchemeService
      {
         get {
            if (schemeService == null) { schemeService = new LseWin.LSE.Schemes.LasalSchemeService(this); }
            return schemeService; }
      }


      private LseWin.LSE.SetUp.ILasalSetUpService setUpService;

      public LseWin.LSE.SetUp.ILasalSetUpService SetUpService
      {
         get {
            if (setUpService == null) { setUpService = new LseWin.LSE.SetUp.LasalSetUpService(this); }
            return setUpService; }
      }


      private LseWin.LSE.Units.ILasalUnitService unitService;

      public LseWin.LSE.Units.ILasalUnitService UnitService
      {
         get {
            if (unitService == null) { unitService = new LseWin.LSE.Units.LasalUnitService(this); }
            return unitService; }
      }

      private LseWin.LSE.Variables.ILasalVariableService variableService;

      public LseWin.LSE.Variables.ILasalVariableService VariableService
      {
         get {
            if (variableService == null) { variableService = new LseWin.LSE.Variables.LasalVariableService(this); }
            return variableService; }
      }

      private LseWin.LSE.TextList.ILasalTextPoolService textPoolService;

      public LseWin.LSE.TextList.ILasalTextPoolService TextPoolService
      {
         get {
            if (textPoolService == null) { textPoolService = new LseWin.LSE.TextList.LasalTextPoolService(this); }
            return textPoolService; }
      }

      private ILasalProjectService projectService;

      public ILasalProjectService ProjectService
      {
         get { 
            if(projectService == null) { projectService = new LasalProjectService(this); }
            return projectService; }
      }


      private LseWin.LSE.Picturemask.ILasalSoftkeyService softkeyService;

      public LseWin.LSE.Picturemask.ILasalSoftkeyService SoftkeyService
      {
         get {
            if (softkeyService == null) { softkeyService = new Picturemask.Softkey.LasalSoftkeyService(this); }
            return softkeyService; }
      }

      private LseWin.LSE.FontList.ILasalFontService fontService;

      public LseWin.LSE.FontList.ILasalFontService FontService
      {
         get {
            if (fontService == null) { fontService = new LseWin.LSE.FontList.LasalFontService(this); }
            return fontService; }
      }


      /// <summary>
      /// Created on first access. Once the project is initialized, the refresh timer calls its Run
      /// on each tick.
      /// </summary>
      private LseWin.LSE.Variables.ILasalSRam s_ram = null;

      /// <summary>
      /// binary ram for persistent variables
      /// </summary>
      public LseWin.LSE.Variables.ILasalSRam SRam
      {
         get { if (s_ram == null) { s_ram = new LseWin.LSE.Variables.LasalSRam(this); } return s_ram; }
      }

      /// <summary>
      /// aliased access to main host
      /// </summary>
      public LseWin.LSE.Miscellaneous.ILasalHookService HookService { get; set; }
      #endregion

      /// <summary>
      /// Reference height recorded by the first SetNewSize call. Zero means nothing has been
      /// recorded yet.
      /// </summary>
      private double MainHeight = 0;

      /// <summary>
      /// Reference width recorded by the first SetNewSize call. Later calls divide the new width by
      /// this value.
      /// </summary>
      private double MainWidth = 0;

      /// <summary>
      /// Cache of assemblies keyed by dll file name. A null value records a failed load, so
      /// CreateObjectFromAssembly does not try that file again.
      /// </summary>
      private System.Collections.Generic.Dictionary<string, Assembly> assemblypool;

      /// <summary>
      /// Passes straight to UIFactory, so a UI factory must have been supplied at construction.
      /// </summary>
      public ILasalUI.ILasalUIHost CreateLasalUIHost(int xoff, int yoff, double width, double height, ILasalUI.ILasalUIHost parenthost)
      {
         return UIFactory.CreateUIHost(xoff, yoff, width, height, parenthost);
      }

      /// <summary>
      /// The constructor replaces a null argument with LasalDefaultScreenService. StartPicture
      /// creates pictures through it, and GetMyIoInstance asks it first.
      /// </summary>
      public LseWin.LSE.Picturemask.ILasalScreenService ScreenService { get; set; }

      /// <summary>
      /// Origin stored by SetNewPos. The width and height factors below start at 1.0 and are
      /// changed only by SetNewSize.
      /// </summary>
      public double MainTop { get; private set; }
      public double MainLeft { get; private set; } 
      public double MainWidthFactor { get; private set; }
      public double MainHeightFactor { get; private set; } 
      #region private

      /// <summary>
      /// Order matters here. Connection is assigned before InitList, which keeps it only if it
      /// reports Static and otherwise builds a new LasalConnection. The shell host size must be
      /// read before InitList hands it to LasalSetUpList. The refresh timer starts at the end of
      /// the constructor, so Connection.Run runs every 7 ms even before any project is loaded.
      /// </summary>
      public LasalProject(ILasalUI.ILasalUIHost shellhost, ILasalUI.ILasalUIFactory uifactory, LseWin.LSE.Picturemask.ILasalScreenService screenservice, LseWin.LSE.Communication.ILasalConnection connection, bool extern_connection, bool vov_object_view)
      {
         // Project base members
         MainTop = 0d;
         MainLeft = 0d;
         MainWidthFactor = 1.0d;
         MainHeightFactor = 1.0d;
         MainWidth = 0.0d;
         MainHeight = 0.0d;
         lsecrcfile_crc = 0;
         this.LseProjectCrc = 0;
         FunctionStack = new LseWin.LSE.Functions.LasalFunctionStack(this);
         UserConfig = new LseWin.LSE.SetUp.LasalUserConfig(this);
         VoV = vov_object_view;
         ExternConnection = extern_connection;
         ExternConnectionIpAddress = null;
         // A default screen service is used when none is given, so ScreenService is set after
         // construction.
         if (screenservice == null) { screenservice = new LseWin.LSE.Picturemask.LasalDefaultScreenService(); }
         Connection = connection;
         ChkBitCompiler = new LseWin.LSE.CheckBits.LasalChkBitCompiler(this);
         //
         message_buffer = null;
         alarm_buffer = null;
         IsInitialized = false;
         alarm = null;
         UIFactory = uifactory;
         ScreenService = screenservice;
         mainhost = shellhost;
         if (mainhost != null)
         {
            mainhost.Focusable = true;
            // The host size is remembered for the setup lists built by InitList and ReadFile. The
            // constructors without a shell host leave both values at 0.
            mainhost_width = mainhost.Width;
            mainhost_height = mainhost.Height;
         }
         dashboard = null;
         globalpicture = null;
         picture = null;
         window = null;
         is_global_picture_on_screen = false;
         ProjectPath = "";
         ProjectName = "";
         InitList();
         Library = new LseWin.LSE.Miscellaneous.LasalLibrary(this);

         // A DispatcherTimer raises Tick on the dispatcher of the thread that created it.
         // RefreshTimerMethod therefore runs on that thread and not in parallel with its other
         // work.
         refresh_timer = new DispatcherTimer();
         refresh_timer.Interval = TimeSpan.FromMilliseconds(7);
         refresh_timer.Tick += RefreshTimerMethod;
         refresh_timer.Start();
         HookService = null;
         prj_images = null;
         return;
      }

      /// <summary>
      /// Builds a project with no shell host, no UI factory and no given connection, with VoV off.
      /// RunProject then returns true without drawing anything. ReadFile skips the object list,
      /// object scheme, theme list and global picture entries, counting each as read.
      /// </summary>
      public LasalProject(LseWin.LSE.Picturemask.ILasalScreenService screenservice, bool extern_connection)
         : this(null, null, screenservice, null, extern_connection, false)
      {
      }

      /// <summary>
      /// UI constructor with an external connection and VoV off. Because no connection is passed,
      /// InitList creates a new LasalConnection.
      /// </summary>
      public LasalProject(ILasalUI.ILasalUIHost shellhost, ILasalUI.ILasalUIFactory uifactory, LseWin.LSE.Picturemask.ILasalScreenService screenservice)
         : this(shellhost, uifactory, screenservice, null, true, false)
      {
      }

      /// <summary>
      /// Same as the constructor above, plus an IP address stored after the chained constructor has
      /// reset it to null.
      /// </summary>
      public LasalProject(ILasalUI.ILasalUIHost shellhost, ILasalUI.ILasalUIFactory uifactory, LseWin.LSE.Picturemask.ILasalScreenService screenservice, string forceipadress)
         : this(shellhost, uifactory, screenservice, null, true, false)
      {
         ExternConnectionIpAddress = forceipadress;
      }

      /// <summary>
      /// Replaces every entity list with an empty one and creates a 100-entry ring buffer for the
      /// picture stack. The constructor, EndProject and each load call it, so references to the old
      /// lists that other code kept become stale. SetUpList receives the currently remembered host
      /// size.
      /// </summary>
      private void InitList()
      {
         picture_stack = new LseWin.LSE.Miscellaneous.RingBuffer<LasalPictureStackEntry>(100);
         ProjectList = new LasalProjectEntryList(this);
         VariableList = new LseWin.LSE.Variables.LasalVariableList(this);
         ObjectList = new LseWin.LSE.Objects.LasalObjectList(this);
         UnitList = new LseWin.LSE.Units.LasalUnitList(this);
         HostNameList = new LseWin.LSE.HostNames.LasalHostNameList(this);
         FunctionList = new LseWin.LSE.Functions.LasalFunctionList(this);
         UnitScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         ScreenScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         StateScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         FontScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         TextScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         ObjectScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         ImageScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         ColorScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         ServerScheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
         ChkBitSequenceList = new LseWin.LSE.CheckBits.LasalChkBitSequenceList(this);
         SetUpList = new LseWin.LSE.SetUp.LasalSetUpList(this, mainhost_width, mainhost_height);
         TextPool = new LseWin.LSE.TextList.LasalTextPool(this);
         HotKeyList = new LseWin.LSE.HotKeys.LasalHotKeyList(this);
         FontList = new LseWin.LSE.FontList.LasalFontList(this);
         ImageList = new LseWin.LSE.Images.LasalImageList(this);
         // A connection survives InitList only while it reports Static. Any other connection is
         // dropped and rebuilt on every call, including after EndProject and before each load.
         if(Connection != null)
         {
            if(Connection.Static == false)
            {
               Connection = null;
            }
         }
         if(Connection == null)
         {
            Connection = new LseWin.LSE.Communication.LasalConnection(this);
         }
         AlarmConfigList = new LseWin.LSE.Alarms.LasalAlarmConfigList(this);
         ThemeList = new LseWin.LSE.Themes.LasalThemeList(this);
         MenuList = new LseWin.LSE.Menus.LasalMenuList(this);
         ColorPalette = new LseWin.LSE.ColorPalette.LasalColorPalette(this);
         return;
      }

      /// <summary>
      /// Restarts the timer and sets DataChanged, so the next tick runs OnChanged and refreshes the
      /// newly built picture, provided the project is initialized.
      /// </summary>
      private void RefreshStart()
      {
         if (refresh_timer != null) { refresh_timer.Start(); }
         VariableList.DataChanged = true;
         return;
      }

      /// <summary>
      /// Stops the timer so no tick runs during a picture swap. A later RefreshStart resumes it.
      /// </summary>
      private void RefreshStop()
      {
         if (refresh_timer != null) { refresh_timer.Stop(); }
         return;
      }

      public void SystemError(string text)
      {
         return;
      }

      /// <summary>
      /// Returns 0 until the first window opens, because the list is created lazily. StartWindowSub
      /// compares this count with 16.
      /// </summary>
      private int GetNumberOfWindows()
      {
         if (window != null) { return window.Count; }
         return 0;
      }

      /// <summary>
      /// The list is created on first use with room for 16 entries. New windows are appended at the
      /// end, and GetTopPicture and GetTopWindow treat the last entry as topmost.
      /// </summary>
      private void SetWindowReference(ILasalUI.ILasalWindow win)
      {
         if (win != null)
         {
            if (window == null)
            {
               window = new ArrayList(16);
            }
            window.Add(win);
         }
         return;
      }

      /// <summary>
      /// Nothing else in this class removes windows from the list. CloseWindow and CloseToucheditor
      /// only call OnEnd, so windows count toward the limit of 16 until they are removed here.
      /// </summary>
      public void DeleteWindowReference(ILasalUI.ILasalWindow win)
      {
         if ((win != null) && (window != null))
         {
            window.Remove(win);  // delete all occurencies of win in list
         }
         return;
      }
      #endregion

      /// <summary>
      /// Keys go only to the current main picture, not to open windows. Returns false when no
      /// picture is shown.
      /// </summary>
      public bool OnKeyUpDown(KeyEventArgs e, bool press)
      {
         if (picture != null)
         {
            return picture.OnKeyUpDown(e, press);
         }
         return false;
      }

      #region Touch edit
      /// <summary>
      /// An OnOpenTouchEditor handler is asked first; if it sets AlreadyDone, no editor window
      /// opens and true is returned. Otherwise the editor window number comes from UserConfig for
      /// the given editor type. A NaN value there, or a type not listed, means no editor is
      /// configured and the call returns false.
      /// </summary>
      public bool StartTouchEditor(TouchEditorType ttype, LseWin.LSE.Properties.IVarLabel varlabel, Picturemask.IIoBase act_io,
                                    OnProjectDelegate eventOnCreated,
                                    OnProjectDelegate eventOnInitialized,
                                    OnProjectDelegate eventOnChanged,
                                    OnProjectDelegate eventOnEnd)
      {
         if (varlabel != null)
         {
            if(OnOpenTouchEditor != null)
            {
               var ev = new OpenTouchEditorEventArgs(varlabel, ttype, act_io);
               OnOpenTouchEditor(this, ev);
               if (ev.AlreadyDone) { return true; }
            }            
            double windownumber = double.NaN;
            if (ttype == TouchEditorType.ENUM_TOUCHEDIT_TYPE_NUMERIC) { windownumber = UserConfig.EditorWindowNumeric; }
            else if (ttype == TouchEditorType.ENUM_TOUCHEDIT_TYPE_STRING) { windownumber = UserConfig.EditorWindowText; }
            else if (ttype == TouchEditorType.ENUM_TOUCHEDIT_TYPE_DATE) { windownumber = UserConfig.EditorWindowDate; }
            else if (ttype == TouchEditorType.ENUM_TOUCHEDIT_TYPE_TIME) { windownumber = UserConfig.EditorWindowTime; }
            else if (ttype == TouchEditorType.ENUM_TOUCHEDIT_TYPE_IPADR) { windownumber = UserConfig.EditorWindowIpAddress; }
            // Equals is used because NaN == NaN is false, while NaN.Equals(NaN) is true. This test
            // therefore detects the unconfigured NaN value.
            if (!windownumber.Equals(double.NaN))
            {
               // if act_io != null sometimes we get the pic from the act_io
               LseWin.LSE.Picture.ILasalPicture pic = null;
               // The picture of the triggering IO is preferred. Without one, the topmost window's
               // picture or the main picture is checked.
               if (act_io != null) { pic = act_io.Picture; }
               if (pic == null) { pic = GetTopPicture();  }
               if (pic != null)
               {
                  // No editor is started from inside a touch editor window, nor from a picture
                  // that disables touch editing.
                  if (pic.Ima.Ima == LseWin.LSE.Properties.AnyThingIma.IMA_TOUCHEDITOR) { return false; }
                  if (pic.DisableTouchEditor == true) { return false; }
               }
               // All touch editor windows still listed are ended before the new one is started.
               CloseToucheditor(null);
               // The configured window number is cast to uint, so a fractional value is truncated;
               // for example, 12.7 opens window 12. The window gets softkey floor 0 and is tagged
               // IMA_TOUCHEDITOR.
               ILasalUI.ILasalWindow win = StartWindowSub((uint)windownumber, 0, LseWin.LSE.Properties.AnyThingIma.IMA_TOUCHEDITOR, act_io, varlabel, eventOnCreated, eventOnInitialized, eventOnChanged, eventOnEnd);
               if (win != null)
               {
                  // Editing starts on the first input of the new editor window, with false so that
                  // this does not open another editor.
                  FunctionEditFirstInput(false, win.Picture); 
                  return true;
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Returns null unless fewer than 16 windows are listed, the access check bit allows window
      /// no, and its window file reads. The new picture is tagged with whoami and bound to act_io
      /// when one is given. When the label type is IMA_VARNO or IMA_VARCRC, the picture is
      /// overloaded with the label's value cast to uint.
      /// </summary>
      private ILasalUI.ILasalWindow StartWindowSub(uint no, uint softfloorno, LseWin.LSE.Properties.AnyThingIma whoami, Picturemask.IIoBase act_io, LseWin.LSE.Properties.IVarLabel overload, OnProjectDelegate eventOnCreated,
                                    OnProjectDelegate eventOnInitialized,
                                    OnProjectDelegate eventOnChanged,
                                    OnProjectDelegate eventOnEnd)
      {
         FunctionStack.ClearRepeater();
         if (GetNumberOfWindows() < 16)
         {
            LseWin.LSE.Properties.IAnyThing ima_window = new LseWin.LSE.Properties.AnyThing(LseWin.LSE.Properties.AnyThingIma.IMA_WINDOW, no);
            if (ProjectList.IsAccessChkbit(ima_window) == true)
            {
               string dpne = ProjectList.GetDPNE(ima_window);
               LseWin.LSE.Picture.ILasalPicture pic = new LseWin.LSE.Picture.LasalPicture(this);
               if (pic.ReadWindowFile(dpne) == true)
               {
                  pic.Ima = new LseWin.LSE.Properties.AnyThing(whoami, no);
                  if (act_io != null) { pic.FunctionXChangeFirstInput(act_io); }
                  if (overload != null)
                  {
                     if (overload.Ima == LseWin.LSE.Properties.VarLabelIma.IMA_VARNO || overload.Ima == LseWin.LSE.Properties.VarLabelIma.IMA_VARCRC)
                     {
                        pic.Overload((uint)overload.Value, 0);
                     }
                  }
                  ILasalUI.ILasalWindow win = UIFactory.CreateWindow(pic);
                  if (win != null)
                  {
                     // Caller handlers are attached before any lifecycle call, so they observe
                     // this window's OnCreated and OnInitialized.
                     if (eventOnCreated != null)
                     {
                        win.EventOnCreated += eventOnCreated;
                     }
                     if (eventOnInitialized != null)
                     {
                        win.EventOnInitialized += eventOnInitialized;
                     }
                     if (eventOnChanged != null)
                     {
                        win.EventOnChanged += eventOnChanged;
                     }
                     if (eventOnEnd != null)
                     {
                        win.EventOnEnd += eventOnEnd;
                     }
                     // create, make host and start
                     pic.OnCreated();
                     pic.MakeWindowHost(softfloorno);
                     win.Project = this;
                     win.OnCreated();   // must be behind pic.OnCreated() and before pic.OnInitialized() (refering references if window wants it)
                     // The window is registered before its OnInitialized calls. GetTopPicture
                     // therefore already returns this window's picture during initialization.
                     SetWindowReference(win);
                     win.OnInitialized();
                     pic.OnInitialized();
                     return win;
                  }
               }
            }
         }
         return null;
      }

      #endregion

      #region Window handling

      /// <summary>
      /// loader is used as an overload variable only when VariableList accepts it as a valid
      /// variable number. Any other value opens the window without an overload.
      /// </summary>
      public bool StartWindow(uint no, uint softfloorno, uint loader, OnProjectDelegate eventOnCreated,
                                    OnProjectDelegate eventOnInitialized,
                                    OnProjectDelegate eventOnChanged,
                                    OnProjectDelegate eventOnEnd)
      {
         LseWin.LSE.Properties.VarLabel varlabel = null;
         if (VariableList.IsVarNoValid(loader) == true)
         {
            varlabel = new LseWin.LSE.Properties.VarLabel(LseWin.LSE.Properties.VarLabelIma.IMA_VARNO, (double)loader);
         }
         if (StartWindowSub(no, softfloorno, LseWin.LSE.Properties.AnyThingIma.IMA_WINDOW, null, varlabel,
                                                    eventOnCreated,
                                                    eventOnInitialized,
                                                    eventOnChanged,
                                                    eventOnEnd) != null)
         {
            return true;
         }
         return false;
      }
      #endregion

      #region Picture handling

      /// <summary>
      /// Makes picture no the current screen. The steps run in this order: stop the timer, end all
      /// windows, end the old picture and remove its host, then add or remove the global picture
      /// host to match the new picture. Next, clear the refresh lists, create, host and initialize
      /// the new picture, record it on the stack, and restart the timer. Returns false without
      /// touching the screen if access is denied or no content could be read.
      /// </summary>
      public bool StartPicture(uint no, uint softfloorno, uint loader)
      {
         bool ret = false;
         FunctionStack.ClearRepeater();
         LseWin.LSE.Properties.IAnyThing ima_picture = new LseWin.LSE.Properties.AnyThing(LseWin.LSE.Properties.AnyThingIma.IMA_PICTURE, no);
         if (ProjectList.IsAccessChkbit(ima_picture) == true)
         {
            string dpne = ProjectList.GetDPNE(ima_picture);
            var pic_new = ScreenService.CreatePicture(this);
            bool b = pic_new.ReadPictureFile(dpne, no, globalpicture == null);
            if (b == false)
            {
               if (VoV)
               {
                  // A StartWindowNo of UInt32.MaxValue skips the start window fallback.
                  if (SetUpList.StartWindowNo != UInt32.MaxValue)
                  {
                     string winpath = ProjectList.GetDPNE(new LseWin.LSE.Properties.AnyThing(LseWin.LSE.Properties.AnyThingIma.IMA_WINDOW, SetUpList.StartWindowNo));
                     if (pic_new.ReadWindowFile(winpath) == true)
                     {
                        pic_new.NormalizeSize();
                        b = true;
                     }
                  }
                  if (b == false)
                  {
                     // Object 0 is used when no start object name is set, or when the name
                     // resolves to no object.
                     uint objectno = 0;
                     if (SetUpList.StartObjectName != null)
                     {
                        objectno = ObjectList.GetIndex(SetUpList.StartObjectName);
                        if (ObjectList.Get(objectno) == null) { objectno = 0; }
                     }
                     b = pic_new.MakePictureFromObject(objectno);
                  }
               }
            }
            if (b == true)
            {
               pic_new.Ima = ima_picture;
               RefreshStop(); // damit der Timer waehrend des Aufbaus des neuen Bildes nicht aufruft!
               CloseWindow(null);  //close windows of last picture
               if (picture != null)  // terminate old picture
               {
                  picture.OnEnd();
                  // mainhost is dereferenced here without a check, so StartPicture needs a shell
                  // host. RunProject returns early when there is none.
                  mainhost.Remove(picture.Host);
               }
               // hand over of global picture
               if (globalpicture != null)
               {
                  // The host changes only when the flag differs from the current state. For
                  // example, going from a GlobalPicture-true picture to a false one removes the
                  // global host once, and two false pictures in a row change nothing.
                  if ((pic_new.GlobalPicture != is_global_picture_on_screen))
                  {
                     if (pic_new.GlobalPicture == false)
                     {
                        mainhost.Remove(globalpicture.Host);
                     }
                     else
                     {
                        mainhost.Add(globalpicture.Host);
                     }
                     is_global_picture_on_screen = pic_new.GlobalPicture;
                  }
               }
               VariableList.DeleteRefreshList(false); // delete refreshlists
               picture = pic_new; // activate new picture

               // UInt32.MaxValue means no loader. RunProject and ReturnScreen both pass it.
               if (loader != UInt32.MaxValue) { picture.Overload(loader, 0); }
               picture.OnCreated();
               picture.MakeScreenHost(mainhost, softfloorno);
               picture.OnInitialized();
               // stack of returnable pictures
               LasalPictureStackEntry picstackentry = new LasalPictureStackEntry(0, 0);
               // The top entry is popped and pushed back to peek at it. The new picture is pushed
               // only when its number differs, so restarting the current picture does not grow the
               // stack. For example, stack [5] with StartPicture(5) stays [5], and StartPicture(7)
               // gives [5, 7].
               if (picture_stack.Pop(ref picstackentry) == true)
               {
                  picture_stack.Push(picstackentry);
                  if (picstackentry.PicNo != no) { picture_stack.Push(new LasalPictureStackEntry(no, softfloorno)); }
               }
               else
               {
                  picture_stack.Push(new LasalPictureStackEntry(no, softfloorno));
               }
               RefreshStart();
               ret = true;
            }
         }
         return ret;
      }


      /// <summary>
      /// Reports only the main picture, and only when it is tagged IMA_PICTURE; open windows are
      /// not considered. Returns UInt32.MaxValue otherwise.
      /// </summary>
      public uint GetActualScreenNumber()
      {
         var pic = picture as LseWin.LSE.Picture.ILasalPicture;
         if (pic != null)
         {
            if (pic.Ima != null)
            {
               if (pic.Ima.Ima == LseWin.LSE.Properties.AnyThingIma.IMA_PICTURE)
               {
                  return pic.Ima.Value;
               }
            }
         }
         return UInt32.MaxValue;
      }

      #endregion

      #region Close...
      /// <summary>
      /// With null, it ends every listed window whose picture is a touch editor. With a window, it
      /// ends that window only if it is a touch editor. Walking from the end keeps the index valid
      /// even if ending a window removes it from the list.
      /// </summary>
      private void CloseToucheditor(ILasalUI.ILasalWindow closewin)
      {
         if (window != null)
         {
            if (closewin == null)
            {
               int i = window.Count;
               while ((i--) > 0)
               {
                  var win = window[i] as ILasalUI.ILasalWindow;
                  if ((win != null) && (win.Picture != null))
                  {
                     if (win.Picture.Ima.Ima == LseWin.LSE.Properties.AnyThingIma.IMA_TOUCHEDITOR) { win.OnEnd(); }
                  }
               }
            }
            else
            {
               if (closewin.Picture != null)
               {
                  if (closewin.Picture.Ima.Ima == LseWin.LSE.Properties.AnyThingIma.IMA_TOUCHEDITOR) { closewin.OnEnd(); }
               }
            }
         }
      }

      /// <summary>
      /// With null, it ends all windows, newest first. With a window, it ends every window above it
      /// and then the window itself; for example, windows [A, B, C] with closewin B end C, then B,
      /// and leave A open. If closewin is not in the list, all listed windows end before it.
      /// </summary>
      private void CloseWindow(ILasalUI.ILasalWindow closewin)
      {
         if (window != null)
         {
            if (closewin == null)
            {
               int i = window.Count;
               while ((i--) > 0)
               {
                  var win = window[i] as ILasalUI.ILasalWindow;
                  if (win != null)
                  {
                     win.OnEnd();
                  }
               }
            }
            else
            {
               int i = window.Count;
               while ((i--) > 0)
               {
                  var win = window[i] as ILasalUI.ILasalWindow;
                  if (win != null)
                  {
                     if (win == closewin) // reached we are done
                     {
                        // Setting i to 0 makes the next (i--) > 0 test fail, which stops the loop
                        // before older windows are reached.
                        i = 0;
                     }
                     else
                     {
                        win.OnEnd(); // close other windows
                     }
                  }
               }
               closewin.OnEnd(); // close window
            }
         }
      }
      #endregion

      #region Project handling

      /// <summary>
      /// Tears down in this order: windows, the current picture, the dashboard and global picture
      /// references, the hook service, and OnProjectEnd handlers. Then it ends variables, alarm,
      /// connection and both buffers, and InitList leaves empty lists ready for another
      /// LoadProject. UserConfig, the services and the timer stay alive.
      /// </summary>
      public void EndProject()
      {
         // first we kill windows...
         AddLogEntry(LogEntryType.INFO, "Project End");
         CloseWindow(null);
         if(picture != null) { picture.OnEnd(); picture = null; }
         globalpicture = null;
         dashboard = null;
         is_global_picture_on_screen = false;
         // Cleared before the subsystems end, so the still-running timer stops calling
         // FunctionStack, SRam and OnChanged.
         IsInitialized = false;
         if (HookService != null) { HookService.Offline(); HookService.Close(); }
         if(OnProjectEnd != null) { OnProjectEnd(this); }
         VariableList.OnEnd();
         Alarm.OnEnd();
         Connection.OnEnd();
         AlarmBuffer.OnEnd();
         MessageBuffer.OnEnd();
         InitList();
         GC.Collect();
         return;
      }

      /// <summary>
      /// Stores the overrule name and empties all lists before reading. An optional UserMain.dll is
      /// searched for Evnofen.UserClass; if that class implements IUserClass, it is created and its
      /// OnCreated runs first.
      /// </summary>
      private bool LoadProjectAndOverrule(string dp, string ne, string overrule_objectname)
      {
         VovObjectName = overrule_objectname;
         InitList();
         var user_main = CreateObjectFromAssembly("UserMain", "Evnofen.UserClass") as IUserClass;
         if(user_main != null)
         {
            // The user class receives dp and ne by ref, so any values it rewrites are the ones
            // logged and read.
            user_main.OnCreated(this, ref dp, ref ne);
         }
         AddLogEntry(LogEntryType.INFO, "Load LSE-Project: " + dp + ne);
         // OnInitialized runs only after a fully successful ReadFile. After a failure, the lists
         // read so far stay in place.
         if (ReadFile(dp, ne, overrule_objectname))
         {
            OnInitialized();
            return true;
         }
         AddLogEntry(LogEntryType.ERROR, "Load LSE-Project failed: " + dp + ne);
         return false;
      }

      /// <summary>
      /// Splits at the last directory separator, keeping the trailing separator in dp because
      /// ReadFile appends file names to it directly. For example, dir\demo.lse gives dp dir\ and ne
      /// demo.lse. With no separator, pos is -1, so dp is empty and ne is the whole string.
      /// </summary>
      public bool LoadProjectAndOverrule(string dpne, string overrule_objectname)
      {
         if (dpne != null)
         {
            int pos = dpne.LastIndexOf(Path.DirectorySeparatorChar);
            string dp = dpne.Substring(0, pos + 1);
            string ne = dpne.Substring(pos + 1);
            return LoadProjectAndOverrule(dp, ne, overrule_objectname);
         }
         AddLogEntry(LogEntryType.ERROR, "No ProjectPathName given: ");
         return false;
      }

      public bool LoadProject(string dp, string ne)
      {
         return LoadProjectAndOverrule(dp, ne, null);
      }

      public bool LoadProject(string dpne)
      {
         return LoadProjectAndOverrule(dpne, null);
      }

      /// <summary>
      /// Uses the setup list's start picture unless UserConfig.StartPicture is set (not NaN). A set
      /// value is truncated to uint, so 3.0 gives 3.
      /// </summary>
      private uint GetNumberOfStartpicture()
      {
         uint pic_number = SetUpList.StartPictureNo;
         if (!UserConfig.StartPicture.Equals(double.NaN))
         {
            pic_number = (uint)UserConfig.StartPicture;
         }
         return pic_number;
      }

      /// <summary>
      /// Without a shell host, nothing is drawn and true is returned. Otherwise the background
      /// color is applied and the host is cleared. The host is then filled in layer order:
      /// dashboard, global picture, and finally the start picture with softkey floor 0 and no
      /// loader.
      /// </summary>
      public bool RunProject()
      {
         if (mainhost == null) { return true; }
         if (SetUpList.ColorScreenBackground != null) { mainhost.ColorBackground = SetUpList.ColorScreenBackground.Call(this); }
         mainhost.Clear(); 
         // first we draw DashBoards and global screen
         DoDashboard();
         if (!VoV) { DoGlobalScreen(); } // not necessary and harmful for visu
         return StartPicture(GetNumberOfStartpicture(), 0, UInt32.MaxValue);
      }

      public bool StartProject(string dp, string ne)
      {
         // A failed load returns false before anything is drawn.
         if (LoadProject(dp, ne) == false) { return false; }
         return RunProject();
      }

      public void SoftkeyHostRemove(ILasalUI.ILasalUIHost softhost)
      {
         if ((softhost != null) && (mainhost != null)) { mainhost.Remove(softhost); }
         return;
      }

      public void SoftkeyHostAdd(ILasalUI.ILasalUIHost softhost)
      {
         if ((softhost != null) && (mainhost != null)) { mainhost.Add(softhost); }
         return;
      }

      /// <summary>
      /// Uses the global picture that ReadFile stored; if there is none, picture 0 from the project
      /// list is tried as the global picture. Returns false when neither gives a picture; on
      /// success its host is built.
      /// </summary>
      private bool DoGlobalScreen()
      {
         if (globalpicture == null)
         {
            LseWin.LSE.Properties.IAnyThing global_ima = new LseWin.LSE.Properties.AnyThing(LseWin.LSE.Properties.AnyThingIma.IMA_PICTURE, 0);
            string global_dpne = ProjectList.GetDPNE(global_ima);
            if (global_dpne != null)
            {
               var global_pic = new LseWin.LSE.Picture.LasalPicture(this);
               uint globalcrc = 0;
               if (global_pic.ReadGlobalPictureFile(ref globalcrc, global_dpne, false) == true)
               {
                  globalpicture = global_pic;
               }
            }
         }
         if (globalpicture != null)
         {
            globalpicture.MakeGlobalPictureHost();
            return true;
         }
         return false;
      }

      /// <summary>
      /// Returns 0.0 when no dashboard is shown or the dashboard has no host yet.
      /// </summary>
      public double GetDashBoardHeight()
      {
         if (dashboard != null)
         {
            if (dashboard.Host != null)
            {
               return dashboard.Host.Height;
            }
         }
         return 0.0;
      }

      /// <summary>
      /// Runs only when UserConfig.DashBoardNumber is set (not NaN). The dashboard spans the full
      /// screen width and the screen height minus its Y position; for example, height 800 and Y 720
      /// give 80. The X and Y values are truncated to int for the host.
      /// </summary>
      private bool DoDashboard()
      {
         if (!UserConfig.DashBoardNumber.Equals(double.NaN))
         {
            uint dash_number = (uint)UserConfig.DashBoardNumber;
            LseWin.LSE.Properties.IAnyThing dash_ima = new LseWin.LSE.Properties.AnyThing(LseWin.LSE.Properties.AnyThingIma.IMA_PICTURE, dash_number);
            string dash_dpne = ProjectList.GetDPNE(dash_ima);
            var dash_pic = new LseWin.LSE.Picture.LasalPicture(this);
            if (dash_pic.ReadPictureFile(dash_dpne, UInt32.MaxValue, false) == true)
            {
               dash_pic.Ima = dash_ima;
               dash_pic.Width = SetUpList.ScreenWidth;
               dash_pic.Height = SetUpList.ScreenHeight - UserConfig.DashBoardYPos;
               dash_pic.MakeDashBoardHost((int)UserConfig.DashBoardXPos, (int)UserConfig.DashBoardYPos);
               mainhost.Add(dash_pic.Host);
               dashboard = dash_pic;
               return true;
            }
         }
         return false;
      }

      /// <summary>
      /// Called by ReadFile after the entry list and color palette, before the other files. Both
      /// buffer sizes come from UserConfig and are cast to uint. It then logs Project Start and
      /// raises OnProjectCreated.
      /// </summary>
      private void OnCreated()
      {
         MessageBuffer.OnInitialized((uint)UserConfig.MessageBufferSize);
         AlarmBuffer.OnInitialized((uint)UserConfig.AlarmBufferSize);
         MessageBuffer.AddMessage(LseWin.LSE.Messages.LasalMessageType.SYSTEM, "Project Start");
         if (OnProjectCreated != null) { OnProjectCreated(this); }
         return;
      }

      /// <summary>
      /// Runs after a successful ReadFile. Text pool, connection and variables are initialized
      /// before SendVisuReady. A configured language is applied by running a CMD_LANGUAGE function
      /// line. The hook service is opened and set online. IsInitialized is set only after
      /// OnProjectInitialized handlers have run, so timer-driven processing starts after them.
      /// </summary>
      private void OnInitialized()
      {
         TextPool.OnInitialized();
         Connection.OnInitialized();
         VariableList.OnInitialized();
         Connection.SendVisuReady();
         UserConfig.OnInitialized();
         SetUpList.OnInitialized(); //setuplist must be initialized before OnInitialized events
         if (UserConfig.Language != null)
         {
            var fla = new LseWin.LSE.Functions.LasalFunctionLine(LseWin.LSE.Functions.Command.CMD_LANGUAGE, UserConfig.Language, null);
            fla.Call(this, null);
         }
         Alarm.OnInitialized();
         if (HookService != null) { HookService.Open(); HookService.Online(); }
         var progressbar = new LseWin.LSE.Miscellaneous.LasalProgressBar(this, "System Ready", 1.0);
         progressbar.Finish();
         if (OnProjectInitialized != null) { OnProjectInitialized(this); }
         IsInitialized = true;
         MessageBuffer.AddMessage(LseWin.LSE.Messages.LasalMessageType.SYSTEM, "Project Ready");
      }

      /// <summary>
      /// Runs from the timer while VariableList.DataChanged is set. Handlers run first, then
      /// variables, setup list and alarm. The visible layers follow: dashboard, each listed window,
      /// the global picture (told whether it is on screen), and the current picture.
      /// </summary>
      private void OnChanged()  // screenmessagehandling
      {
         if (OnProjectChanged != null) { OnProjectChanged(this); }
         VariableList.OnChanged();
         SetUpList.OnChanged();
         Alarm.OnChanged();
         if (dashboard != null) { dashboard.OnChanged(true); }
         if (window != null)
         {
            foreach (ILasalUI.ILasalWindow win in window)
            {
               if (win != null)
               {
                  win.OnChanged();
               }
            }
         }
         if (globalpicture != null) { globalpicture.OnChanged(is_global_picture_on_screen); }
         if (picture != null) { picture.OnChanged(true); }
      }

      /// <summary>
      /// The shell host that all layers are drawn into. Null when built without a UI, which makes
      /// RunProject draw nothing and ReadFile skip UI-only entries.
      /// </summary>
      private ILasalUI.ILasalUIHost mainhost;
      /// <summary>
      /// Host size captured at construction or by SetMainHostSize. Each new LasalSetUpList receives
      /// this size.
      /// </summary>
      private double mainhost_width;
      private double mainhost_height;
      private DispatcherTimer refresh_timer;
      /// <summary>
      /// The current main picture; windows open above it. Null until StartPicture succeeds and
      /// after EndProject.
      /// </summary>
      private LseWin.LSE.Picture.ILasalPicture picture;
      private LseWin.LSE.Picture.ILasalPicture dashboard;
      /// <summary>
      /// Set by ReadFile or DoGlobalScreen. Whether its host is currently added to mainhost is
      /// tracked separately in is_global_picture_on_screen.
      /// </summary>
      private LseWin.LSE.Picture.ILasalPicture globalpicture;
      /// <summary>
      /// Windows in opening order, newest last, holding at most 16 through StartWindowSub. Null
      /// until the first window opens.
      /// </summary>
      private ArrayList window;
      private bool is_global_picture_on_screen;
      /// <summary>
      /// Numbers of pictures shown by StartPicture, newest on top. ReturnScreen pops from it;
      /// InitList gives it a capacity of 100.
      /// </summary>
      private LseWin.LSE.Miscellaneous.IRingBuffer<LasalPictureStackEntry> picture_stack;

      /// <summary>
      /// Connection.Run runs on every tick, even before a project is loaded. The function stack,
      /// SRam and change propagation wait for IsInitialized.
      /// </summary>
      private void RefreshTimerMethod(object source, EventArgs e)
      {
         Connection.Run();
         if (IsInitialized)
         {
            FunctionStack.Run();
            SRam.Run();
            if (VariableList.DataChanged == true) { OnChanged(); }
         }
      }

      /// <summary>
      /// Reads IPC.INI into a new setup list, then the project entry list. If the entry list fails,
      /// the method returns false and only the path, the name and possibly SetUpList have changed.
      /// Otherwise it reads the palette, runs OnCreated, and reads each listed file into a new list
      /// that replaces the current one. A failed file or a false progress bar makes the result
      /// false, but reading continues.
      /// </summary>
      private bool ReadFile(string dp, string ne, string overrule_objectname)
      {
         bool ret = false;
         ProjectPath = dp;
         ProjectName = ne;
         // A fresh setup list receives IPC.INI now and the IMA_SETUP entry later. It replaces
         // SetUpList only at the end, unless an overrule name installs it at once.
         var setup_list = new LseWin.LSE.SetUp.LasalSetUpList(this, mainhost_width, mainhost_height);
         setup_list.ReadIpcIni(ProjectPath + "IPC.INI");
         if (overrule_objectname != null) { SetUpList = setup_list;  } // prevent overload SetUpList

         var projectlist = new LasalProjectEntryList(this);
         if (projectlist.ReadFile(ProjectPath + ne) == true)
         {
            // The file CRC is cleared first so that the LseProjectCrc getter returns the running
            // sum. That sum starts from the entry list's CRC and is extended for every entry.
            lsecrcfile_crc = 0;
            this.LseProjectCrc = projectlist.LseCrc32;
            ProjectList = projectlist;
            ret = true;

            string pdp;
            uint crc;

            // Read Color Palette first
            ILasalProjectEntry pdpne = ProjectList.Get(LseWin.LSE.Properties.AnyThingIma.IMA_COLORTAB);
            // The palette entry is read before OnCreated and before the loop. If the read fails,
            // the current palette stays and the load does not fail.
            if(pdpne != null)
            {
               var palette = new LseWin.LSE.ColorPalette.LasalColorPalette(this);
               if(palette.ReadFile(ProjectPath + pdpne.FileName) == true)
               {
                  this.ColorPalette = palette;
               }
            }
            OnCreated();
            // The progress bar is created with 24.0 as its total. After each non-null entry it
            // receives the count of entries handled so far.
            var progressbar = new LseWin.LSE.Miscellaneous.LasalProgressBar(this, "LoadLasalProject", 24.0);
            int processed = 0;
            // read list files
            for (uint i = 0; i < projectlist.GetAmount(); i++)
            {
               pdpne = projectlist.Get((int)i);
               
               if (pdpne != null)
               {
                  crc = 0;
                  pdp = ProjectPath + pdpne.FileName;
                  bool b = true;
                  switch (pdpne.Ima.Ima)
                  {
                     case LseWin.LSE.Properties.AnyThingIma.IMA_VARCONFIG: {
                           var varlist = new LseWin.LSE.Variables.LasalVariableList(this);
                           var unitlist = new LseWin.LSE.Units.LasalUnitList(this);
                           var gvarlist = new LseWin.LSE.HostNames.LasalHostNameList(this);
                           // The variable file also fills the unit list and host name list, so all
                           // three are replaced together.
                           b = varlist.ReadFile(ref crc, pdp, ref unitlist, ref gvarlist, overrule_objectname);
                           UnitList = unitlist;
                           VariableList = varlist;
                           HostNameList = gvarlist;
                           processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_IMAGE: {
                           var imagelist = new LseWin.LSE.Images.LasalImageList(this);
                           b = imagelist.ReadFile(ref crc, pdp);
                           ImageList = imagelist; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_OBJECT: {
                           b = true;
                           // Without a main host, the object list is not read and the entry counts
                           // as successfully read.
                           if (mainhost != null)
                           {
                              var objectlist = new LseWin.LSE.Objects.LasalObjectList(this);
                              b = objectlist.ReadFile(ref crc, pdp);
                              ObjectList = objectlist;
                           }
                           processed++;
                           break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_FUNCTIONLIST: {
                           var functionlist = new LseWin.LSE.Functions.LasalFunctionList(this);
                           b = functionlist.ReadFile(ref crc, pdp);
                           FunctionList = functionlist; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_UNITSCHEME: {
                           var unitscheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = unitscheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_UNITTXT, true, true);
                           UnitScheme = unitscheme; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_BILDSCHEME: {
                           var screenscheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = screenscheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_BILD, true, true);
                           ScreenScheme = screenscheme; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_STATESCHEME: {
                           var statescheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = statescheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_STATEFIELD, true, true);
                           StateScheme = statescheme; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_SCHRIFTSCHEME: {
                           var fontscheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = fontscheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_SOFTFONT, false, true);
                           FontScheme = fontscheme; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_TEXTSCHEME: {
                           var textscheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = textscheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_TEXTSCHEME, false, false);
                           TextScheme = textscheme; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_OBJECTSCHEME: {
                           var objectscheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = true;
                           if (mainhost != null)
                           {
                              b = objectscheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_OBJECTFIELD, false, true);
                              ObjectScheme = objectscheme;
                           }
                           processed++;
                           break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_IMAGESCHEME: {
                           var imagescheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = imagescheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_IMAGEFIELD, false, true);
                           ImageScheme = imagescheme; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_COLORSCHEME: {
                           var colorscheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = colorscheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_COLORFIELD, true, true);
                           ColorScheme = colorscheme; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_SERVERSCHEME: {
                           var serverscheme = new LseWin.LSE.Schemes.LasalSchemeList(this);
                           b = serverscheme.ReadFile(ref crc, pdp, LseWin.LSE.Properties.AnyThingIma.IMA_SERVER, true, false);
                           ServerScheme = serverscheme; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_CHKBITSEQUENCELIST: {
                           var sequencelist = new LseWin.LSE.CheckBits.LasalChkBitSequenceList(this);
                           b = sequencelist.ReadFile(ref crc, pdp);
                           ChkBitSequenceList = sequencelist; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_SETUP: {
                           b = setup_list.ReadFile(ref crc, pdp); processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_LANGUAGECONTENT: {
                           // The text pool is not replaced. Language text is loaded into the
                           // existing pool when it is a LasalTextPool; otherwise the entry counts
                           // as read.
                           var textpool = TextPool as LseWin.LSE.TextList.LasalTextPool;
                           if (textpool != null)
                           {
                              b = textpool.LoadLanguageTxt(ref crc, pdp);
                           }
                           else { b = true; }
                           processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_HOTKEYLIST: {
                           var hotkeylist = new LseWin.LSE.HotKeys.LasalHotKeyList(this);
                           b = hotkeylist.ReadFile(ref crc, pdp);
                           HotKeyList = hotkeylist; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_SOFTFONTLIST: {
                           var fontlist = new LseWin.LSE.FontList.LasalFontList(this);
                           b = fontlist.ReadFile(ref crc, ProjectPath, pdp);
                           FontList = fontlist; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_TOUCHEDITORTHEMELST: {
                           var themelist = new LseWin.LSE.Themes.LasalThemeList(this);
                           b = true;
                           if (mainhost != null)
                           {
                              b = themelist.ReadFile(ref crc, pdp);
                              ThemeList = themelist;
                           }
                           processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_ALARMLIST: {
                           var configlist = new LseWin.LSE.Alarms.LasalAlarmConfigList(this);
                           b = configlist.ReadFile(ref crc, pdp);
                           AlarmConfigList = configlist; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_POPUPMENULIST: {
                           var menulist = new LseWin.LSE.Menus.LasalMenuList(this);
                           b = menulist.ReadFile(ref crc, pdp);
                           MenuList = menulist; processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_COLORTAB: {
                           // The palette was already read before the loop, so this entry is only
                           // counted.
                           processed++; break;
                        }

                     case LseWin.LSE.Properties.AnyThingIma.IMA_GLOBALPICTURE: {
                           // The global picture is cleared and read only with a main host and VoV
                           // off. A failed read is not treated as an error.
                           globalpicture = null;
                           if ((mainhost != null) && (VoV == false))
                           {
                              var globalpic = new LseWin.LSE.Picture.LasalPicture(this);
                              if (globalpic.ReadGlobalPictureFile(ref crc, pdp, true))
                              {
                                 globalpic.DisableTouchEditor = false;
                                 globalpicture = globalpic;
                              }
                           }
                           b = true;
                           processed++; break;
                        }
                     case LseWin.LSE.Properties.AnyThingIma.IMA_PICTURE:
                     case LseWin.LSE.Properties.AnyThingIma.IMA_WINDOW: {
                           b = true;
                           // i is set so that the loop's i++ reaches UInt32.MaxValue, which fails
                           // the loop test. Reading therefore stops at the first picture or window
                           // entry. These entries are resolved later through GetDPNE when a
                           // picture or window is opened.
                           i = UInt32.MaxValue-1; break;
                        }
                     // Entry types not listed above are skipped without error and are not counted
                     // for progress.
                     default: {
                           b = true;
                           break;
                        }
                  }
                  // Each entry stores its own file CRC, which is 0 when the file was not read, and
                  // AddCrc folds it into the project CRC.
                  pdpne.FileCrc = crc;
                  LseProjectCrc = LseWin.LSE.Miscellaneous.LasalUtils.AddCrc(LseProjectCrc, crc);
                  if (b == false)
                  {
                     SystemError(pdp);
                     ret = false;
                  }
                  if (progressbar.Run(processed) == false)
                  {
                     b = false;
                     ret = false;
                  }
               }
            }
            if (ret)
            {  // it looks OK, try to read LSEMPC.CRC file...
               // Only after a fully successful read can LSEMPC.CRC override the computed CRC. A
               // missing file gives 0, which keeps the computed value.
               lsecrcfile_crc = ReadCrcOfLseCrcFile();
            }
            // The setup list from IPC.INI and the IMA_SETUP entry replaces SetUpList even when the
            // load failed.
            SetUpList = setup_list;
            progressbar.Finish();
         }
         return ret;
      }

      /// <summary>
      /// Returns 0 when the file cannot be opened, which LseProjectCrc treats as no file CRC. Close
      /// is called in both cases.
      /// </summary>
      private uint ReadCrcOfLseCrcFile()
      {
         // structure is<newline>xxxxxxxxH<crlf><newline>xxxxxxxxH<crlf> where x is the hexchar of the CRC checkumm
         uint crc = 0;
         LseWin.LSE.Miscellaneous.FileLoad fload = new LseWin.LSE.Miscellaneous.FileLoad();
         if (fload.Open(ProjectPath + "LSEMPC.CRC") == true)
         {
            crc = fload.GetDataCrc();
         }
         fload.Close();
         return crc;
      }
      #endregion

      #region Functions

      /// <summary>
      /// Resolves the loader to a variable number, either directly or through a CRC lookup, and
      /// overloads the given picture or the current one. With a nonzero summary, the overload also
      /// goes to the partner layer: from the current picture to the global picture, and the other
      /// way. Any success sets DataChanged so the next tick refreshes.
      /// </summary>
      public bool FunctionOverload(LseWin.LSE.Properties.IVarLabel loader, uint summary, LseWin.LSE.Picture.ILasalPicture picwin)
      {
         bool ret = false;
         if (picwin == null) { picwin = picture; }
         if (picwin != null)
         {
            if (loader != null)
            {
               uint varno = UInt32.MaxValue;
               if (loader.Ima == LseWin.LSE.Properties.VarLabelIma.IMA_VARNO) { varno = (uint)loader.Value; }
               else if (loader.Ima == LseWin.LSE.Properties.VarLabelIma.IMA_VARCRC) { varno = VariableList.GetVarNoByCrc((int)loader.Value); }

               // UInt32.MaxValue marks an unresolved label, including any label type other than
               // IMA_VARNO and IMA_VARCRC.
               if (varno != UInt32.MaxValue)
               {
                  if (picwin.Overload(varno, summary) == true) { ret = true; }
                  if (summary != 0)
                  {
                     if ((picwin == picture) && (globalpicture != null))
                     {
                        if (globalpicture.Overload(varno, summary) == true) { ret = true; }
                     }
                     if ((picwin == globalpicture) && (picture != null))
                     {
                        if (picture.Overload(varno, summary) == true) { ret = true; }
                     }
                  }
               }
            }
         }
         if (ret == true) { VariableList.DataChanged = true; }
         return ret;
      }

      /// <summary>
      /// Resolves both labels the same way as FunctionOverload, and also passes the overload to the
      /// partner layer, with no summary condition. Unlike FunctionOverload, it does not set
      /// DataChanged.
      /// </summary>
      public bool FunctionOverloadObject(LseWin.LSE.Properties.IVarLabel soll, LseWin.LSE.Properties.IVarLabel loader, LseWin.LSE.Picture.ILasalPicture picwin)
      {
         bool ret = false;
         if (picwin == null) { picwin = picture; }
         if (picwin != null)
         {
            if ((soll != null) && (loader != null))
            {
               uint varno_soll = UInt32.MaxValue;
               if (soll.Ima == LseWin.LSE.Properties.VarLabelIma.IMA_VARNO) { varno_soll = (uint)soll.Value; }
               else if (soll.Ima == LseWin.LSE.Properties.VarLabelIma.IMA_VARCRC) { varno_soll = VariableList.GetVarNoByCrc((int)soll.Value); }

               uint varno_loader = UInt32.MaxValue;
               if (loader.Ima == LseWin.LSE.Properties.VarLabelIma.IMA_VARNO) { varno_loader = (uint)loader.Value; }
               else if (loader.Ima == LseWin.LSE.Properties.VarLabelIma.IMA_VARCRC) { varno_loader = VariableList.GetVarNoByCrc((int)loader.Value); }

               if ((varno_soll != UInt32.MaxValue) && (varno_loader != UInt32.MaxValue))
               {
                  if (varno_soll == varno_loader) { return true; } // avoid neverending overloads
                  if (picwin.OverloadObject(varno_soll, varno_loader) == true) { ret = true; }
                  if ((picwin == picture) && (globalpicture != null))
                  {
                     if (globalpicture.OverloadObject(varno_soll, varno_loader) == true) { ret = true; }
                  }
                  if ((picwin == globalpicture) && (picture != null))
                  {
                     if (picture.OverloadObject(varno_soll, varno_loader) == true) { ret = true; }
                  }
               }
            }
         }
         return ret;
      }

      /// <summary>
      /// Dispatches to the scheme list for the scheme kind. Any other kind, or a failed Call, sets
      /// result to null and returns false.
      /// </summary>
      public bool CallScheme(out LseWin.LSE.Properties.IAnyThing result, LseWin.LSE.Properties.AnyThingIma scheme, uint schemeno, LseWin.LSE.Properties.IVarLabel loader)
      {
         switch (scheme)
         {
            case LseWin.LSE.Properties.AnyThingIma.IMA_SCHEMEBILD: if (ScreenScheme.Call(out result, schemeno, loader) == true) { return true; } break;
            case LseWin.LSE.Properties.AnyThingIma.IMA_SCHEMESERVER: if (ServerScheme.Call(out result, schemeno, loader) == true) { return true; } break;
            case LseWin.LSE.Properties.AnyThingIma.IMA_SCHEMESTATE: if (StateScheme.Call(out result, schemeno, loader) == true) { return true; } break;
            case LseWin.LSE.Properties.AnyThingIma.IMA_SCHEMEIMAGE: if (ImageScheme.Call(out result, schemeno, loader) == true) { return true; } break;
            case LseWin.LSE.Properties.AnyThingIma.IMA_SCHEMETEXT: if (TextScheme.Call(out result, schemeno, loader) == true) { return true; } break;
            case LseWin.LSE.Properties.AnyThingIma.IMA_SCHEMEUNIT: if (UnitScheme.Call(out result, schemeno, loader) == true) { return true; } break;
            case LseWin.LSE.Properties.AnyThingIma.IMA_SCHEMEFONT: if (FontScheme.Call(out result, schemeno, loader) == true) { return true; } break;
            case LseWin.LSE.Properties.AnyThingIma.IMA_SCHEMEOBJECT: if (ObjectScheme.Call(out result, schemeno, loader) == true) { return true; } break;
         }
         result = null;
         return false;
      }

      /// <summary>
      /// Returns null for a missing file and for any exception thrown by Assembly.LoadFrom.
      /// </summary>
      private System.Reflection.Assembly LoadAssemblySub(string dpne)
      {
         if (File.Exists(dpne))
         {
            try
            {
               return System.Reflection.Assembly.LoadFrom(dpne);
            } catch { }
         }
         return null;
      }

      /// <summary>
      /// Tries the project resource path first, then ne by itself. File.Exists and LoadFrom resolve
      /// a bare relative name against the process's current directory.
      /// </summary>
      private Assembly LoadResourceAssembly(string ne)
      {
         System.Reflection.Assembly da = LoadAssemblySub(ResourcePath + ne); // ResourcePath is the Project resource path
         if(da == null)
         {
            da = LoadAssemblySub(ne); // execution path  read form LSE data folder
         }
         return da;
      }

      /// <summary>
      /// Loads dllname.dll once and caches it, then creates namespace_classname through its public
      /// parameterless constructor. Returns null if the assembly is missing, the type is not found,
      /// or construction throws; exceptions are swallowed.
      /// </summary>
      private object CreateObjectFromAssembly(string dllname, string namespace_classname)
      {
         string dll_ne = dllname + ".dll";
         System.Reflection.Assembly da = null;
         // Lookup in DLL pool
         if (assemblypool != null && assemblypool.ContainsKey(dll_ne))
         {
            // we found the assembly in the pool
            da = assemblypool[dll_ne];
            // A cached null means an earlier load failed, so the file is not read again.
            if ( da == null)
            {
               // there is no assembly stored with that filename
               return null;
            }
         }
         // not found so far try to laod from LSE path or project path
         if (da == null)
         {
            da = LoadResourceAssembly(dll_ne);
            if(assemblypool == null)
            {
               assemblypool = new System.Collections.Generic.Dictionary<string, Assembly>();
            }
            // The result is cached even when it is null, so a failed load is not retried.
            assemblypool.Add(dll_ne, da);
         }
         if (da != null)
         {
            try
            {
               Type t = da.GetType(namespace_classname);
               if (t != null)
               {
                  return Activator.CreateInstance(t);
               }
            } catch { }
         }
         return null;
      }

      private LseWin.LSE.Picturemask.IMyIoViewModel GetMyIoInstanceFromAssembly(string name)
      {
         return CreateObjectFromAssembly(name, name + ".ViewModel") as LseWin.LSE.Picturemask.IMyIoViewModel;
      }

      /// <summary>
      /// Lookup order: the screen service first, then the fixed built-in names. Next, a name
      /// starting with Video:, whose remainder is passed on, and finally a user assembly named like
      /// name with class name.ViewModel. For example, Video:cam1 gives a video view for cam1.
      /// LimitMax gives a limit view created with true, and SetpointList a message list filtered to
      /// DEBUG entries.
      /// </summary>
      public LseWin.LSE.Picturemask.IMyIoViewModel GetMyIoInstance(string name)
      {
         LseWin.LSE.Picturemask.IMyIoViewModel my_iomodel = null;
         if(ScreenService != null)
         {
            my_iomodel = ScreenService.GetMyIoInstance(this, name);
         }
         if (name != null && my_iomodel == null)
         {
            switch (name)
            {
               case "LimitMin": return new LseWin.LSE.Picturemask.CIoMyIoLimit(false);
               case "LimitMax": return new LseWin.LSE.Picturemask.CIoMyIoLimit(true);
               case "AlarmTemporary": return new LseWin.LSE.Picturemask.CIoMyIoMessageList(this.AlarmBuffer);
               case "AlarmHistory": return new LseWin.LSE.Picturemask.CIoMyIoMessageList(this.AlarmBuffer);
               case "SetpointList": return new LseWin.LSE.Picturemask.CIoMyIoMessageList(this.MessageBuffer, LseWin.LSE.Messages.LasalMessageType.DEBUG);
               case "MessageList": return new LseWin.LSE.Picturemask.CIoMyIoMessageList(this.MessageBuffer);
               default:
                  if ((name.StartsWith("Video:")))
                  {
                     int pos = name.IndexOf(':');
                     if (pos >= 0)
                     {
                        return new LseWin.LSE.Picturemask.CIoMyIoVideo(name.Substring(pos + 1));
                     }
                  }
                  break;
            }
            my_iomodel = GetMyIoInstanceFromAssembly(name);
         }
         return my_iomodel;
      }

      /// <summary>
      /// Only raises OnFunctionLed; with no handler, the call has no effect.
      /// </summary>
      public void FunctionLed(LseWin.LSE.Properties.IVarLabel lednumber, LseWin.LSE.Properties.IVarLabel state)
      {
         if (OnFunctionLed != null)
         {
            var ev = new FunctionLseEventArgs(lednumber, state);
            OnFunctionLed(this, ev);
         }
      }

      /// <summary>
      /// Returns preselect unless an OnClickOutside handler changes ClickOutsideState in the event
      /// args.
      /// </summary>
      public ClickOutsideState FunctionClickOutside(LseWin.LSE.Picture.ILasalPicture pic, ClickOutsideState preselect)
      {
         if (OnClickOutside != null)
         {
            var ev = new ClickOutsideEventArgs(pic, preselect);
            OnClickOutside(this, ev);
            preselect = ev.ClickOutsideState;
         }
         return preselect;
      }

      /// <summary>
      /// Only raises OnFunctionBeep; the state argument is passed as null.
      /// </summary>
      public void FunctionBeep(LseWin.LSE.Properties.IVarLabel value)
      {
         if (OnFunctionBeep != null)
         {
            var ev = new FunctionLseEventArgs(value, null);
            OnFunctionBeep(this, ev);
         }
      }

      /// <summary>
      /// The warning is logged even without a handler. Any shutdown is left to OnFunctionShutDown
      /// handlers.
      /// </summary>
      public void FunctionShutDown(LseWin.LSE.Properties.IVarLabel value)
      {
         AddLogEntry(LogEntryType.WARNING, "Command.CMD_EXITPROGRAM");
         if (OnFunctionShutDown != null)
         {
            var ev = new FunctionLseEventArgs(value, null);
            OnFunctionShutDown(this, ev);
         }
      }

      /// <summary>
      /// The top stack entry is the current picture, so two pops are needed to reach the previous
      /// one, which StartPicture then shows and pushes back. For example, stack [3, 5, 7] pops 7
      /// and 5, starts 5, and ends as [3, 5]. With only one entry, that entry is pushed back and
      /// nothing changes.
      /// </summary>
      private void ReturnScreen()
      {
         LasalPictureStackEntry pictureEntry = new LasalPictureStackEntry(0, 0);
         bool ret = picture_stack.Pop(ref pictureEntry);
         if (ret == true)
         {
            ret = picture_stack.Pop(ref pictureEntry);
            if (ret == true)
            {
               StartPicture(pictureEntry.PicNo, pictureEntry.SoftkeyFloorNo, UInt32.MaxValue);
            }
            else { picture_stack.Push(pictureEntry); }
         }
         return;
      }

      /// <summary>
      /// First rejects editor types that do not fit the variable type. BOOL, MBOOL and VOID
      /// variables cannot use string, date or time editors. STRING, DATE and TIME variables need
      /// their own editor type, and all other variable types are refused. Then an input placed on
      /// the top picture is tried before a standalone editor is opened.
      /// </summary>
      public bool OpenTouchEditor(uint varno, TouchEditorType ttype,
                                     OnProjectDelegate eventOnCreated,
                                     OnProjectDelegate eventOnInitialized,
                                     OnProjectDelegate eventOnChanged,
                                     OnProjectDelegate eventOnEnd)
      {
         var current_var = VariableList.Get(varno);
         if(current_var != null)
         {
            switch (current_var.Vartype)
            {
               case LseWin.LSE.Variables.VarType.BOOL:
               case LseWin.LSE.Variables.VarType.MBOOL:
               case LseWin.LSE.Variables.VarType.VOID:
                  switch (ttype)
                  {
                     case TouchEditorType.ENUM_TOUCHEDIT_TYPE_STRING:
                     case TouchEditorType.ENUM_TOUCHEDIT_TYPE_DATE:
                     case TouchEditorType.ENUM_TOUCHEDIT_TYPE_TIME: return false;
                  }
                  break;

               case LseWin.LSE.Variables.VarType.STRING:
                  if (ttype != TouchEditorType.ENUM_TOUCHEDIT_TYPE_STRING) { return false; }
                  break;

               case LseWin.LSE.Variables.VarType.DATE:
                  if (ttype != TouchEditorType.ENUM_TOUCHEDIT_TYPE_DATE) { return false; }
                  break;

               case LseWin.LSE.Variables.VarType.TIME:
                  if (ttype != TouchEditorType.ENUM_TOUCHEDIT_TYPE_TIME) { return false; }
                  break;
               default: return false;
            }
            if (FunctionEditScanPlaced(varno, true, null)) { return true; }
            bool read, write;
            // The standalone editor is opened only when GetStateFlags reports read as true and
            // write as false.
            VariableList.GetStateFlags(out read, out write, varno);
            if (write == false)
            {
               if (read)
               {
                  if (StartTouchEditor(ttype, new LseWin.LSE.Properties.VarLabel(LseWin.LSE.Properties.VarLabelIma.IMA_VARNO, varno),
                                                null,
                                                eventOnCreated,
                                                eventOnInitialized,
                                                eventOnChanged,
                                                eventOnEnd))
                  {
                     return true;
                  }
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Asks the given picture, or the topmost one, to edit varno through an input it contains.
      /// </summary>
      private bool FunctionEditScanPlaced(uint varno, bool opentoucheditor, LseWin.LSE.Picture.ILasalPicture picwin)
      {
         if (picwin == null) { picwin = GetTopPicture(); }
         if (picwin != null)
         {
            if (picwin.FunctionEdit(varno, opentoucheditor)) { return true; }
         }
         return false;
      }

      /// <summary>
      /// If no placed input handles varno and opentoucheditor is set, it opens a standalone editor
      /// whose type follows the variable type. STRING, DATE and TIME get their own editor, and all
      /// others get numeric; for example, a BOOL variable gets the numeric editor, which
      /// OpenTouchEditor allows. OpenTouchEditor repeats the placed-input scan on the topmost
      /// picture.
      /// </summary>
      public bool FunctionEdit(uint varno, bool opentoucheditor, LseWin.LSE.Picture.ILasalPicture picwin)
      {
         if (FunctionEditScanPlaced(varno, opentoucheditor, picwin)) { return true; }
         if (opentoucheditor)
         {
            var current_var = VariableList.Get(varno);
            if(current_var != null)
            {
               var ttype = TouchEditorType.ENUM_TOUCHEDIT_TYPE_NUMERIC;
               switch (current_var.Vartype)
               {
                  case LseWin.LSE.Variables.VarType.STRING: ttype = TouchEditorType.ENUM_TOUCHEDIT_TYPE_STRING; break;
                  case LseWin.LSE.Variables.VarType.DATE: ttype = TouchEditorType.ENUM_TOUCHEDIT_TYPE_DATE; break;
                  case LseWin.LSE.Variables.VarType.TIME: ttype = TouchEditorType.ENUM_TOUCHEDIT_TYPE_TIME; break;
               }
               if (OpenTouchEditor(varno, ttype, null, null, null, null))
               {
                  return true;
               }
            }
         }
         return false;
      }

      /// <summary>
      /// Uses the given picture or the topmost one. Returns false when there is none.
      /// </summary>
      public bool FunctionEditFirstInput(bool opentoucheditor, LseWin.LSE.Picture.ILasalPicture picwin)
      {
         if (picwin == null) { picwin = GetTopPicture(); }
         if (picwin != null)
         {
            return picwin.FunctionEditFirstInput(opentoucheditor);
         }
         return false;
      }

      private LseWin.LSE.Picturemask.IPicBase GetElementOfPicturemask(int posx, int posy, LseWin.LSE.Picture.ILasalPicture picwin)
      {
         if (picwin == null) { picwin = GetTopPicture(); }
         var topwin = picwin as LseWin.LSE.Picture.ILasalPicture;
         if (topwin != null)
         {
            return topwin.GetElementOfPicturemask(posx, posy);
         }
         return null;
      }

      /// <summary>
      /// If picwin belongs to a listed window, that window and every window above it are ended. Any
      /// other picture, including the global picture, makes ReturnScreen show the previous picture.
      /// </summary>
      public void FunctionReturn(LseWin.LSE.Picture.ILasalPicture picwin)
      {
         if (picwin == null) { picwin = GetTopPicture(); }
         if (picwin != null)
         {
            if (window != null)
            {
               for (int i = 0; i < window.Count; i++)
               {
                  var win = window[i] as ILasalUI.ILasalWindow;
                  if ((win != null) && (win.Picture == picwin))
                  {
                     CloseWindow(win);
                     return;
                  }
               }
            }
            ReturnScreen();
         }
      }

      public void FunctionDefaultFocus(LseWin.LSE.Picture.ILasalPicture picwin) // UI host def!!!!!!!
      {
         if (mainhost != null)
         {
            mainhost.Focus();
         }
      }

      /// <summary>
      /// Access number 0 is always granted, as is any number when no handler is attached. Otherwise
      /// the handler's Result decides, starting from true.
      /// </summary>
      public bool IsAccess(uint accessno, AccessWhoAmI whoami, double parameter)
      {
         if (accessno != 0)
         {
            if (OnIsAccess != null)
            {
               // Access Table
               // 0x0001 = Button
               // 0x0002 = Textbox
               // 0x0003 = Numbox
               // 0x0004 - 0x0FFF reserved
               // 0x1xxx = Access Level
               var ev = new IsAccessEventArgs(accessno, true, whoami, parameter);
               OnIsAccess(this, ev);
               return ev.Result;
            }
         }
         return true;
      }

      /// <summary>
      /// Appends each station number followed by a comma; for example, stations 1 and 4 produce
      /// "Offline detected: 1, 4, ". The collection must not be null, because it is iterated
      /// without a check.
      /// </summary>
      private void LogOnOffline(LogEntryType type, string txt, Collection<uint> stations)
      {
         foreach (uint st in stations) { txt = txt + st.ToString() + ", "; }
         AddLogEntry(type, txt);
      }
      /// <summary>
      /// Logs first, then raises the event with the same collection.
      /// </summary>
      public void ConnectionFailed(Collection<uint> offlinestations)
      {
         LogOnOffline(LogEntryType.WARNING, "Online failed: ", offlinestations);
         if (OnConnectionFailed != null)
         {
            var ev = new ConnectionEventArgs(offlinestations);
            OnConnectionFailed(this, ev);
         }
      }

      public void OfflineDetected(Collection<uint> offlinestations)
      {
         LogOnOffline(LogEntryType.WARNING, "Offline detected: ", offlinestations);
         if (OnOfflineDetected != null)
         {
            var ev = new ConnectionEventArgs(offlinestations);
            OnOfflineDetected(this, ev);
         }
      }

      public void OnlineDetected(Collection<uint> onlinestations)
      {
         LogOnOffline(LogEntryType.INFO, "Online detected: ", onlinestations);
         if (OnOnlineDetected != null)
         {
            var ev = new ConnectionEventArgs(onlinestations);
            OnOnlineDetected(this, ev);
         }
      }

      /// <summary>
      /// Only logs and raises OnSoftReset; any reset work is done by the handlers.
      /// </summary>
      public void SoftReset()
      {
         AddLogEntry(LogEntryType.INFO, "Perform SoftReset");
         if (OnSoftReset != null)
         {
            OnSoftReset(this);
         }
      }

      /// <summary>
      /// Returns true when no handler is attached; otherwise the handler's Result is returned,
      /// starting from true.
      /// </summary>
      public bool ProgressBar(string id, double step, double finish)
      {
         if (OnProgressBar != null)
         {
            var ev = new ProgressBarEventArgs(id, step, finish, true);
            OnProgressBar(this, ev);
            return ev.Result;
         }
         return true;
      }

      /// <summary>
      /// Returns false when no handler is attached; otherwise the handler's Result is returned,
      /// starting from false.
      /// </summary>
      public bool InputOutOfRange(double binary_value, double binary_lolim, double binary_hilim, LseWin.LSE.Units.ILasalUnit unit, LseWin.LSE.Properties.IVarLabel var)
      {
         if (OnInputOutOfRange != null)
         {
            var ev = new InputOutOfRangeEventArgs(binary_value, binary_lolim, binary_hilim, var, unit, false);
            OnInputOutOfRange(this, ev);
            return ev.Result;
         }
         return false;
      }

      /* Return false to absort the variable change */
      public bool VariableChangedPre(out bool suppresspostmessage, object actdata, object olddata, uint varno, LseWin.LSE.Variables.ILasalVariable var)
      {
         // Handlers receive Result true and SuppressPostMessage false as defaults, and both are
         // copied back out. Without a handler, the change is accepted.
         suppresspostmessage = false;
         if (OnVariableChangePre != null)
         {
            var ev = new VariableChangeEventArgs(actdata, olddata, varno, var, true, false);
            OnVariableChangePre(this, ev);
            suppresspostmessage = ev.SuppressPostMessage;
            return ev.Result;
         }
         return true;
      }

      public bool VariableChangedPost(object actdata, object olddata, uint varno, LseWin.LSE.Variables.ILasalVariable var)
      {
         // The setpoint change is recorded in the message buffer before any handler runs, so it is
         // recorded even if a handler returns false.
         MessageBuffer.AddMessageSetpoint(actdata, olddata, varno);
         if (OnVariableChangePost != null)
         {
            var ev = new VariableChangeEventArgs(actdata, olddata, varno, var, true, true);
            OnVariableChangePost(this, ev);
            return ev.Result;
         }
         return true;
      }

      /// <summary>
      /// Returns the newest listed window's picture, else the main picture, which may be null
      /// before any picture starts. A window stays topmost after its OnEnd until
      /// DeleteWindowReference removes it.
      /// </summary>
      public LseWin.LSE.Picture.ILasalPicture GetTopPicture()
      {
         if (window != null)
         {
            if (window.Count > 0)
            {
               var win = window[window.Count - 1] as ILasalUI.ILasalWindow;
               if ((win != null) && (win.Picture != null))
               {
                  return win.Picture;
               }
            }
         }
         return this.picture;
      }

      /// <summary>
      /// Only a topmost entry that is a WPF Window qualifies. Otherwise the main frame from the
      /// user config is returned.
      /// </summary>
      public System.Windows.Window GetTopWindow()
      {
         if (window != null)
         {
            if (window.Count > 0)
            {
               var win = window[window.Count - 1] as System.Windows.Window;
               if (win != null)
               {
                  return win;
               }
            }
         }
         // by design - when there is no local window at this time ( because of the "onDestroy" corner then the default mainwindow is used
         return UserConfig.MainFrame;
      }

      public LseWin.LSE.Picture.ILasalPicture GetRootPicture()
      {
         return this.picture;
      }

      /// <summary>
      /// Builds Workspace, then the project name up to its first dot, then an extension chosen by
      /// fileid, with .bin for unknown ids. For example, project demo.lse and sRamData0 give
      /// Workspace plus demo.rm0. A name starting with a dot is kept whole, because the dot must be
      /// past index 0. dummy replaces only a null name.
      /// </summary>
      public string GetRuntimeFileDPNE(string fileid)
      {
         // Spezial LasalDotNet function
         if (VoV) { return null; }
         string ne = ProjectName;
         if (ne == null) { ne = "dummy"; }
         string ext = ".bin";
         switch (fileid)
         {
            case "UniqueIdFile": ext = ".uid"; break;
            case "StationInfo": ext = ".vbi"; break;
            case "sRamData0": ext = ".rm0"; break;
            case "sRamData1": ext = ".rm1"; break;
            case "NumValues": ext = ".dat"; break;
         }
         int pos = ne.IndexOf('.');
         if ((pos > 0) && (pos < ne.Length)) { ne = ne.Remove(pos); }
         return Workspace + ne + ext;
      }

      /// <summary>
      /// Log entries reach only OnLogMessage handlers; without a handler they are dropped.
      /// </summary>
      public void AddLogEntry(LogEntryType logtype, string text)
      {
         if (OnLogMessage != null)
         {
            var ev = new LogMessageEventArgs(logtype, text);
            OnLogMessage(this, ev);
         }
         return;
      }
      #endregion

      /// <summary>
      /// Icon cache keyed by file name with the .ico extension. It is created on first use and
      /// never cleared.
      /// </summary>
      Dictionary<string, ImageSource> prj_images;
      /// <summary>
      /// Looks for name.ico in the Icon folder under UserConfig.ExecutionDirectory; since the
      /// folder name is appended directly, that path needs a trailing separator. If no usable file
      /// is found, the embedded pack resource with the same name is used. The result is cached even
      /// when the converter returns null.
      /// </summary>
      public ImageSource GetProjectIcon(string name) // name without extension, .ico will be appended
      {
         ImageSource isource = null;
         string ico = name + ".ico";
         if((prj_images != null) && prj_images.ContainsKey(ico)) { return prj_images[ico]; }
         // is there are an icon in "Icon" folder under LASAL .Net data?  Pro - Not hardcoded
         string pnp = UserConfig.ExecutionDirectory;
         if(pnp != null)
         {
            pnp = pnp + "Icon" + @"\" + name + ".ico";
            if(File.Exists(pnp) == true)
            {
               var bmp = new BitmapImage(new Uri(pnp));
               // A file that decodes to zero pixels is ignored, and the embedded resource is used
               // instead.
               if ((bmp.PixelWidth > 0) && (bmp.PixelHeight > 0)) { isource = bmp; }
            }
         }
         if (isource == null)
         {
            // icon from internal resource
            var uri = new Uri("pack://application:,,,/LseWin;component/LSE/Resources/" + name + ".ico", UriKind.RelativeOrAbsolute);
            isource = new ImageSourceConverter().ConvertFrom(uri) as ImageSource;
         }
         if(prj_images == null) { prj_images = new Dictionary<string, ImageSource>(); }
         prj_images.Add(ico, isource);
         return isource;
      }

      /// <summary>
      /// Lets the caller raise OnPictureCreated with its own sender. The three methods that follow
      /// do the same for their picture events.
      /// </summary>
      public void FireOnPictureCreated(object sender)
      {
         if(OnPictureCreated != null) { OnPictureCreated(sender); }
      }

      public void FireOnPictureInitialized(object sender)
      {
         if (OnPictureInitialized != null) { OnPictureInitialized(sender); }
      }

      public void FireOnPictureChanged(object sender)
      {
         if (OnPictureChanged != null) { OnPictureChanged(sender); }
      }

      public void FireOnPictureEnd(object sender)
      {
         if (OnPictureEnd != null) { OnPictureEnd(sender); }
      }

      #region window position (dynamic scale in Runtime)

      /// <summary>
      /// Computes a window's frame from system metrics, based on its style and resize mode, with
      /// the caption height added to the top. For example, a non-resizable single-border window
      /// gets the fixed frame width on the left and right, and the fixed frame height plus the
      /// caption height on top. A null window, a transparent borderless window, or any other style
      /// gives zero.
      /// </summary>
      public static Thickness GetBorderThickness(Window window)
      {
         Thickness thick= new Thickness(0,0,0,0);
         if (window != null)
         {
            switch (window.WindowStyle)
            {
               case System.Windows.WindowStyle.None:
                  {
                     if (window.AllowsTransparency == false)
                     {
                        thick.Left = SystemParameters.FixedFrameVerticalBorderWidth;
                        thick.Right = SystemParameters.FixedFrameVerticalBorderWidth;
                        thick.Top = SystemParameters.FixedFrameHorizontalBorderHeight;
                        thick.Bottom = SystemParameters.FixedFrameHorizontalBorderHeight;
                     }
                     break;
                  }
               case System.Windows.WindowStyle.SingleBorderWindow:
                  {
                     if (window.ResizeMode == ResizeMode.NoResize)
                     {
                        thick.Left = SystemParameters.FixedFrameVerticalBorderWidth;
                        thick.Right = SystemParameters.FixedFrameVerticalBorderWidth;
                        thick.Top = SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.WindowCaptionHeight;
                        thick.Bottom = SystemParameters.FixedFrameHorizontalBorderHeight;
                     }
                     else
                     {
                        thick.Left = SystemParameters.ResizeFrameVerticalBorderWidth;
                        thick.Right = SystemParameters.ResizeFrameVerticalBorderWidth;
                        thick.Top = SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.WindowCaptionHeight;
                        thick.Bottom = SystemParameters.ResizeFrameHorizontalBorderHeight;
                     }
                     break;
                  }
               case System.Windows.WindowStyle.ThreeDBorderWindow:
                  {
                     if (window.ResizeMode == ResizeMode.NoResize)
                     {
                        thick.Left = SystemParameters.FixedFrameVerticalBorderWidth + SystemParameters.ThickVerticalBorderWidth;
                        thick.Right = SystemParameters.FixedFrameVerticalBorderWidth + SystemParameters.ThickVerticalBorderWidth;
                        thick.Bottom = SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.ThickHorizontalBorderHeight;
                        thick.Top = SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.WindowCaptionHeight + SystemParameters.ThickHorizontalBorderHeight;
                     }
                     else
                     {
                        thick.Left = SystemParameters.ResizeFrameVerticalBorderWidth + SystemParameters.ThickVerticalBorderWidth;
                        thick.Right = SystemParameters.ResizeFrameVerticalBorderWidth + SystemParameters.ThickVerticalBorderWidth;
                        thick.Bottom = SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.ThickHorizontalBorderHeight;
                        thick.Top = SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.WindowCaptionHeight + SystemParameters.ThickHorizontalBorderHeight;
                     }
                     break;
                  }
               case System.Windows.WindowStyle.ToolWindow:
                  {
                     if (window.ResizeMode == ResizeMode.NoResize)
                     {
                        thick.Left = SystemParameters.FixedFrameVerticalBorderWidth;
                        thick.Right = SystemParameters.FixedFrameVerticalBorderWidth;
                        thick.Bottom = SystemParameters.FixedFrameHorizontalBorderHeight;
                        thick.Top = SystemParameters.FixedFrameHorizontalBorderHeight + SystemParameters.SmallCaptionHeight + 1.0;
                     }
                     else
                     {
                        thick.Left = SystemParameters.ResizeFrameVerticalBorderWidth;
                        thick.Right = SystemParameters.ResizeFrameVerticalBorderWidth;
                        thick.Bottom = SystemParameters.ResizeFrameHorizontalBorderHeight;
                        thick.Top = SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.SmallCaptionHeight + 1.0;
                     }
                     break;
                  }
            }
         }

         return thick;
      }

      /// <summary>
      /// Sets the host size and remembers it for the setup list built by the next InitList or
      /// ReadFile. Has no effect without a shell host.
      /// </summary>
      public void SetMainHostSize(double xx, double yy)
      {
         // intial Size of Shell / WPF Main window the view LC
         if (mainhost != null)
         {
            mainhost.Width = xx;
            mainhost.Height = yy;
            mainhost_width = xx;
            mainhost_height = yy;
         }
         return;
      }

      /// <summary>
      /// Stores the new origin and passes it to each listed window that implements
      /// ILasalUI.ILasalWindow. Each list entry is cast to a WPF Window in the loop.
      /// </summary>
      public void SetNewPos(double x0, double y0)
      {
         // only dynamic position adapt in Runtime manner
         MainLeft = x0;
         MainTop = y0;
         if (window != null)
         {
            foreach (Window win in window)
            {
               var lwin = win as ILasalUI.ILasalWindow;
               if (lwin != null)
               {
                  lwin.SetNewPos(x0, y0);
               }
            }
         }
         return;
      }

      /// <summary>
      /// window size
      /// </summary>

      public void SetNewSize(double xx, double yy)
      {
         // only dynamic position adapt in Runtime manner
         if (MainWidth <= 0.0) { MainWidth = xx; }
         else { MainWidthFactor = xx / MainWidth; }
         // Width and height follow the same rule. The first call records the reference size and
         // leaves the factor at 1.0; later calls set the factor to the new size divided by that
         // reference. For example, 800 then 1200 gives 1.5. Windows receive the factors, not
         // absolute sizes.
         if (MainHeight <= 0.0) { MainHeight = yy; }
         else { MainHeightFactor = yy / MainHeight; }
         if (window != null)
         {
            foreach (Window win in window)
            {
               var lwin = win as ILasalUI.ILasalWindow;
               if (lwin != null)
               {
                  lwin.SetNewSize(MainWidthFactor, MainHeightFactor);
               }
            }
         }
         return;
      }

      /// <summary>
      /// Collapsing hides windows without ending them, so they stay in the list and keep counting
      /// toward the limit.
      /// </summary>
      public void HideShowWindows(bool visible)  // ugly hack that affects the VovLc Main Panel "Play/Run/Halt"
      {
         if (window != null)
         {
            foreach (Window win in window)
            {
               if (win != null) { win.Visibility = (visible == true) ? Visibility.Visible : Visibility.Collapsed; }
            }
         }
         return;
      }
      #endregion 
   }
}
