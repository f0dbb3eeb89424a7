/*
 * Reads one fixed-layout IO record from an LseFile, keeps its links, colours and scheme data in
 * public fields, and builds the matching CIo object, which receives this instance. Every read or
 * skip advances the file position, so the order of steps in CreateIOInstance follows the record
 * layout exactly. The raw type code from the file is mapped first and may then be refined by a
 * scheme lookup or overridden by virtnameno before the final switch picks the class. Input records
 * carry extra trailing bytes, and objects built from non-input records are marked write-protected.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask;

/// <summary>
/// Raw data of a CIo
/// </summary>
internal class LseRawData
{
	/// <summary>
	/// Return the type of this object for studio programming
	/// </summary>
	private enum RawIoType : byte
	{
		/// <summary>
		/// These are the internal kinds, and their numbers differ from the codes stored in the
		/// file, which ReadRawIoType translates. TextScheme, ImageScheme and ObjectScheme are set
		/// only by the scheme lookup in CreateIOInstance.
		/// </summary>
		Default = 0,
		Numeric = 1,
		NumericHide = 2,
		String = 3,
		StringHide = 4,
		ChkBox = 5,
		RadioBox = 6,
		Bar = 7,
		Date = 8,
		Time = 9,
		Menu = 10,
		TheUrge = 11,
		TextScheme = 12,
		ImageScheme = 13,
		ObjectScheme = 14,
		IpAddress = 15,
		Enum = 16
	};

	public ILasalRoom? room;
	public ILseAttribute? attrib;
	public IChkBitLinkM? chkbit;
	public IStateSchemeLinkM? statescheme;
	public IColorSchemeLinkM? color_background;
	public IColorSchemeLinkM? color_hatch;
	public IColorSchemeLinkM? color_frametl;
	public IColorSchemeLinkM? color_framebr;
	public IColorSchemeLinkM? color_text;
	public IVarLabel? server;
	public ushort summary;
	public string? virtual_object_name;
	public bool lock_overload;
	public byte index_fontscheme;
	public byte frametype;
	public ITheUrge? theurge;
	public ushort fillchar;
	public ILseFunct? funct;
	/// <summary>
	/// Any value below 0xFFFF forces the io type to TheUrge just before the object is built.
	/// </summary>
	public ushort virtnameno;
	/// <summary>
	/// Holds ushort.MaxValue unless the scheme lookup finds a pulldown menu list entry.
	/// </summary>
	public ushort index_menue;
	public ISchemeLink? schemelink;
	public IAnyPara? NewBubbleText;

	/// <summary>
	/// Holds the raw type, which CreateIOInstance can rewrite up to two times.
	/// </summary>
	private RawIoType io_type;

	/// <summary>
	/// Read file, position after this object
	/// </summary>
	private RawIoType ReadRawIoType(out bool tbo, LseFile file)
	{
		// tbo is set only for file code 5; it marks a scheme whose real kind is decided later from
		// the following AnyThing.
		tbo = false;
		if (file.Read16(out ushort o))
		{
			switch (o)
			{
				case 0: return RawIoType.Default;
				case 1: return RawIoType.Numeric;
				case 2: return RawIoType.String;
				case 3: return RawIoType.ChkBox;
				case 5: tbo = true; return RawIoType.Default;
				case 6: return RawIoType.Date;
				case 7: return RawIoType.Time;
				case 8: return RawIoType.Menu;
				case 11: return RawIoType.RadioBox;
				case 12: return RawIoType.NumericHide;
				case 13: return RawIoType.StringHide;
				case 14: return RawIoType.TheUrge;
				case 15: return RawIoType.IpAddress;
				case 16: return RawIoType.Enum;
			}
		}
		// Reached when the read fails or the code is unmapped (4, 9, 10 or above 16). Default then
		// produces no object unless virtnameno overrides it.
		file.SetError(LseFile.ErrorState.FileSyntaxError);
		return RawIoType.Default;
	}

	private CIoBase? MakeTheUrgeIo(ILasalProject main, bool writeprotected)
	{
		// A known UrgeType picks a dedicated class, and 0x8004 and 0x8005 yield null. Any other
		// UrgeType, or a missing theurge, falls back to CIoMyIoIntern.
		if (theurge != null)
		{
			switch (theurge.UrgeType)
			{
				case 0x8000: return new CIoBar(this, main, writeprotected);
				case 0x8001: return new CIoIndicator(this, main, writeprotected);
				case 0x8002: return new CIoTimeAnalog(this, main, writeprotected);
				case 0x8003: return new CIoScale(this, main, writeprotected);
				case 0x8004: return null;
				case 0x8005: return null;
				case 0x8006: return new CIoSlider(this, main, writeprotected);
				case 0xFFFE: return new CIoOszi(this, main, writeprotected);
			}
		}
		return new CIoMyIoIntern(this, main, writeprotected);
	}

	/// <summary>
	/// Read file, load my data, to create CIo
	/// </summary>
	public CIoBase? CreateIOInstance(LseFile file, bool input, ILasalProject main)
	{
		// The five colour links are created up front because their RGB values and their scheme
		// links sit in separate parts of the record. At the end, b1 to b5 become text, background,
		// hatch, top-left frame and bottom-right frame.
		ColorSchemeLinkM? b1 = new ColorSchemeLinkM();
		ColorSchemeLinkM? b2 = new ColorSchemeLinkM();
		ColorSchemeLinkM? b3 = new ColorSchemeLinkM();
		ColorSchemeLinkM? b4 = new ColorSchemeLinkM();
		ColorSchemeLinkM? b5 = new ColorSchemeLinkM();
		chkbit = ChkBitLinkM.Create(file);
		attrib = LseAttribute.Create(file);
		// The order b2, b3, b5, b4, b1 follows the file layout and must not be changed.
		b2.ReadRGB(file);
		b3.ReadRGB(file);
		b5.ReadRGB(file);
		b4.ReadRGB(file);
		b1.ReadRGB(file);
		file.Skip(2);
		room = LasalRoom.Create(file);
		io_type = ReadRawIoType(out var tbo, file);
		server = VarLabel.Create(file);
		file.Read08(out index_fontscheme);
		// Do some magic to get the real io type (Menu/Image/Text/Object scheme)
		index_menue = ushort.MaxValue; schemelink = null;
		// The AnyThing kind decides the real type: string gives TextScheme, letterblock gives
		// ObjectScheme, image gives ImageScheme, and a pulldown menu entry gives Menu with its
		// index. Any other kind flags a syntax error and keeps the current type.
		if (tbo || io_type == RawIoType.Menu)
		{
			IAnyThing? tt = AnyThing.Create(file);
			if (tt!.Ima == AnyThingIma.STRING)
			{
				io_type = RawIoType.TextScheme;
				schemelink = new SchemeLink((ushort)tt.Value, AnyThingIma.STRING, null!);
			}
			else if (tt.Ima == AnyThingIma.LETTERBLOCK)
			{
				io_type = RawIoType.ObjectScheme;
				schemelink = new SchemeLink((ushort)tt.Value, AnyThingIma.LETTERBLOCK, null!);
			}
			else if (tt.Ima == AnyThingIma.IMAGE)
			{
				io_type = RawIoType.ImageScheme;
				schemelink = new SchemeLink((ushort)tt.Value, AnyThingIma.IMAGE, null!);
			}
			else if (tt.Ima == AnyThingIma.LIST_ENTRY_PULLDOWN_MENU)
			{
				io_type = RawIoType.Menu;
				index_menue = (ushort)tt.Value;
			}
			else
			{
				file.SetError(LseFile.ErrorState.FileSyntaxError);
			}
			file.Skip(2);
		}
		else
		{
			file.Skip(6);
		}
		file.Skip(2);
		file.Skip(1);//maschine no
		VarLabel.Create(file);//duty var-name
		file.Read16(out summary);
		virtual_object_name = null;
		file.Read16(out virtnameno);
		file.Skip(2);
		// Scheme links come in a different order from the RGB values above: b3, b2, b4, b5, b1.
		b3.ReadSchemeLink(file);
		b2.ReadSchemeLink(file);
		b4.ReadSchemeLink(file);
		b5.ReadSchemeLink(file);
		b1.ReadSchemeLink(file);
		statescheme = StateSchemeLinkM.Create(file);
		file.Read08(out frametype);
		funct = LseFunct.Create(file);
		file.Read16(out fillchar);
		file.Skip(4);//strln + cursorb + cursorcol
		color_text = b1;
		color_background = b2;
		color_hatch = b3;
		color_frametl = b4;
		color_framebr = b5;
		// Urge data exists in the record only for the TheUrge type, so theurge stays null for
		// every other type.
		theurge = null;
		if (io_type == RawIoType.TheUrge)
		{
			theurge = new CTheUrge(file);
		}
		file.Skip(1);
		file.ReadBool08(out lock_overload);
		if (file.CompilerVersion >= 57)
		{
			NewBubbleText = AnyPara.Create(file);
		}
		// Input records carry five more bytes, and from CompilerVersion 59 on, Enum inputs carry
		// another five.
		if (input)
		{
			file.Skip(2);
			file.Skip(1);
			file.Skip(1);
			file.Skip(1);
			if (file.CompilerVersion >= 59 && io_type == RawIoType.Enum)
			{
				file.Skip(5);
			}
		}
		// For example, virtnameno 3 turns even a String record into TheUrge. Because theurge was
		// not read in that case, MakeTheUrgeIo returns CIoMyIoIntern.
		if (virtnameno < 0xFFFF)
		{
			io_type = RawIoType.TheUrge;
		}
		// The second constructor argument is write protection, which is the inverse of input.
		// Default, Bar and any type without a case here return null.
		switch (io_type)
		{
			case RawIoType.Numeric: return new CIoNumeric(this, false, main, !input);
			case RawIoType.NumericHide: return new CIoNumeric(this, true, main, !input);
			case RawIoType.ChkBox: return new CIoChkBox(this, main, !input);
			case RawIoType.Date: return new CIoDate(this, main, !input);
			case RawIoType.ImageScheme: return new CIoImageScheme(this, main, !input);
			case RawIoType.ObjectScheme: return new CIoObjectScheme(this, main, !input);
			case RawIoType.RadioBox: return new CIoRadioBox(this, main, !input);
			case RawIoType.String: return new CIoString(this, false, main, !input);
			case RawIoType.StringHide: return new CIoString(this, true, main, !input);
			case RawIoType.TextScheme: return new CIoTextScheme(this, main, !input);
			case RawIoType.Time: return new CIoTime(this, main, !input);
			case RawIoType.Menu: return new CIoComboBox(this, main, !input);
			case RawIoType.Enum: return new CIoEnumBox(this, main, !input);
			case RawIoType.TheUrge: return MakeTheUrgeIo(main, !input);
			case RawIoType.IpAddress: return new CIoIpAddress(this, main, !input);
		}
		return null;
	}
}
