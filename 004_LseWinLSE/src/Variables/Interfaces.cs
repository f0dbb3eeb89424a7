/*
 * Declares the shared vocabulary for writing and watching runtime variables: the result codes of a
 * set operation, the byte-sized kinds a variable can have, a callback that receives a batch of
 * changes, and the contracts for watch entries, watch lists and single change records. Alias
 * members in both enums share numbers with the main members, so they compare equal.
 */
using System;
using System.Collections;
using LseWin.LSE.Properties;
using OnlineEvnofen;

namespace LseWin.LSE.Variables
{
	public enum SetVarResult
	{
		Done				   = 0,
		ErrorCommunication     = 1,
		VariableDoesNotExist   = 2,
		VariableIsInvisible    = 3,
		VariableIsWriteprotected = 4,
		RecalculationFailed    = 5,
		ValueOutOfRange		   = 6,

		/// <summary>
		/// Each alias equals the code it names, e.g. ErrorLimit and ValueOutOfRange are both 6.
		/// </summary>
		Ok                     = Done,
		ErrorNotSet            = ErrorCommunication,
		ErrorOut               = VariableDoesNotExist,
		ErrorNotVisible        = VariableIsInvisible,
		ErrorWprotect          = VariableIsWriteprotected,
		ErrorLimit             = ValueOutOfRange
	}

	/// <summary>
	/// The list is an untyped ArrayList, so a handler must cast each element.
	/// </summary>
	public delegate void VariableChangeDelegate(ArrayList changelist);
	
	/// <summary>
	/// Where several names share a value, ToString may return any one of them.
	/// </summary>
	public enum VarType: byte
	{
		Default = 0,
		Binary,
		String,
		Time,
		Date,
		Bit,
		Complex,
		Constant,
		Object,
		Merker,
		Enum,
		EnumItem,

		// Names the runtime uses: the same kinds under other names, then kinds of their own.
		STRING = String,
		HEX = String,
		VtStr = String,
		VVTSTR = String,
		TIME = Time,
		VtTime = Time,
		VVTTIM = Time,
		DATE = Date,
		VtDate = Date,
		VVTDAT = Date,
		BIT = Bit,
		BOOL = Bit,
		VtBool = Bit,
		Obj = Object,
		/// <summary>
		/// Numbering resumes at 12, right after EnumItem (11), so the new kinds stay distinct.
		/// </summary>
		INTEGER = 12,
		VtSignedDecimal = INTEGER,
		UINTEGER = 13,
		VtUnsignedDecimal = UINTEGER,
		PBIT = 14,
		SCOPE = 15,
		PSCOPE = 16,
		PARCOMMAND1 = 17,
		PARCOMMAND2 = 18,
		INVALID = 19,
		Group = 20,
		Vect = 21,
		Reat = 22,
		Vaknot = 23,
		Vvar = 24,
		Vstr = 25,
		RString = 26,
		RDate = 27,
		Text = 28,
		RefScreen = 29,
		MBOOL = 30,
		VOID = 31,
		VtBitmap = 32,
		VtHexDecimal = 33
	}
		
	public interface ILasalVariableWatch
	{
		int EntryNo            { get; }
		VariableChangeDelegate PMeth { get; }
		
		void SubVariable(uint varno);
		void AddVariable(uint varno, bool check_dependency);
		void Run();
	}
	
	public interface ILasalVariableWatchList
	{
		void SetRefListDeletetdFlag();
		void Run();
		bool Add(VariableChangeDelegate pmeth, IVarLabel vl, bool watch_dependency);
		void Del(VariableChangeDelegate pmeth);
		void Del(IVarLabel vl);
		void Del(VariableChangeDelegate pmeth, IVarLabel vl);
	}

    public interface ILasalVariableWatchChange
	{
		object OldValue { get; }
		object NewValue { get; }
		uint VarNo { get; }

        bool DependencyChanged { get; }
	}
}
