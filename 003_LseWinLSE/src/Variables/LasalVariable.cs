/*
 * Models one visualisation variable of a project. Read fills it from the project file, and
 * MakeLasalID decides whether it lives locally or on a remote station. PrepaireData or AddRefList
 * then attaches the cached result that later reads and writes share. GetValue, GetString, SetValue
 * and SetString use that cache under a lock on the instance and fall back to server reads and
 * writes through project.Connection. ConvertToVisData and ConvertToPlcData turn raw 32-bit PLC
 * words into doubles and back, according to vartype, Format and BitOffset. Sub-elements have no
 * server address of their own; they read and patch bits of their parent scope variable through
 * project.VariableList.
 */
using System;
using System.Text;

using LseWin.LSE.Project;
using LseWin.LSE.Units;
using LseWin.LSE.Schemes;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;

using OnlineEvnofen;
using OnlineEvnofen.Lasal32;

namespace LseWin.LSE.Variables
{
	/*********************** Class LasalVariable **********************/

	public class LasalVariable : ILasalVariable, IListMember, IDisposable
	{
		/******************************** LETS DEFINE DEFAULTS ***********************************/
		public const uint DefaultVarNo = 0xFFFFFFFF;                          // Defaultvariable
		// typenumbers in the hlb-file
		private const ushort SIZE_BYTE    = 0;
		/// <summary>
		/// These codes do two jobs. Read uses them on the low six bits of the type word to choose a
		/// VarType. The limit, conversion and mask methods compare them with Format.
		/// </summary>
		private const ushort SIZE_WORD    = 1;
		private const ushort SIZE_DWORD   = 2;
		private const ushort SIZE_UBYTE   = 3;
		private const ushort SIZE_UWORD   = 4;
		private const ushort SIZE_UDWORD  = 5;
		private const ushort SIZE_HBYTE   = 6;
		private const ushort SIZE_HWORD   = 7;
		private const ushort SIZE_HDWORD  = 8;
		private const ushort SIZE_BBYTE   = 9;
		private const ushort SIZE_BWORD   = 10;
		private const ushort SIZE_BDWORD  = 11;
		private const ushort SIZE_REAL    = 12;
		// more typenumbers in the hlb-file
		public const uint Time_HHMM      = 0;
		public const uint Time_HHMMSS    = 1;
		public const uint Time_MMSS      = 2;
		public const uint Date_DDMM      = 0;
		public const uint Date_DDMMYY    = 1;
		public const uint Date_WWDDMM    = 2;
		public const uint Date_WWDDMMYY  = 3;
		public const uint Date_DDMMYYYY  = 4;
		public const uint Date_WWDDMMYYYY= 5;
		public const uint Date_YYYYMMDD  = 6;
		public const uint Date_YYMMDD    = 7;
		public const uint Date_YYMM      = 8;
		// typBits in the hlb-file
		public const uint ToolCatBit     = 0x00000001;
		/// <summary>
		/// Bit 31 of Statistic_Group marks a radio-button group for PBIT sub-elements. SetValue
		/// also uses the same bit value as the "set" flag in single-bit and B-format server writes.
		/// </summary>
		private const uint StatisticGroup_RadioBit = 0x0000000080000000; // combination of radiobutton bits in a variable
		/// <summary>
		/// Bit 30 of Statistic_Group. IsLocalRetentive tests it and SetRetentive sets it.
		/// </summary>
		private const uint StatisticGroup_Retentive = 0x0000000040000000;

		/// <summary>
		/// Fallback for LeadingZero, used when the variable's unit leaves the setting UNKNOWN. Read
		/// fills it from bit 0x40 of a flags byte.
		/// </summary>
		private bool leadingzero;
		private bool killed;
		/// <summary>
		/// Number of the variable whose value holds this one's bits when SubElement is set.
		/// GetStateFlagsSub also compares it with DefaultVarNo before consulting it.
		/// </summary>
		private uint scope;
		private VarType vartype;
		private IVarLabel limit_lo;
		private IVarLabel limit_hi;
		/// <summary>
		/// Zero means not yet computed; the Crc64 getter fills it on first use.
		/// </summary>
		private ulong _Crc64;
		private uint[] childs;
		/// <summary>
		/// Server addressing for the variable. MakeLasalID or SetLasalId set it, and
		/// IsLocal/IsValid on it choose between the local and the remote paths.
		/// </summary>
		private SRLVarInfo lasalid;
		/// <summary>
		/// Cached value and validity shared with the refresh list. For sub-elements AddRefList
		/// replaces it with the parent scope's result object.
		/// </summary>
		private ILasalVariableResult result;
		private ILasalProject project;
		/// <summary>
		/// Set once the variable has a live result, either locally through PrepaireData or through
		/// a successful AddRefList. While it is set, AddRefList does nothing; DeleteRefreshList
		/// clears it.
		/// </summary>
		private bool actualized;

		/********************************************************************************************/
		public byte[] Label { get; set;}
		public uint Station { get; private set; }
		public uint Classid { get; private set; }
		public ushort Format { get; set; }
		public bool LeadingZero
		{
			get 
			{
				// A unit's own leading-zero setting wins over the stored flag unless the unit
				// reports UNKNOWN or no unit resolves.
				ILasalUnit u = GetUnit(null);
				if (u != null)
				{
					LasalUnit lu = u as LasalUnit;

					if (lu != null && lu.LeadingZero != DefTrueFalse.UNKNOWN)
						return (lu.LeadingZero == DefTrueFalse.TRUE) ? true : false;
				}

				return leadingzero;
			}
			
			set
			{ 
				leadingzero  = value;
			}
		}

		public bool Killed
		{
			get 
			{
				return killed;
			}
			
			set
			{ 
				killed  = value;
			}
		}
		
		public uint Scope
		{
			get 
			{ 
				return scope; 
			}
			
			set
			{ 
				scope  = value; 
			}
		}

		public VarType Vartype
		{
			get 
			{
				return vartype;
			}
		}
	
		public bool IsFloat
		{
			get
			{
				// Format 12 is SIZE_REAL, so only an INTEGER-typed variable stored as an IEEE
				// single counts as float.
				if (vartype != VarType.INTEGER || Format != 12)
					return false;

				return true;
			}
		}

		public IVarLabel LoLimit
		{
			get { return limit_lo; }
			set { limit_lo = value; }
		}

		public IVarLabel HiLimit
		{
			get { return limit_hi; }
			set { limit_hi = value; }
		}
	
		public int Crc32 { get; set; }
		public ulong Crc64 
		{
			get
			{
				// Computed lazily from the station and the label held in the variable list,
				// because the label comes from project.VariableList and not from this object. The
				// constructor and the copy constructor both start from 0.
				if (_Crc64 == 0)
					_Crc64 = LasalUtils.StrCrc64(Station, GetLabelOfMember());

				return _Crc64;
			}

			private set
			{
				 _Crc64 = value;
			}
		}
	
		/// <summary>
		/// The four index properties are set to 0xFFFF by the constructor. GetStateFlagsSub reads
		/// 0xFFFF as "no state scheme", and Read forces the unit indices to it for types other than
		/// INTEGER and BIT.
		/// </summary>
		public ushort IndexStatescheme { get; set; }
		public ushort IndexUnit { get; set; }
		public ushort IndexUnitscheme { get; set; }
		public ushort IndexMenu { get; set; }
		public bool SubElement { get; set; }
		public ushort BitOffset { get; set; }
		public uint IndexHostname { get; set; }
		public IAnyPara Text1 { get; set; }
		public IAnyPara Text2 { get; set; }
		public IAnyPara Text3 { get; set; }
		public IAnyPara Text4 { get; set; }
		public ushort Accessno { get; set; }
		public ushort UserConfig { get; set; }
		public IChkBitLinkM ChkBit { get; set; }
		public ILinkVl[] MemLinkvl { get; set; }
		public byte Physic { get; set; }
		public uint Reftime { get; set; }
		public uint Statistic_Group { get; set; }
		public uint Statistic_Parameter { get; set; }
		public bool VarGlobal { get; set; }
		public uint[] Childs
		{ 
			get { return childs; }
			set { childs = value; }
		}

		/// <summary>
		/// Grows the array by exactly one slot per call and copies the old entries. For example,
		/// [5, 7] plus 9 gives [5, 7, 9]. Duplicates are kept.
		/// </summary>
		public void AddChild(uint varno)
		{
			if (childs == null)
			{
				childs = new uint[1];
			}
			else
			{
				uint[] temp = new uint[childs.Length + 1];
				childs.CopyTo(temp, 0);
				childs = temp;
			}

			childs[childs.Length - 1] = varno;
		}
		
		public bool OnlyAscii { get; set; }
		public ILasalProject Project 
		{ 
			get { return project; }
		}

		public int GetCrcOfMember()
		{
			return Crc32;
		}

		/// <summary>
		/// The label text is looked up in the project's variable list instead of being decoded from
		/// the Label bytes.
		/// </summary>
		public string GetLabelOfMember()
		{
			string labelstring;
			project.VariableList.GetLabel(out labelstring, (ILasalVariable)this);
			return labelstring;
		}
		
		public void SetLabelOfMember(string name)
		{
		}

		public void Dispose()
		{
		}
		
		/***********************************************************************************************/
		// Constructors
		/***********************************************************************************************/

		public LasalVariable(ILasalProject main) : base()
		{
			killed = false;
			project = main;
			vartype = VarType.INVALID;
			Label = null;
			limit_hi = null;
			limit_lo = null;
			Statistic_Group = 0;
			Statistic_Parameter = 0;
			VarGlobal = false;
			SubElement = false;
			BitOffset = 0;
			Text1 = null;
			Text2 = null;
			Text3 = null;
			Text4 = null;
			MemLinkvl = null;
			OnlyAscii = false;
			leadingzero = false;
			Crc64 = 0;
			IndexUnitscheme = 0xFFFF;
			IndexUnit = 0xFFFF;
			IndexStatescheme = 0xFFFF;
			IndexMenu = 0xFFFF;
			IndexHostname = DefaultVarNo;
			// --- INVALID
			lasalid = new SRLVarInfo();
			actualized = false;
			childs = null;
		}

		/***********************************************************************************************/
		// Copy - Constructor
		/***********************************************************************************************/
		public LasalVariable(LasalVariable src) :
			this(src.Project)
		{
			// --- Copyconstructor
			Scope		= src.Scope;
			Station		= src.Station;

			vartype		= src.vartype;
			Classid		= src.Classid;
			Format		= src.Format;
			leadingzero	= src.leadingzero;

			// Limits, texts, the check bit and every link entry are deep-copied, so editing the
			// copy cannot alter the source's objects.
			if (src.LoLimit != null)
				LoLimit = src.LoLimit.DeepCopy();

			if (src.HiLimit != null)
				HiLimit = src.HiLimit.DeepCopy();

			Crc32		= src.Crc32;
			IndexStatescheme = src.IndexStatescheme;
			IndexUnit	= src.IndexUnit;
			IndexUnitscheme = src.IndexUnitscheme;
			IndexMenu	= src.IndexMenu;
			BitOffset	= src.BitOffset;
			IndexHostname = src.IndexHostname;
			Accessno	= src.Accessno;
			UserConfig	= src.UserConfig;
			Physic		= src.Physic;
			Reftime		= src.Reftime;
			Statistic_Group = src.Statistic_Group;
			Statistic_Parameter = src.Statistic_Parameter;
			SubElement  = src.SubElement;
			VarGlobal   = src.VarGlobal;
			OnlyAscii   = src.OnlyAscii; 

			if (src.Text1 != null)
				Text1 = src.Text1.DeepCopy();

			if (src.Text2 != null)
				Text2 = src.Text2.DeepCopy();
			
			if (src.Text3 != null)
				Text3 = src.Text3.DeepCopy();
			
			if (src.Text4 != null)
				Text4 = src.Text4.DeepCopy();
			
			if (src.ChkBit != null)
				ChkBit = src.ChkBit.DeepCopy();

			if (src.MemLinkvl != null) 
			{
				MemLinkvl = new ILinkVl[src.MemLinkvl.Length];
				for (uint i=0; i < src.MemLinkvl.Length; i++)
				{
					MemLinkvl[i] = src.MemLinkvl[i].DeepCopy();
				}
			}

			// Cloning the byte array keeps the two labels independent.
			Label = (byte[]) src.Label.Clone();
		} // LasalVariable(LasalVariable)

		public ILasalVariable DeepCopy()
		{
			return new LasalVariable(this);
		} // DeepCopy()

		/***********************************************************************************************/
		// This function reads a variable from the project file
		/***********************************************************************************************/
		public bool Read(ref LseFile file)
		{
			ushort value16;
			uint value32;
			int i;

			// Only the first read's success decides whether parsing happens. Later reads are not
			// checked one by one; the final file.GetState() reports the outcome.
			if (file.Read16(out value16))
			{
				// TYPE
				switch (value16 & 0x003f)
				{
					case SIZE_BYTE:
						vartype = VarType.INTEGER;
						break;
					case SIZE_WORD:
						vartype = VarType.HEX;
						break;
					case SIZE_DWORD:
						vartype = VarType.TIME;
						break;
					case SIZE_UBYTE:
						vartype = VarType.DATE;
						break;
					case SIZE_UDWORD:
						vartype = VarType.PBIT;
						SubElement = true;
						break;
					case SIZE_HWORD:
						vartype = VarType.UINTEGER;
						break;
					case SIZE_BBYTE:
						vartype = VarType.BIT;
						break;
					case SIZE_BDWORD:
						vartype = VarType.SCOPE;
						break;
					case 0x000d:
						vartype = VarType.PSCOPE;
						break;
					case 0x000e:
						vartype = VarType.PARCOMMAND1;
						break;
					case 0x000f:
						vartype = VarType.PARCOMMAND2;
						break;
					default:
						vartype = VarType.INVALID;
						break;
				}

				// i becomes the multiplier applied to the BitOffset byte further down. With flag
				// 0x40 a stored offset of 3 becomes bit 24, otherwise it stays 3.
				i = 1;
				if ((value16 & 0x0040) == 0x0040)
				{
					SubElement = true;
					i = 8;
				}

				// The global flag is tested after the sub-element flag and undoes it, including
				// the SubElement set by the SIZE_UDWORD case.
				if ((value16 & 0x0080) == 0x0080)
				{
					SubElement = false;
					VarGlobal = true;
				}

				// Classid
				file.Read32(out value32);
				Classid = value32;

				// Dual byte (Low/High):
				byte bytevalue;
				uint uLimit_Low = 0;
				uint uLimit_High = 0;

				// A nibble-coded byte says which limits follow. A nonzero low nibble means a
				// low-limit dword comes next, and a nonzero high nibble means a high-limit dword.
				// For example, 0x21 reads two dwords, with nibble values 1 and 2 passed to
				// VarLabel.
				file.Read08(out bytevalue);

				if ((bytevalue & 0x0F) != 0)
				{
					file.Read32(out uLimit_Low);
					// The dword is reinterpreted as a signed 32-bit value, so 0xFFFFFFFF becomes
					// -1.0.
					limit_lo = new VarLabel((ushort)(bytevalue & 0x0F), (double)(int)uLimit_Low);
				}		
					

				if ((bytevalue & 0xF0) != 0)
				{
					file.Read32(out uLimit_High);
					limit_hi = new VarLabel((ushort)((bytevalue & 0xF0) >> 4), (double)(int)uLimit_High);
				}		
					

				// RESTLICHE DATEN
				file.Read16(out value16);
				UserConfig = value16;

				file.Read16(out value16);
				Accessno = value16;

				file.Read16(out value16);
				Format = value16;

				byte byteValue;
				file.Read08(out byteValue);
				Station = byteValue;
				// These three types have their station byte replaced by DefaultVarNo. MakeLasalID
				// treats them as local before looking at Station.
				if (vartype == VarType.PSCOPE || vartype == VarType.BIT || vartype == VarType.PARCOMMAND2)	// PScope/Bit/ParCommand2
					Station = DefaultVarNo;

				file.Read08(out byteValue);
				// This byte means the OnlyAscii flag for HEX variables and the bit offset for
				// every other type.
				if (vartype == VarType.HEX)
					OnlyAscii = byteValue != 0 ? true : false;
				else
				{
					BitOffset = byteValue;
					if (SubElement)
						BitOffset *= (ushort)i;
				}

				file.Read16(out value16);
				IndexUnit = value16;

				file.Read32(out value32);
				Statistic_Group = value32;

				file.Read08(out bytevalue);
				leadingzero = ((bytevalue & 0x0040) == 0x0040) ? true : false;

				// The stored word is mapped onto five fixed Reftime values by threshold. For
				// example, 30 gives 53 and 600 gives 109.
				file.Read16(out value16);
				if (value16 <= 10)
					Reftime = 11;
				else if (value16 <= 50)
					Reftime = 53;
				else if (value16 <= 100)
					Reftime = 103;
				else if (value16 <= 500)
					Reftime = 503;
				else 
					Reftime = 109;

				Text1 = AnyPara.Create(file);
				Text2 = AnyPara.Create(file);
				Text3 = AnyPara.Create(file);
				Text4 = AnyPara.Create(file);

				file.Read16(out value16);
				IndexUnitscheme = value16;

				file.Read32(out value32);
				Statistic_Parameter = value32;

				file.Read16(out value16);
				IndexStatescheme = value16;

				file.Read32(out value32);
				Crc32 = (int)value32;

				file.Read16(out value16);
				IndexMenu = value16;

				ChkBit = ChkBitLinkM.Create(file);

				file.Read16(out value16);
				// A count word followed by that many link records. A count of 0 leaves an empty
				// array, not null.
				ILinkVl[] memlinkvl = new ILinkVl[value16];
				for (i=0; i < value16; i++)
				{
					LinkVl link = new LinkVl();
					link.Read(ref file);
					memlinkvl[i] = link;
				}
				MemLinkvl = memlinkvl;

				file.Read08(out byteValue);
				Physic = byteValue;

				file.Read32(out value32);
				IndexHostname = value32;

				// Newer files carry an extra dword here. It is read only to keep the file position
				// aligned and is then discarded.
				if (file.CompilerVersion >= 60)                      // RealTimeCounter
					file.Read32(out value32);

				// Only INTEGER and BIT variables keep unit and unit-scheme indices. All others are
				// reset to 0xFFFF, so they resolve no unit from these fields.
				if (vartype != VarType.INTEGER && vartype != VarType.BIT)
				{
					IndexUnitscheme = 0xFFFF;
					IndexUnit = 0xFFFF;
				}
			}

			return file.GetState();
		} // Read(file)

		/********************************************************************/

		private void SetDataChanged()
		{
			if (project != null)
				project.VariableList.DataChanged = true;
		} // SetDataChanged()

		/// <summary>
		/// Sub-elements return true without touching lasalid because they are reached through their
		/// scope variable. Non-local SCOPE variables return false. Any other remote variable
		/// depends on GetVarInfo filling lasalid from the name.
		/// </summary>
		public bool MakeLasalID(byte[] name)
		{
			// --- PScope-/Bit-Variablen haben hier invalide Stationsadressen, darum vorher abfangen!
			if (vartype == VarType.PSCOPE || vartype == VarType.BIT || vartype == VarType.PARCOMMAND2) // PScope/Bit/ParCommand2
			{
				lasalid.SetLocal();
				return true;
			}

			if (!SubElement)
			{
				// --- Variablen auf dem gleichen Rechner
				if (project.Connection.IsLocal(Station))
				{
					lasalid.SetLocal();
					return true;
				}

				// --- Scope - Variablen haben hier invalide Stationsadressen
				if (vartype == VarType.SCOPE) // Scope
					return false;

				// --- andere Variablen
				if (!project.Connection.GetVarInfo(Station, out lasalid, name))
					return false;
			}			

			return true;
		} // MakeLasalID(name)

		/// <summary>
		/// Creates the cache only for local, non-sub-element variables that have none yet, so
		/// repeated calls return the same object. For BIT and PARCOMMAND2 the start value is the
		/// low limit's constant, or nothing when no low limit exists.
		/// </summary>
		public ILasalVariableResult PrepaireData()
		{
			if (lasalid.IsLocal() && !SubElement && result == null)
			{
				result = new LasalVariableResult();
				if (vartype == VarType.PSCOPE)
					result.SetValue(0);
				else if (vartype == VarType.BIT || vartype == VarType.PARCOMMAND2)
				{
					if (limit_lo != null)
						result.SetValue(limit_lo.Value);
				}
				else if (vartype == VarType.HEX)
				{
					result.SetString((string)null);
				}
				else
					result.SetValue(0);
				
				// Marking it actualized stops a later AddRefList from trying to register this
				// local variable with a server.
				actualized = true;
				SetDataChanged();
			}

			return result;
		} // PrepaireData()

		/// <summary>
		/// A local variable is retentive when it is one of five types and has bit 30 set in
		/// Statistic_Group. A non-local PSCOPE is reported retentive whenever the project's VoV
		/// flag is set.
		/// </summary>
		public bool IsLocalRetentive()
		{	
			if (lasalid.IsLocal())
			{
				if (vartype == VarType.INTEGER ||
					vartype == VarType.HEX     || 
					vartype == VarType.DATE    ||
					vartype == VarType.TIME    || 
					vartype == VarType.PSCOPE  )
				{
					if ((Statistic_Group & StatisticGroup_Retentive) != 0)
						return true;
				}
			}
			else if (vartype == VarType.PSCOPE && project.VoV)
			{
				return true;
			}

			return false;
		} // IsLocalRetentive()

		/// <summary>
		/// Returns true for any local variable. The retentive bit is set only for the five storable
		/// types, and other types get true without it.
		/// </summary>
		public bool SetRetentive()
		{	
			if (lasalid.IsLocal())
			{
				if (vartype == VarType.INTEGER ||
					vartype == VarType.HEX     || 
					vartype == VarType.DATE    ||
					vartype == VarType.TIME    ||
					vartype == VarType.PSCOPE  )
				{
					Statistic_Group |= StatisticGroup_Retentive;
				}
				return true;
			}
			return false;
		} // SetRetentive()

		/// <summary>
		/// Applies a raw server word to the cache and returns whether it was converted and stored.
		/// With no result object it returns false and changes nothing.
		/// </summary>
		public bool CallbackDataChange(uint newdata)
		{
			bool b = false;
			double newval;
			double oldval;

			lock (this)
			{
				if (result != null && ConvertToVisData(out newval, newdata))
				{
					if (!IsTypeString())
					{
						oldval = result.GetValue();
						result.SetValue(newval);
						if (newval != oldval)
							SetDataChanged();
					}
					else
					{
						// String variables carry a change counter rather than text here. oldval is
						// set to differ from newval, so SetDataChanged runs on these updates.
						oldval = newval - 1;
						result.SetValue(newval);
						if (newval != oldval)
							SetDataChanged();
					}
					b = true;
				}
			}
			return b;
		} // CallbackDataChange(newdata)

		public bool IsTypeString()
		{
			return vartype == VarType.HEX ? true : false;
		} // IsTypeString()

		/// <summary>
		/// The numeric types are the ones SetValue and GetValue accept. HEX, SCOPE and INVALID fall
		/// through to false.
		/// </summary>
		public bool IsTypeNumeric()
		{
			switch (vartype)
			{
				case VarType.INTEGER:	    // numeric
				case VarType.DATE:          // numeric
				case VarType.TIME:          // numeric
				case VarType.UINTEGER:      // numeric
				case VarType.BIT:           // numeric
				case VarType.PSCOPE:        // numeric
				case VarType.PBIT:		    // numeric
				case VarType.PARCOMMAND1:	// numeric
				case VarType.PARCOMMAND2:	// numeric
					return true;

				default: 
					return false;
			}
		} // IsTypeNumeric()

		/// <summary>
		/// BIT and PARCOMMAND2 count as numeric but are also listed here, so SetValue refuses them.
		/// </summary>
		private bool IsTypeWriteprotected()
		{
			switch (vartype)
			{
				case VarType.INVALID:     // protected
				case VarType.BIT:         // protected
				case VarType.SCOPE:       // protected
				case VarType.PARCOMMAND2: // protected
					return true;

				default: 
					return false;
			}
 		} // IsTypeWriteprotected
		

		/// <summary>
		/// Resolves the configured limit labels through the variable list, so a limit can come from
		/// another variable's current value. A missing label leaves that side at double.MinValue or
		/// double.MaxValue. A failed lookup makes the result false and leaves that side at the same
		/// extreme.
		/// </summary>
		private bool GetLifeLimit(out double lolim, out double hilim)
		{
			bool b = true;

			lolim = double.MinValue;
			hilim = double.MaxValue;

			if (limit_lo != null)
			{
				double val;
				if (project.VariableList.GetValue(out val, limit_lo, true, false))
					lolim = val;
				else
					b = false;
			}

			if (limit_hi != null)
			{
				double val;
				if (project.VariableList.GetValue(out val, limit_hi, true, false))
					hilim = val;
				else
					b = false;
			}

			return b;
		} // GetLifeLimit(lolim, hilim)

		public virtual void GetDefaultLimit(out double lolim, out double hilim)
		{
			// --- inital values in the unit plc-format
			lolim = 0;
			hilim = 0;

			// Range of the stored PLC type. For example, INTEGER with Format SIZE_WORD gives
			// -32768..32767, and SIZE_UBYTE gives 0..255. A Format without a case leaves 0..0.
			switch (vartype)
			{
				case VarType.INTEGER:
				case VarType.PARCOMMAND1:
					switch (Format)
					{
						case SIZE_BYTE:
							lolim = sbyte.MinValue;
							hilim = sbyte.MaxValue;
							break;

						case SIZE_WORD:
							lolim = short.MinValue;
							hilim = short.MaxValue;
							break;

						case SIZE_DWORD:
							lolim = int.MinValue;
							hilim = int.MaxValue;
							break;

						case SIZE_UBYTE:
						case SIZE_HBYTE:
						case SIZE_BBYTE:
							lolim = 0;
							hilim = byte.MaxValue;
							break;

						case SIZE_UWORD:
						case SIZE_HWORD:
						case SIZE_BWORD:
							lolim = 0;
							hilim = ushort.MaxValue;
							break;

						case SIZE_UDWORD:
						case SIZE_HDWORD:
						case SIZE_BDWORD:
							lolim = 0;
							hilim = uint.MaxValue;
							break;

						case SIZE_REAL:
							lolim = float.MinValue;
							hilim = float.MaxValue;
							break;
					}
					break;

				case VarType.TIME:
					lolim = 0;
					hilim = 0x173B3B00; // 23:59:59
					break;

				case VarType.PBIT:
					lolim = 0;
					hilim = 1;
					break;

				case VarType.BIT:
				case VarType.PARCOMMAND2:
				{
					// BIT and PARCOMMAND2 are pinned to their current cached value, so the only
					// value inside the range is the one already held. With no cache the range
					// stays 0..0.
					if (result != null)
					{
						lolim = result.GetValue();
						hilim = lolim;
					}
				}
					break;

				case VarType.PSCOPE:
					lolim = double.MinValue;
					hilim = double.MaxValue;
					break;
				
				default:
					break;
			}
		} // GetDefaultLimit(lolim, hilim) 

		/// <summary>
		/// Intersects the type range with the configured limits. For example, a WORD variable with
		/// configured limits -100000..500 ends up at -32768..500. The bounds are filled even when
		/// the result is false.
		/// </summary>
		public virtual bool GetLimit(out double lolim, out double hilim)
		{
			// --- inital values in the unit plc-format
			double life_lolim, life_hilim;

			GetDefaultLimit(out life_lolim, out life_hilim);
			bool b = GetLifeLimit(out lolim, out hilim);

			if (life_lolim > lolim)
				lolim = life_lolim;
			if (life_hilim < hilim)
				hilim = life_hilim;

			return b;
		} // GetLimit(out lolim, out hilim) 

		/// <summary>
		/// Narrows the limits further by the unit's display width. With Digits 5 and PosDecpt 2,
		/// rest is 3 and max is 999, so the values converted by Recalculate(…, true, …) are clamped
		/// to -999..999 and then converted back with false. When rest is not positive, or no unit
		/// resolves, GetLimit's bounds are returned unchanged.
		/// </summary>
		public virtual bool GetLimitDigit(out double lolim, out double hilim)
		{
			// --- in current unit
			if (GetLimit(out lolim, out hilim))
			{
				// --- Correction of the limits in the unit plc-format
				ILasalUnit unit = GetUnit(null);
				if (unit != null)
				{
					double digits;
					project.VariableList.GetValue(out digits, unit.Digits, false, false);
 
					double posdecpt;
					project.VariableList.GetValue(out posdecpt, unit.PosDecpt, false, false);

					if (digits < 0)
						digits = 0;
					if (posdecpt < 0)
						posdecpt = 0;

					double rest = digits - posdecpt;
					if (rest > 0)
					{
						bool isfloat = IsFloat;
						unit.Recalculate(ref lolim, true, isfloat);
						unit.Recalculate(ref hilim, true, isfloat);

						double max = Math.Pow(10, (double)rest) - 1;
						if (max < hilim)
							hilim = max;
						
						max = -max;
						if (max > lolim)
							lolim = max;

						unit.Recalculate(ref lolim, false, isfloat);
						unit.Recalculate(ref hilim, false, isfloat);
					}
				}
				return true;
			}

			return false;
		} // GetLimitDigit(lolim, hilim)

		public virtual bool CheckLimit(double val)
		{
			// --- input in current unit, no remainder-correction
			double loval, hival;

			// GetLimit's success flag is ignored. A failed label lookup still yields usable bounds
			// and the test is inclusive at both ends.
			GetLimit(out loval, out hival);												
			if (val >= loval && val <= hival)
				return true;

			return false;
		} // CheckLimit(val)

		/*******************************************************************************/
		// These functions converts data :
		// incoming from server (ConvertToVisData) / sending to server (ConvertToPlcData)
		/*******************************************************************************/
		public bool ConvertToPlcData(out uint dest, ref double val)
		{
			bool b = true;
			uint uVal = 0;

			switch (vartype)
			{
				case VarType.INTEGER: // numeric
					// INTEGER values round half away from zero before narrowing. For example, -1.5
					// becomes -2.0, and with SIZE_BYTE that gives uVal 0xFFFFFFFE and val -2.
					double NewVal = val + (val < 0 ? -0.5 : 0.5);

					switch (Format)
					{
						case SIZE_BYTE:
							uVal = unchecked((uint)(sbyte)NewVal);
							val = unchecked((int)uVal);
							break;
						case SIZE_WORD:
							uVal = unchecked((uint)(short)NewVal);
							val = unchecked((int)uVal);
							break;
						case SIZE_DWORD:
							long lngv = (long)NewVal;
							uVal = unchecked((uint)lngv);
							val = unchecked((int)uVal);
							break;
						case SIZE_UBYTE:
						case SIZE_HBYTE:
						case SIZE_BBYTE:
							uVal = unchecked((byte)NewVal);
							val = uVal;
							break;
						case SIZE_UWORD:
						case SIZE_HWORD:
						case SIZE_BWORD:
							uVal = unchecked((ushort)NewVal);
							val = uVal;
							break;
						case SIZE_UDWORD:
						case SIZE_HDWORD:
						case SIZE_BDWORD:
							uVal = unchecked((uint) NewVal);
							val = uVal;
							break;
						case SIZE_REAL:
							// Reals are sent as the bit pattern of a single-precision float, and
							// val takes the float-rounded value.
							float fVal = (float)val;
							uVal = BitConverter.ToUInt32(BitConverter.GetBytes(fVal), 0);
							val = fVal;
							break;
						default:
							b = false;
							break;
					}
					break;

				// Unlike INTEGER, PARCOMMAND1 casts without rounding, so fractions are cut off.
				case VarType.PARCOMMAND1: // numeric
					switch (Format)
					{
						case SIZE_UBYTE:
							uVal = unchecked((byte)val);
							val = uVal;
							break;
						case SIZE_UWORD:
							uVal = unchecked((ushort)val);
							val = uVal;
							break;
						case SIZE_UDWORD:
							uVal = unchecked((uint)val);
							val = uVal;
							break;

						case SIZE_BYTE:
							uVal = unchecked((uint) (sbyte)val);
							val = unchecked((int) uVal);
							break;
						case SIZE_WORD:
							uVal = unchecked((uint)(short)val);
							val = unchecked((int) uVal);
							break;
						case SIZE_DWORD:
							long lngv = unchecked((long)val);
							uVal = unchecked((uint) lngv);
							val = unchecked((int) uVal);
							break;
						default:
							b = false;
							break;
					}
					break;
				
				case VarType.PBIT:
					// A nonzero value sets bit 31 together with the bit at BitOffset, and zero
					// sends the bit alone. For example, with BitOffset 3, value 1 gives 0x80000008
					// and value 0 gives 0x00000008.
					uVal = (val == 0) ? 0 : unchecked((uint)int.MinValue);
					uVal |= unchecked((uint)(1 << (BitOffset)));
					break;

				case VarType.DATE:   // numeric
				case VarType.TIME:   // numeric
					uVal = unchecked((uint)val);
					break;

				case VarType.UINTEGER:   
					uVal = unchecked((uint)val);
					break;

				default:
					b = false;
					break;
			}

			if (b)
			{
				dest = uVal;
				return true;
			}

			dest = 0;
			return false;
		} // ConvertToPlcData(out dest, ref val)

		/// <summary>
		/// Inverse of ConvertToPlcData for incoming server words. The word is shifted right by
		/// BitOffset first, so sub-element fields and PBIT bits land at bit 0 before they are
		/// interpreted.
		/// </summary>
		public bool ConvertToVisData(out double dest, uint src)
		{
			bool b = true;
			double val = 0;

			if (BitOffset != 0)
				src >>= BitOffset;

			switch (vartype)
			{
				case VarType.INTEGER:
					ushort us = Format;
					switch (us)
					{
						// Signed formats sign-extend from their width. For example, SIZE_BYTE
						// turns src 0xFF into -1, while SIZE_UBYTE gives 255.
						case SIZE_BYTE:
							val = unchecked((sbyte)src);
							break;
						case SIZE_WORD:
							val = unchecked((short)src);
							break;
						case SIZE_DWORD:
							val = unchecked((int)src);
							break;
						case SIZE_UBYTE:
						case SIZE_HBYTE:
						case SIZE_BBYTE:
							val = unchecked((byte)src);
							break;
						case SIZE_UWORD:
						case SIZE_HWORD:
						case SIZE_BWORD:
							val = unchecked((ushort)src);
							break;
						case SIZE_UDWORD:
						case SIZE_HDWORD:
						case SIZE_BDWORD:
							val = src;
							break;
						case SIZE_REAL:
							// Reinterprets the 32 bits as an IEEE single, mirroring the SIZE_REAL
							// branch of ConvertToPlcData.
							val = BitConverter.ToSingle(BitConverter.GetBytes(src), 0);
							break;
						default:
							b = false;
							break;
					}

					break;

				case VarType.PBIT:
					val = src & 1;
					break;

				case VarType.DATE:
				case VarType.TIME:
					val = src;
					break;

				case VarType.HEX:
					// For string variables the numeric value is the result's change counter, not
					// data from src. This branch reads result, so callers reach it only once a
					// result exists, as CallbackDataChange checks.
					val = result.Xcount;
					break;

				case VarType.UINTEGER:
					val = src;
					break;

				// A PARCOMMAND1 Format without a case leaves val at 0 and still returns true.
				case VarType.PARCOMMAND1:
					switch (Format)
					{
						case SIZE_UBYTE:
							val = unchecked((byte)src);
							break;
						case SIZE_UWORD:
							val = unchecked((ushort)src);
							break;
						case SIZE_UDWORD:
							val = src;
							break;

						case SIZE_BYTE:
							val = unchecked((sbyte)src);
							break;
						case SIZE_WORD:
							val = unchecked((short)src);
							break;
						case SIZE_DWORD:
							val = unchecked((int)src);
							break;
					}
					break;
				default:
					b = false;
					break;
			}

			dest = val;
			return b;
		} // ConvertToVisData(dest, src)

		/// <summary>
		/// Only non-killed HEX variables accept text. Local variables succeed at once, and
		/// retentive ones are also passed to SRam keyed by Crc64; remote ones succeed only if the
		/// server write does. On success the cache is updated and a change is signalled.
		/// </summary>
		public bool SetString(string text, bool unicode)
		{
			bool b = false;

			if (!killed && IsTypeString())
			{
				lock (this)
				{
					if (lasalid.IsLocal())
					{
						b = true;
						if (IsLocalRetentive())
						{
							project.SRam.OnChange(Crc64, text);
						}
					}
					else
					{
						b = project.Connection.StringWrite(Station, text, lasalid, unicode);
					}

					if (b && result != null)
					{
						result.SetString(text);
						SetDataChanged();
					}
				}
			}
			return b;
		} //  SetString(text, unicode)

		/// <summary>
		/// Mask of the bits this variable occupies in its container word, shifted to BitOffset. For
		/// example, a WORD format at BitOffset 16 gives 0xFFFF0000. Types and formats without a
		/// case keep all 32 bits before the shift.
		/// </summary>
		private uint GetBitmask()
		{
			uint uBitmask = DefaultVarNo;                  // BITMASK_0xffffffff
			switch (vartype)
			{
				case VarType.PBIT:      // prot       Bit
					uBitmask = 0x00000001;             // BITMASK
					break;
				case VarType.INTEGER:
					switch (Format)
					{
						case SIZE_BYTE:
						case SIZE_UBYTE:
						case SIZE_HBYTE:
						case SIZE_BBYTE:
							uBitmask = 0x000000ff; // BITMASK_0xff
							break;
						case SIZE_WORD:
						case SIZE_UWORD:
						case SIZE_HWORD:
						case SIZE_BWORD:
							uBitmask = 0x0000ffff; // BITMASK_0xffff
							break;
						case SIZE_DWORD:
						case SIZE_UDWORD:
						case SIZE_HDWORD:
						case SIZE_BDWORD:
						case SIZE_REAL:
							uBitmask = DefaultVarNo;
							break;
					}
					break;

				case VarType.PARCOMMAND1:
					switch (Format)
					{
						case SIZE_BYTE:
						case SIZE_UBYTE:
							uBitmask = 0x000000ff; // BITMASK_0xff
							break;
						case SIZE_WORD:
						case SIZE_UWORD:
							uBitmask = 0x0000ffff; // BITMASK_0xffff
							break;
						case SIZE_DWORD:
						case SIZE_UDWORD:
							uBitmask = DefaultVarNo;
							break;
					}
					break;

				default:
					break;
			}

			return uBitmask << BitOffset;
		} // GetBitmask()

		public bool SetValue(double val, int bitno)
		{
			bool b = false;

			// Killed, non-numeric or write-protected variables are refused, and the method returns
			// false without side effects.
			if (!killed && IsTypeNumeric() && !IsTypeWriteprotected())
			{
				//
				// Subvariables of a >SCOPE<
				//
				if (SubElement)
				{
					double scopeelement;
					// A sub-element writes by reading its scope variable's current word, clearing
					// this variable's mask bits, ORing in the new value at BitOffset, and writing
					// the whole word back through the variable list.
					if (project.VariableList.GetValue(out scopeelement, scope, false, false))
					{
						bitno = -1;
						uint scopearg = (uint)scopeelement;
						if (vartype == VarType.PBIT)
						{
							// For PBIT with BitOffset 2 and a scope value of 0x0001, any nonzero
							// val gives 0x0005. With the radio bit set in Statistic_Group the word
							// starts from 0, so the result is 0x0004 and the other options are
							// cleared.
							val = (val == 0) ? 0 : 1;

							if ((Statistic_Group & StatisticGroup_RadioBit) == StatisticGroup_RadioBit)
								scopearg = 0;

							bitno = BitOffset;
						}

						uint uVal = (uint)val;
						uint uMask = GetBitmask();
						scopearg &= ~uMask;
						scopearg |= (uVal << BitOffset);

						return project.VariableList.SetValueWithoutPrePost(scope, (double)scopearg, bitno);
					}
					return false;
				}

				//
				// common variables
				//
				uint VisValue;
				bool btemp;
				uint bitContent;

				lock (this)
				{
					// lokal?
					if (lasalid.IsLocal())
					{
						// Local variables exist only in the cache, so success is immediate and
						// retentive ones are also persisted through SRam.
						b = true;
						if (IsLocalRetentive())
							project.SRam.OnChange(Crc64, val);
					}
					else
					{
						// --- Value to write in plc-format
						bool bPresent = true;

						// Writing a single bit sends that bit plus bit 31 to set it, or the bit
						// alone to clear it. For example, bitno 3 with val 8 sends 0x80000008 and
						// val 0 sends 0x00000008. Clearing bit 31 itself sends 0.
						if (bitno >= 0)
						{
							bitContent = (uint)(1 << bitno);
							VisValue = (uint)val;
							if (((VisValue & bitContent) != 0))
							{
								VisValue = bitContent | (uint)StatisticGroup_RadioBit;
							}
							else
							{
								VisValue = bitContent;

								if (bitno == 31)
									VisValue = 0;
							}
						}
						else
						{
							bPresent = ConvertToPlcData(out VisValue, ref val);
						}

						if (bPresent)
						{
							// This B-format check looks only at Format. Bit 31 of the converted
							// value is written first as 0 or 0x80000000. Then the set lower bits
							// are sent with bit 31 added, and finally the lower 31 bits of the
							// complement are sent without it.
							if (bitno == -1 &&
								(Format == SIZE_BBYTE ||
								 Format == SIZE_BWORD ||
								 Format == SIZE_BDWORD))
							{
								if ((VisValue & (uint)StatisticGroup_RadioBit) == 0)
								{
									project.Connection.ServerWrite(Station, 0, lasalid, out btemp);
								}
								else
								{
									project.Connection.ServerWrite(Station, (uint)StatisticGroup_RadioBit, lasalid, out btemp);
								}
								if ((VisValue & ~(uint)StatisticGroup_RadioBit) != 0)
								{
									project.Connection.ServerWrite(Station, (uint)StatisticGroup_RadioBit | VisValue, lasalid, out btemp);
								}
								if (((VisValue ^ DefaultVarNo) & ~(uint)StatisticGroup_RadioBit) != 0)
								{
									project.Connection.ServerWrite(Station, (VisValue ^ DefaultVarNo) & ~(uint)StatisticGroup_RadioBit, lasalid, out btemp);
								}

								b = true;
							}
							else
							{
								// The flag returned by ServerWrite decides whether the value is
								// read back, and UINTEGER and B-format INTEGER variables always
								// read back. A read-back that matches the cached value makes the
								// call return false and leaves the cache untouched, as does a
								// failed read.
								if (project.Connection.ServerWrite(Station, VisValue, lasalid, out btemp))
								{
									if (vartype == VarType.UINTEGER ||
										(vartype == VarType.INTEGER &&
										(Format == SIZE_BBYTE ||
										 Format == SIZE_BWORD ||
										 Format == SIZE_BDWORD)))
									{
										btemp = true;
									}

									b = true;

									if (btemp && result != null)
									{
										if (project.Connection.ServerRead(Station, out VisValue, lasalid, true))
										{
											b = ConvertToVisData(out val, VisValue);
											if (b && val == result.GetValue())
												b = false;
										}
										else
											b = false;
									}
								}
							}
						}
					}

					//
					// Set value in resultlist, if set-value was successful
					//
					if (b && result != null)
					{
						result.SetValue(val);
						SetDataChanged();
					}

				} // write lock
			}

			return b;
		} // SetValue(val, bitno)


		// dest:	Visdata on success, "???" in case of an error
		// return:	true on success
		public bool GetString(out string dest)
		{
			if (!killed && IsTypeString())
			{
				lock (this)
				{
					// Is the value in the resultlist valid and not older than LifeTimeSeconds:
					uint xchangeCnt;
					if (result != null)
					{
						xchangeCnt = result.IsValid();
						if (xchangeCnt != 0 && xchangeCnt == (uint)result.GetValue())
						{
							dest = result.GetString();
							return true;
						}
					}

					if (!lasalid.IsLocal())
					{
						if (project.Connection.StringRead(Station, out dest, lasalid))
						{
							if (result != null)
							{
								result.SetString(dest);
							}

							return true;
						}
					}
				}
			}

			dest = "???";
			return false;
		} // GetString(out dest)

		// dest:	true on success
		// cheat:   allow old results
		public bool GetValue(out double dest, bool cheat, bool make_valid_result)
		{
			bool b = false;
			uint uTemp;
			dest = 0;

			if (!killed)
			{
				if (SubElement)
				{
					if (project.VariableList.GetValue(out dest, this.scope, false, cheat))
					{
						return ConvertToVisData(out dest, (uint)dest);
					}
				}

				else if (IsTypeNumeric())
				{
					// --- Is the value in the resultlist valid and not older than LifeTimeSeconds:
					lock (this)
					{
						if (result != null)
						{
							if ((result.IsValid() != 0 || cheat))
							{
								dest = result.GetValue();
								b = true;
							}
						}

						// Ask server if value is unknown (no result, invalid result or too old):
						if (!b &&
							!lasalid.IsLocal() &&
							(lasalid.dwAddr != 0) &&
							 project.Connection.ServerRead(Station, out uTemp, lasalid, !cheat))
						{
							// Return value from current dataset read on request:
							// Don't call CallbackDataChange(), because this would cause XCounter
							if (!make_valid_result && result != null && result.IsValid() == 0)
							{
								return ConvertToVisData(out dest, uTemp);
							}

							// Otherwise the value goes through the cache, and the cached value is
							// returned only if the cache is valid afterwards. Without a cache the
							// raw word is converted directly.
							if (CallbackDataChange(uTemp))
							{
								if (result != null && result.IsValid() != 0)
								{
									dest = result.GetValue();
									b = true;
								}
							}
							else if (b == false)
							{
								b = ConvertToVisData(out dest, uTemp);
							}
						}
					} // lock
				}
			}

			return b;
		} // GetValue(dest, cheat, make_valid_result)

		/// <summary>
		/// Registers the variable once, until DeleteRefreshList resets actualized. A sub-element
		/// takes its scope's result object. A variable with a valid address creates a result if
		/// needed and registers on the static or the always list. If registration fails the result
		/// is dropped, so null is returned.
		/// </summary>
		public ILasalVariableResult AddRefList(uint varno, bool staticreflist)
		{
			if (!killed && !actualized)
			{
				// --- variablevalue of type SCOPE
				if (SubElement)
				{
					result = project.VariableList.AddToReflist(scope);
				}
				else if (lasalid.IsValid())
				{
					lock (this)
					{
						if (result == null)
							result = new LasalVariableResult();

						// add variable to refreshlist of server
						CpReflist refreshlist = staticreflist ? CpReflist.CPREFLIST_STATIC : CpReflist.CPREFLIST_ALWAYS;							
						if (project.Connection.AddRefList(Station, varno, lasalid, Reftime, refreshlist))
						{
							actualized = true;
							project.Connection.StartRefList(Station, refreshlist);
							project.VariableList.AddedToRefreshList(varno, staticreflist);
						}
						else
						{
							result = null;
						}
					}
				}
			}
			return result;
		} // AddRefList(index, refreshlist) 

		/// <summary>
		/// Numbers 2 to 4 select Text2 to Text4. Any other number, including 0 and 1, falls back to
		/// Text1.
		/// </summary>
		public string GetServerText(uint vtxno)
		{
			if (vtxno == 2)
				return project.TextPool.Get(Text2);
			else if (vtxno == 3)
				return project.TextPool.Get(Text3);
			else if (vtxno == 4)
				return project.TextPool.Get(Text4);

			return project.TextPool.Get(Text1);
		} // GetServerText(vtxno)
		
		public string GetServerText(uint vtxno, uint languageid)
		{
			if (vtxno == 2)
				return project.TextPool.Get(Text2, languageid);
			else if (vtxno == 3)
				return project.TextPool.Get(Text3, languageid);
			else if (vtxno == 4)
				return project.TextPool.Get(Text4, languageid);

			return project.TextPool.Get(Text1, languageid);
		} // GetServerText(vtxno, languageid)

		/// <summary>
		/// IndexUnit is the default, but a unit scheme may override it. When IndexUnitscheme
		/// resolves, with the optional overlay, to a LIMAID_UNIT_INDEX item, that item's value
		/// becomes the index. An entry that is not a unit yields null.
		/// </summary>
		public ILasalUnit GetUnit(IVarLabel scheme_overlay)
		{
			ILasalUnit u = null;

			uint index = IndexUnit;

			IAnyThing at;
			if (project.UnitScheme.Call(out at, IndexUnitscheme, scheme_overlay))
			{
				if (at.Ima == AnyThingIma.LIMAID_UNIT_INDEX)
					index = at.Value;
			}

			u = ((IArbitraryList)project.UnitList).Get(index) as ILasalUnit;

			return u;
		} // GetUnit(scheme_overlay)

		public string GetUnitText(IVarLabel scheme_overlay)
		{
			ILasalUnit u = GetUnit(scheme_overlay);
			if (u != null)
				return u.GetText();
			
			return null;
		} // GetUnitText(scheme_overlay)

		public string GetUnitText(IVarLabel scheme_overlay, uint languageid)
		{
			ILasalUnit u = GetUnit(scheme_overlay);
			if (u != null)
				return u.GetText(languageid);

			return null;
		} // GetUnitText(scheme_overlay, languageid)

		/// <summary>
		/// Starts from visible and writable and lets GetStateFlagsSub narrow both flags.
		/// </summary>
		public void GetStateFlags(out bool visible, out bool writeprotected)
		{
			visible = true;
			writeprotected = false;
			
			GetStateFlagsSub(ref visible, ref writeprotected);
		} // GetStateFlags(out visible, out writeprotected)

		/// <summary>
		/// Returns the label of the first link of the requested kind, or null if there is none.
		/// </summary>
		public IVarLabel RoamLinkVl(LinkVlType vltype)
		{
			if (MemLinkvl != null)
			{
				for (int i=0; i < MemLinkvl.Length; i++)
				{
					if (MemLinkvl[i].Ima == vltype)
					{
						return MemLinkvl[i].Varlabel;
					}
				}
			}

			return null;
		} // RoamLinkVl(vltype)

		/// <summary>
		/// The checks run in order and, apart from the first, only restrict. A sub-element first
		/// copies its scope's flags. A non-scope variable without a local or valid address is
		/// hidden and protected. A failing check bit also hides and protects it. A state scheme
		/// access level of 1 protects and 2 hides and protects.
		/// </summary>
		private void GetStateFlagsSub(ref bool visible, ref bool writeprotected)
		{
			// --- Subvariable
			if (SubElement)
			{
				project.VariableList.GetStateFlags(out visible, out writeprotected, Scope);
			}

			// --- fehlende Variablenverbindung
			else if (vartype != VarType.SCOPE)
			{
				if (!lasalid.IsLocal() && !lasalid.IsValid())
				{
					visible = false;
					writeprotected = true;
				}
			}

			// --- ChkBit
			if (ChkBit != null)
			{
				bool value = false;
				if (!ChkBit.Call(ref value, project))
				{
					visible = false;
					writeprotected = true;
				}
			}

			// --- Statusscheme
			if (this.IndexStatescheme != 0xFFFF)
			{
				ILasalScheme scheme = ((IArbitraryList)project.StateScheme).Get(IndexStatescheme) as ILasalScheme;
				if (scheme != null)
				{
					IVarLabel label = RoamLinkVl(LinkVlType.ACCESS);

					IAnyThing at;
					if (scheme.Call(out at, label) && at.Ima == AnyThingIma.ACCESS_LEVELID)
					{
						if (at.Value == 1)
							writeprotected = true;
						else if (at.Value == 2)
						{
							visible = false;
							writeprotected = true;
						}
					}
				}
			}

			// --- Access
			if (!writeprotected)
			{
				if (!project.IsAccess(Accessno, AccessWhoAmI.VARIABLE, -1))
					writeprotected = true;
			}

			// --- ScopeHidden
			if (scope != DefaultVarNo)
			{
				// The scope's flags are fetched only when they could still change something, that
				// is, when the variable is visible or writable.
				if (visible || !writeprotected) // performance
				{
					bool scopevisible, scopewriteprotected;
					project.VariableList.GetStateFlags(out scopevisible, out scopewriteprotected, scope);

					if (!scopevisible)
						visible = false;
					if (scopewriteprotected)
						writeprotected = true;
				}
			}
		} // GetStateFlagsSub(ref visible, ref writeprotected)

		public void GetLasalId(out SRLVarInfo lid)
		{
			lid = lasalid;
		} // GetLasalId(out lid)

		public void SetLasalId(SRLVarInfo lid)
		{
			lasalid = lid;
		} // SetLasalId(lid)

		/// <summary>
		/// A sub-element also invalidates its scope variable, so the next read fetches the
		/// container word again.
		/// </summary>
		public void InvalidateResult()
		{
			if (result != null)
				result.SetInvalid();

			if (SubElement)
			{
				ILasalVariable v = project.VariableList.Get(scope);
				if (v != null)
					v.InvalidateResult();
			}
		}
	
		/// <summary>
		/// Clearing actualized lets a later AddRefList register the variable again. The result
		/// object stays but is marked invalid.
		/// </summary>
		public void DeleteRefreshList()
		{
			// --- reset parameters
			actualized = false;
			if (result != null)
				result.SetInvalid();
		} // DeleteRefreshList()

		public override string ToString()
		{
			string labelstring;
			LasalStringLib.StrCpy(out labelstring, Label);
			return labelstring;
		} // ToString()

		/*****************************************************************************/
		public bool IsVariableValid()
		{
			// Local variables count as valid without a server address.
			return lasalid.IsLocal() || lasalid.IsValid();
		} // IsVariableValid()

		/*****************************************************************************/
		// commands / servercommands !!!
		/*****************************************************************************/
		public bool Execute(out IRESULT_Stream rx, ushort functionnumber, byte[] data, uint datalength)
		{
			// ask server (this function call is not used for local variables)
			if (IsVariableValid() && !lasalid.IsLocal())
			{
				ICMD_Stream tx = new ICMD_Stream(this.lasalid.dwAddr, functionnumber);

				if (data == null || datalength == 0)
					return project.Connection.Execute(Station, out rx, tx);
				else if(datalength <= 80 && tx.AddData(data, (uint)datalength))
					return project.Connection.Execute(Station, out rx, tx);
			}

			rx = null;
			return false;
		} // Execute(out IRESULT_Stream, ushort, byte[], uint)
	} // LasalVariable
} // namespace
