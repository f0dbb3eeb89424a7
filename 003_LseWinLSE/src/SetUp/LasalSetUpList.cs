/*
 * Holds the display setup: built with defaults, then filled by ReadFile from an LSE setup record
 * or by an IPC ini reader that receives this object. Read parses the record in a fixed order of
 * reads and skips, and only publishes the softkey setup at the end. Connection info is kept per
 * station in a table of 256 slots that is allocated on first use. The date, time and comma flags
 * are mirrored into project variables: their setters write the variable, and OnInitialized and
 * OnChanged read the values back into the backing fields.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Communication;

namespace LseWin.LSE.SetUp;

/// <summary>
/// LasalSetUp
/// </summary>
internal class LasalSetUpList : ILasalSetUpList
{
	private readonly ILasalProject project;

	/// <summary>
	/// Indexed by station number 0 to 255; it stays null until the first SetConnectionInfo call.
	/// </summary>
	private ILasalConnectionInfo[]? mem_connectioninfo;

	private bool american_date_format;
	private bool american_time_format;
	private bool comma_sign;
	
	/// <summary>
	/// The bubble help presentation list
	/// </summary>
	public ILasalBubbleHelpSetUp BubbleHelp { get; set; }

	/// <summary>
	/// The softkey list
	/// </summary>
	public ILasalSoftkeySetUp Softkey { get; set; }

	public ILasalColorCollection? EditcolorActive { get; set; }
	public ILasalColorCollection? EditcolorActiveChanged { get; set; }
	public ILasalColorCollection? EditcolorGroup { get; set; }
	public IColorSchemeLink? ColorScreenBackground { get; set; }
	public IColorSchemeLink? ColorCursorActiveChanged { get; set; }
	public IColorSchemeLink? ColorCursorActive { get; set; }
	public bool DeleteBackground { get; set; }
	public bool DeleteEventbuffer { get; set; }
	public bool AutomaticSeekFirstInput { get; set; }
	public string? TargetNotice { get; set; }
	public bool EditorIncDec { get; set; }
	public bool HotkeysInMenu { get; set; }
	public bool UseHostname { get; set; }
	public bool WordWrap { get; set; }
	public bool DisableAltEsc { get; set; }
	public bool DisplayPassword { get; set; }
	public uint LoginDelay { get; set; }
	public uint StartPictureNo { get; set; }
	public uint StartWindowNo { get; set; }
	public string? StartObjectName { get; set; }
	public string? DataDrivePath { get; set; }
	public string? InitPicture { get; set; }

	/// <summary>
	///Width of current screen resolution
	/// </summary>
	public double ScreenWidth { get; private set; }

	/// <summary>
	///Height of current screen resolution
	/// </summary>
	public double ScreenHeight { get; private set; }

	/// <summary>
	///Use US dates format
	/// </summary>
	public bool AmericanDateFormat
	{
		get => american_date_format;
		set
		{
			// The cached field is updated even if writing the project variable fails.
			american_date_format = value;
			SetValue(project.UserConfig.AmericanDateFormat!, value);
		}
	}

	/// <summary>
	///Use US time format
	/// </summary>
	public bool AmericanTimeFormat
	{
		get => american_time_format;
		set
		{
			american_time_format = value;
			SetValue(project.UserConfig.AmericanTimeFormat!, value);
		}
	}

	public bool CommaSign
	{
		get => comma_sign;
		set
		{
			comma_sign = value;
			SetValue(project.UserConfig.CommaSign!, value);
		}
	}

	public LasalSetUpList(ILasalProject main, double width, double height)
	{
		project = main;
		ScreenHeight = height;
		ScreenWidth = width;
		DeleteBackground = true;
		DeleteEventbuffer = false;
		AutomaticSeekFirstInput = false;
		// Kept only when the setup record carries no readable length for this text.
		TargetNotice = "Evnofen";
		EditorIncDec = false;
		HotkeysInMenu = false;
		UseHostname = false;
		WordWrap = true;
		DisableAltEsc = false;
		DisplayPassword = false;
		LoginDelay = 0;
		StartPictureNo = 0;
		StartWindowNo = uint.MaxValue;
		StartObjectName = null;
		DataDrivePath = "C:\\MPC\\DATA";
		InitPicture = null;
		mem_connectioninfo = null;
		american_date_format = false;
		american_time_format = false;
		comma_sign = false;
}

	private bool Read(LseFile file)
	{
		// Softkey data is split over two parts of the record, so it is filled by ReadHeight and
		// ReadPart2 before being stored.
		LasalSoftkeySetUp? soft = new LasalSoftkeySetUp();
		BubbleHelp = LasalBubbleHelpSetUp.Create(file);
		EditcolorActive = LasalColorCollection.Create(file);
		EditcolorActiveChanged = LasalColorCollection.Create(file);
		EditcolorGroup = LasalColorCollection.Create(file);
		file.Skip(2);
		file.Skip(1);
		file.Skip(1);
		file.ReadBool08(out var bx);
		DeleteBackground = bx;
		ColorSchemeLink cb = new ColorSchemeLink();
		cb.ReadRGB(file);
		ColorScreenBackground = cb;
		file.Skip(2);
		ColorCursorActive = ColorSchemeLink.Create(file);
		ColorCursorActiveChanged = ColorSchemeLink.Create(file);
		file.Skip(4);
		soft.ReadHeight(file);
		file.ReadBool08(out bx);
		DeleteEventbuffer = bx;
		file.ReadBool08(out bx);
		AutomaticSeekFirstInput = bx;
		file.Skip(7);
		file.Skip(1);
		soft.ReadPart2(file);
		// If the length read fails, the string read is skipped and the constructor default stays.
		if (file.Read16(out ushort ln))
		{
			file.ReadString(out string tn, ln);
			TargetNotice = tn;
		}
		file.Read08(out byte by);
		// Each flag is one bit of a single byte, and bit 0x04 is not used here. For example, 0x19
		// sets EditorIncDec, UseHostname and WordWrap and clears the other three flags.
		EditorIncDec = ((by & 0x01) == 0x01);
		HotkeysInMenu = ((by & 0x02) == 0x02);
		UseHostname = ((by & 0x08) == 0x08);
		WordWrap = ((by & 0x10) == 0x10);
		DisableAltEsc = ((by & 0x20) == 0x20);
		DisplayPassword = ((by & 0x40) == 0x40);
		if (file.CompilerVersion >= 58)
		{
			file.Skip(7 * 4);
		}
		// The file state is returned, so an error set by any earlier read is reported here.
		Softkey = soft;
		return file.GetState();
	}

	/// <summary>
	/// SetConnectionInfo, set at Beginning
	/// </summary>
	public bool SetConnectionInfo(string connection, uint station, bool observe)
	{
		// Stations outside 0 to 255 are rejected with false.
		if (station < 256)
		{
			if (mem_connectioninfo == null)
			{
				mem_connectioninfo = new LasalConnectionInfo[256];
				for (uint fa = 0; fa < 256; fa++)
				{
					mem_connectioninfo[fa] = null!;
				}
			}
			// The connection name is stored upper-cased, and a later call for the same station
			// replaces the earlier entry.
			mem_connectioninfo[station] = new LasalConnectionInfo(station, connection.ToUpper(), observe);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Get ConnectionInfo, to load ESM
	/// </summary>
	public ILasalConnectionInfo? GetConnectionInfo(uint station)
	{
		if (mem_connectioninfo != null && station < mem_connectioninfo.Length)
		{
			return mem_connectioninfo[station];
		}
		return null;
	}

	/// <summary>
	/// Read LSE-File
	/// </summary>
	public bool ReadFile(ref uint filecrc, string dpne)
	{
		LseFile file = new LseFile(project);
		file.OpenLse(dpne);
		// The CRC is taken right after opening and is passed out even if parsing then fails.
		filecrc = file.LseCrc32;
		bool b = Read(file);
		file.Close();
		return b;
	}

	public bool ReadIpcIni(string dpne)
	{
		LasalIpcIni ini = new LasalIpcIni(project);
		bool b = ini.ReadFile(dpne, this);
		return b;
	}

	private bool SetValue(IVarLabel vl, bool val)
	{
		if (vl != null)
		{
			// The flag is stored as 1.0 or 0.0; a null label gives false and writes nothing.
			return project.VariableList.SetValue(vl, val ? 1.0 : 0.0);
		}
		return false;
	}

	private bool GetValue(IVarLabel vl)
	{
		bool v = false;
		if (vl != null)
		{
			// FULLPATH_ARRAY labels are converted before the read. Only a value of exactly 1.0
			// counts as true, so 2.0 or a failed read yields false.
			if (vl.Ima == VarLabelIma.FULLPATH_ARRAY)
			{
				vl.Convert(project);
			}
			if (project.VariableList.GetValue(out double d, vl, true, false))
			{
				v = d == 1.0;
			}
		}
		return v;
	}

	private void UpdateData()
	{
		// Writes the backing fields directly, so reading back does not trigger the setters' writes
		// to the variables.
		american_date_format = GetValue(project.UserConfig.AmericanDateFormat!);
		american_time_format = GetValue(project.UserConfig.AmericanTimeFormat!);
		comma_sign = GetValue(project.UserConfig.CommaSign!);
	}

	public void OnInitialized()
	{
		// Static refresh is switched on only for this initial read and switched off again
		// afterwards.
		project.VariableList.UseStaticRefreshList = true;
		UpdateData();
		project.VariableList.UseStaticRefreshList = false;
	}

	public void OnChanged()
	{
		UpdateData();
	}
}
