/*
 * Defines AnyThingIma, the ushort kind code carried by every IAnyThing, and the IAnyThing contract
 * itself, a kind plus a uint Value. Values 0 to 144 form one consecutive run of list, scheme,
 * screen and text-list kinds. The block 145 to 150, the program-object block 200 to 214 and
 * UNKNOWN at 0xFFFF lie outside that run. Most names after V_TEXTLIST090 are aliases that reuse an
 * earlier value, so several names compare equal, and a switch cannot list two aliases of one value
 * as separate cases.
 */
using LseWin.LSE.Project;

namespace LseWin.LSE.Properties
{
  /// <summary>
  /// The ushort backing limits values to 0 through 65535, so UNKNOWN sits at the largest value the
  /// type allows.
  /// </summary>
  public enum AnyThingIma : ushort
  {
    /// <summary>
    /// DEFAULT is 0, which is what an unassigned AnyThingIma field holds; BASICTABLES and No are
    /// aliases of it.
    /// </summary>
    DEFAULT = 0,
    SERVERLIST = 1,
    ALARMLIST = 2,
    OBJECTLIST = 3,
    MENULIST = 4,
    LANGUAGELIST = 5,
    SETUPLIST = 6,
    IMAGELIST = 7,
    FONTLIST = 8,
    CHKBITLIST = 9,
    FUNCTIONLIST = 10,
    UNITSCHEME = 11,
    TEXTSCHEME = 12,
    IMAGESCHEME = 13,
    COLORSCHEME = 14,
    OBJECTSCHEME = 15,
    FONTSCHEME = 16,
    SCREENSCHEME = 17,
    STATESCHEME = 18,
    SERVERSCHEME = 19,
    COLORPALETTE = 20,
    HOTKEYLIST = 21,
    THEMELIST = 22,
    GLOBALSCREEN = 23,
    SCREEN = 24,
    WINDOW = 25,
    TOUCHEDITOR = 26,
    /// <summary>
    /// COLOR_RGB and STATESCHEME_STATE are result kinds, reached later through aliases such as
    /// IMA_COLORFIELD and Bool.
    /// </summary>
    COLOR_RGB = 27,
    STATESCHEME_STATE = 28,
    /// <summary>
    /// V_ kinds continue the run from 29 without gaps, so their numbers do not follow from the
    /// plain kind of the same name, e.g. V_SERVERLIST is 29 while SERVERLIST is 1.
    /// </summary>
    V_SERVERLIST = 29,
    V_IMAGELIST = 30,
    V_OBJECTLIST = 31,
    V_MENULIST = 32,
    V_UNITLIST = 33,
    V_SCREEN = 34,
    V_SERVERLABEL = 35,
    V_SERVERTEXT1 = 36,
    V_SERVERTEXT2 = 37,
    V_SERVERTEXT3 = 38,
    V_SERVERTEXT4 = 39,
    V_SERVERUNITTEXT = 40,
    V_SERVERTEXT1_OBJNAME = 41,
    V_FUNCTIONLIST = 42,
    V_FONTLIST = 43,
    V_UNITSCHEME = 44,
    V_FONTSCHEME = 45,
    V_TEXTSCHEME = 46,
    V_IMAGESCHEME = 47,
    V_OBJECTSCHEME = 48,
    V_SERVERSCHEME = 49,
    V_SCREENSCHEME = 50,
    V_STATESCHEME = 51,
    V_COLORSCHEME = 52,
    V_PICTURETITLETEXT = 53,
    /// <summary>
    /// The text lists count on from here as 54 plus the list number, with VTX as 0 and STX as 1.
    /// For example, V_TEXTLIST002 = 54 + 2 = 56 and V_TEXTLIST090 = 54 + 90 = 144.
    /// </summary>
    V_TEXTLISTVTX = 54,
    V_TEXTLISTSTX = 55,
    V_TEXTLIST002 = 56,
    V_TEXTLIST003 = 57,
    V_TEXTLIST004 = 58,
    V_TEXTLIST005 = 59,
    V_TEXTLIST006 = 60,
    V_TEXTLIST007 = 61,
    V_TEXTLIST008 = 62,
    V_TEXTLIST009 = 63,
    V_TEXTLIST010 = 64,
    V_TEXTLIST011 = 65,
    V_TEXTLIST012 = 66,
    V_TEXTLIST013 = 67,
    V_TEXTLIST014 = 68,
    V_TEXTLIST015 = 69,
    V_TEXTLIST016 = 70,
    V_TEXTLIST017 = 71,
    V_TEXTLIST018 = 72,
    V_TEXTLIST019 = 73,
    V_TEXTLIST020 = 74,
    V_TEXTLIST021 = 75,
    V_TEXTLIST022 = 76,
    V_TEXTLIST023 = 77,
    V_TEXTLIST024 = 78,
    V_TEXTLIST025 = 79,
    V_TEXTLIST026 = 80,
    V_TEXTLIST027 = 81,
    V_TEXTLIST028 = 82,
    V_TEXTLIST029 = 83,
    V_TEXTLIST030 = 84,
    V_TEXTLIST031 = 85,
    V_TEXTLIST032 = 86,
    V_TEXTLIST033 = 87,
    V_TEXTLIST034 = 88,
    V_TEXTLIST035 = 89,
    V_TEXTLIST036 = 90,
    V_TEXTLIST037 = 91,
    V_TEXTLIST038 = 92,
    V_TEXTLIST039 = 93,
    V_TEXTLIST040 = 94,
    V_TEXTLIST041 = 95,
    V_TEXTLIST042 = 96,
    V_TEXTLIST043 = 97,
    V_TEXTLIST044 = 98,
    V_TEXTLIST045 = 99,
    V_TEXTLIST046 = 100,
    V_TEXTLIST047 = 101,
    V_TEXTLIST048 = 102,
    V_TEXTLIST049 = 103,
    V_TEXTLIST050 = 104,
    V_TEXTLIST051 = 105,
    V_TEXTLIST052 = 106,
    V_TEXTLIST053 = 107,
    V_TEXTLIST054 = 108,
    V_TEXTLIST055 = 109,
    V_TEXTLIST056 = 110,
    V_TEXTLIST057 = 111,
    V_TEXTLIST058 = 112,
    V_TEXTLIST059 = 113,
    V_TEXTLIST060 = 114,
    V_TEXTLIST061 = 115,
    V_TEXTLIST062 = 116,
    V_TEXTLIST063 = 117,
    V_TEXTLIST064 = 118,
    V_TEXTLIST065 = 119,
    V_TEXTLIST066 = 120,
    V_TEXTLIST067 = 121,
    V_TEXTLIST068 = 122,
    V_TEXTLIST069 = 123,
    V_TEXTLIST070 = 124,
    V_TEXTLIST071 = 125,
    V_TEXTLIST072 = 126,
    V_TEXTLIST073 = 127,
    V_TEXTLIST074 = 128,
    V_TEXTLIST075 = 129,
    V_TEXTLIST076 = 130,
    V_TEXTLIST077 = 131,
    V_TEXTLIST078 = 132,
    V_TEXTLIST079 = 133,
    V_TEXTLIST080 = 134,
    V_TEXTLIST081 = 135,
    V_TEXTLIST082 = 136,
    V_TEXTLIST083 = 137,
    V_TEXTLIST084 = 138,
    V_TEXTLIST085 = 139,
    V_TEXTLIST086 = 140,
    V_TEXTLIST087 = 141,
    V_TEXTLIST088 = 142,
    V_TEXTLIST089 = 143,
    V_TEXTLIST090 = 144,

    // Names the runtime uses for the kinds above. A kind read from a file as code 1000 + n is
    // BASICTABLES + n, that is kind n of the list above.
    BASICTABLES = DEFAULT,
    No = DEFAULT,

    // Project list entries (LasalProjectEntry, codes 1..26 of AnyThing.Read_PROJECTENTRY) and the
    // names the loader (LasalProject.ReadFile) and the project list look them up by.
    CLASS = SERVERLIST,
    /// <summary>
    /// Every list kind here gets at least two aliases, a short name and an IMA_ name, both
    /// compiling to the same value. For example, CLASS, IMA_VARCONFIG and SERVERLIST are all 1.
    /// </summary>
    IMA_VARCONFIG = SERVERLIST,
    LINK = ALARMLIST,
    IMA_ALARMLIST = ALARMLIST,
    IMA_OBJECT = OBJECTLIST,
    CLASSIN = MENULIST,
    IMA_POPUPMENULIST = MENULIST,
    VARPAR = LANGUAGELIST,
    IMA_LANGUAGECONTENT = LANGUAGELIST,
    EVE_PAR = SETUPLIST,
    IMA_SETUP = SETUPLIST,
    CLASSTRIG = IMAGELIST,
    IMA_IMAGE = IMAGELIST,
    VARTRIG = FONTLIST,
    IMA_SOFTFONTLIST = FONTLIST,
    EVENTTRIG = CHKBITLIST,
    IMA_CHKBITSEQUENCELIST = CHKBITLIST,
    CLASSOUT = FUNCTIONLIST,
    IMA_FUNCTIONLIST = FUNCTIONLIST,
    CLASST = UNITSCHEME,
    IMA_UNITSCHEME = UNITSCHEME,
    CLASSTT = TEXTSCHEME,
    IMA_TEXTSCHEME = TEXTSCHEME,
    CLASSDT = IMAGESCHEME,
    IMA_IMAGESCHEME = IMAGESCHEME,
    CLASSST = COLORSCHEME,
    IMA_COLORSCHEME = COLORSCHEME,
    CLASSTST = OBJECTSCHEME,
    IMA_OBJECTSCHEME = OBJECTSCHEME,
    CLASSDST = FONTSCHEME,
    IMA_SCHRIFTSCHEME = FONTSCHEME,
    CLASSPT = SCREENSCHEME,
    IMA_BILDSCHEME = SCREENSCHEME,
    CLASSPST = STATESCHEME,
    IMA_STATESCHEME = STATESCHEME,
    CLASSDP = SERVERSCHEME,
    IMA_SERVERSCHEME = SERVERSCHEME,
    EVENTST = COLORPALETTE,
    IMA_COLORTAB = COLORPALETTE,
    VARST = HOTKEYLIST,
    IMA_HOTKEYLIST = HOTKEYLIST,
    COND = THEMELIST,
    IMA_TOUCHEDITORTHEMELST = THEMELIST,
    EVEOCC = GLOBALSCREEN,
    IMA_GLOBALPICTURE = GLOBALSCREEN,
    CLASSLIN = SCREEN,
    IMA_PICTURE = SCREEN,
    /// <summary>
    /// SCREEN carries four aliases here. PRJ_Vis and PRJ_Lse match the names in the AccessWhoAmI
    /// summary, where P_VISU equals Screen and P_PROG equals Window.
    /// </summary>
    LIST_ENTRY_VISU_PIC = SCREEN,
    PRJ_Vis = SCREEN,
    CLASSTLIN = WINDOW,
    IMA_WINDOW = WINDOW,
    PRJ_Lse = WINDOW,
    CONDIT = TOUCHEDITOR,
    IMA_TOUCHEDITOR = TOUCHEDITOR,

    // Scheme kinds (SchemeLink, LasalSchemeService, LasalProject.CallScheme).
    UnitScheme = UNITSCHEME,
    /// <summary>
    /// Each scheme kind from 11 to 19 has a CamelCase name and an IMA_SCHEME… name, and some have a
    /// further name such as STRING, IMAGE or LETTERBLOCK.
    /// </summary>
    IMA_SCHEMEUNIT = UNITSCHEME,
    TextScheme = TEXTSCHEME,
    IMA_SCHEMETEXT = TEXTSCHEME,
    STRING = TEXTSCHEME,
    ImageScheme = IMAGESCHEME,
    IMA_SCHEMEIMAGE = IMAGESCHEME,
    IMAGE = IMAGESCHEME,
    ColorScheme = COLORSCHEME,
    IDENT_COLOR_SCHEME = COLORSCHEME,
    ObjectScheme = OBJECTSCHEME,
    IMA_SCHEMEOBJECT = OBJECTSCHEME,
    LETTERBLOCK = OBJECTSCHEME,
    FontScheme = FONTSCHEME,
    IMA_SCHEMEFONT = FONTSCHEME,
    ScreenScheme = SCREENSCHEME,
    IMA_SCHEMEBILD = SCREENSCHEME,
    StateScheme = STATESCHEME,
    /// <summary>
    /// TimeScheme and StateScheme share 18, so no test on the kind can tell them apart.
    /// </summary>
    TimeScheme = STATESCHEME,
    IMA_SCHEMESTATE = STATESCHEME,
    ServerScheme = SERVERSCHEME,
    IMA_SCHEMESERVER = SERVERSCHEME,

    // Results of scheme lines: the kind a scheme list is read with (LasalProject.ReadFile) and the
    // kind its users test the result for.
    IMA_SERVER = SERVERLIST,
    /// <summary>
    /// Result names reuse list values, so a result kind equals the list kind of the same number,
    /// e.g. IMA_SERVER and EVE_OCC equal SERVERLIST (1).
    /// </summary>
    EVE_OCC = SERVERLIST,
    IMA_OBJECTFIELD = OBJECTLIST,
    IObject = OBJECTLIST,
    PObject = OBJECTLIST,
    Picturemask = OBJECTLIST,
    LIST_ENTRY_PULLDOWN_MENU = MENULIST,
    IMA_IMAGEFIELD = IMAGELIST,
    IImage = IMAGELIST,
    AnyImage = IMAGELIST,
    /// <summary>
    /// Image (7) and IMAGE (13) differ only in letter case yet name different values, because C#
    /// names are case-sensitive.
    /// </summary>
    Image = IMAGELIST,
    IMA_SOFTFONT = FONTLIST,
    IFont = FONTLIST,
    IMMEDIATE_FONT = FONTLIST,
    FUNC_SCHEME_TEXT = TEXTSCHEME,
    IMA_BILD = SCREEN,
    /// <summary>
    /// KeyFloor is SCREEN (24), the same value as IMA_BILD.
    /// </summary>
    KeyFloor = SCREEN,
    IMA_COLORFIELD = COLOR_RGB,
    IMMEDIATE_COLOR = COLOR_RGB,
    IMA_STATEFIELD = STATESCHEME_STATE,
    /// <summary>
    /// Bool and ACCESS_LEVELID both equal STATESCHEME_STATE (28).
    /// </summary>
    Bool = STATESCHEME_STATE,
    ACCESS_LEVELID = STATESCHEME_STATE,

    // Texts (LasalTextPool): server texts through the variable list, the others from the text
    // lists of the language.
    VAR_LABEL = V_SERVERLABEL,
    /// <summary>
    /// The text aliases map onto the V_ server-text and text-list kinds, e.g. Svar and TextInVar
    /// are both 54.
    /// </summary>
    BIT_LABEL = V_SERVERTEXT1,
    LONG_LABEL = V_SERVERTEXT2,
    OBJTEXT_LABEL = V_SERVERTEXT3,
    DATATEXT_LABEL = V_SERVERTEXT4,
    UNIT_LABEL = V_SERVERUNITTEXT,
    ALLBIT_LABEL = V_SERVERTEXT1_OBJNAME,
    Textlabel = V_PICTURETITLETEXT,
    Svar = V_TEXTLISTVTX,
    TextInVar = V_TEXTLISTVTX,

    // Kinds of their own.
    LIMAID_UNIT_INDEX = 145,
    IMA_UNITTXT = LIMAID_UNIT_INDEX,
    CONST_VALUE = 146,
    BYTE_CONST = 147,
    TextWeekDays = 148,
    BmpRelay = 149,
    Ima_KEY_ESC = 150,

    // Kinds of program objects (AnyThing.MakeOutOfAnything, codes 2..15 below 1000).
    O_VAR = 200,
    O_OUTPUT = 201,
    O_INPUT = 202,
    O_DYNPAR = 203,
    O_VARPAR = 204,
    O_VARST = 205,
    O_CONPAR = 206,
    O_INTRIG = 207,
    O_EVTRIG = 208,
    O_IO = 209,
    O_CLASS = 210,
    TASK = 211,
    O_HWUNIT = 212,
    SUBLOADER = 213,
    O_COND = 214,

    /// <summary>
    /// No kind; sorts after all others.
    /// </summary>
    UNKNOWN = 0xFFFF
  }

  /// <summary>
  /// A kind and a number, with a validity test, ordering against another IAnyThing, an Overload by
  /// loader number against a project, a deep copy and visibility queries. ITheUrge.Overload and
  /// IAnyPara.Overload use the same parameter list.
  /// </summary>
  public interface IAnyThing
  {
    AnyThingIma Ima
    {
      get;
      set;
    }

    uint Value
    {
      get;
      set;
    }

    bool IsValid();
    int CompareTo(IAnyThing p2);
    bool Overload(uint loader, ILasalProject main);
    IAnyThing DeepCopy();
    /// <summary>
    /// Visibility and write protection come back together through out parameters. IsVisible takes
    /// the same project and returns a single bool.
    /// </summary>
    void GetStateFlags(out bool visible, out bool writeprotected, ILasalProject main);
    bool IsVisible(ILasalProject main);
  }
}
