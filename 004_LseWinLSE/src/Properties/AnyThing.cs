using LseWin.LSE.Project;

namespace LseWin.LSE.Properties
{
  /// <summary>
  /// Kind of reference stored with a numeric value; values up to 28 name project lists and schemes,
  /// and the V_ values from 29 on take their number from a variable.
  /// </summary>
  public enum AnyThingIma : ushort
  {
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
    COLOR_RGB = 27,
    STATESCHEME_STATE = 28,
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
    /// Ninety numbered text lists follow the VTX and STX lists at consecutive values, V_TEXTLIST090
    /// being 144, so the index of list n can be computed as 54 + n.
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
    V_TEXTLIST090 = 144
  }

  /// <summary>
  /// A value together with its kind; Overload resolves variable-based kinds through the loader.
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

    /// <summary>
    /// Tells whether the reference points to something usable.
    /// </summary>
    bool IsValid();
    int CompareTo(IAnyThing p2);
    bool Overload(uint loader, ILasalProject main);
    IAnyThing DeepCopy();
    /// <summary>
    /// Returns visibility and write protection together; IsVisible gives only the first of them.
    /// </summary>
    void GetStateFlags(out bool visible, out bool writeprotected, ILasalProject main);
    bool IsVisible(ILasalProject main);
  }
}
