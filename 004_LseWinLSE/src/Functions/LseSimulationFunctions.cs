/*
 * Declares the command-script model. A function is a list of lines; each line runs against a
 * project and picture, returns a FunctionLineResult, and can say whether it is an if, else or end
 * line. User calls are uint-numbered delegates held by ILasalUserCall. A function stack runs
 * repeaters that each have a first run and a repeated run.
 */
namespace LseWin.LSE.Functions {
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Project;
	using LseWin.LSE.Properties;
	using LseWin.LSE.Picture;

	
	/// <summary>
	/// These are the four base codes 0 to 3, and the aliases below share them. A value cannot show
	/// at run time which name produced it, and a switch may list only one name per value.
	/// </summary>
	public enum FunctionLineResult : ushort {
		CMD_Done = 0x0000,
		CMD_Error = 0x0001,
		CMD_GoToEnd = 0x0002,
		CMD_GoToElseOrEnd = 0x0003,

		ResultNop = CMD_Done,
		ResultError = CMD_Error,
		/// <summary>
		/// Enum.ToString on a value with several names, such as 1 here, may return any of them, so
		/// log or compare the number rather than the text.
		/// </summary>
		ReturnFalse = CMD_Error,
		ResultEnd = CMD_GoToEnd,
		JumpToEnd = CMD_GoToEnd,
		ResultElse = CMD_GoToElseOrEnd,
		ProceedWithElse = CMD_GoToElseOrEnd,
	}



	/// <summary>
	/// Opcodes run from 0x00 to 0x1F, thirty-two values with no gaps; CMD_NEWPOPUP (0x18) and
	/// CMD_DIAGNOSTIC (0x1B) get no alias below.
	/// </summary>
	public enum Command : ushort {
		CMD_NOP = 0x0000,
		CMD_NEWPICTURE = 0x0001,
		CMD_NEWWINDOW = 0x0002,
		CMD_NEWSOFTKEY = 0x0003,
		CMD_NEWLANGUAGE = 0x0004,
		CMD_EDIT = 0x0005,
		CMD_KILLEDITOR = 0x0006,
		CMD_SAVEEDITOR = 0x0007,
		CMD_RETURN = 0x0008,
		CMD_SCANCODE = 0x0009,
		CMD_USERCALL = 0x000A,
		CMD_BEEP = 0x000B,
		CMD_ADD = 0x000C,
		CMD_SUB = 0x000D,
		CMD_INC = 0x000E,
		CMD_DEC = 0x000F,
		CMD_SET = 0x0010,
		CMD_TOGGLE = 0x0011,
		CMD_IFE = 0x0012,
		CMD_IFG = 0x0013,
		CMD_IFS = 0x0014,
		CMD_ELSE = 0x0015,
		CMD_END = 0x0016,
		CMD_EXITPROGRAM = 0x0017,
		CMD_NEWPOPUP = 0x0018,
		CMD_OVERLOAD = 0x0019,
		CMD_SCRNSCHEME = 0x001A,
		CMD_DIAGNOSTIC = 0x001B,
		CMD_OVERLOAD_OBJ = 0x001C,
		CMD_OVERLOAD_SUMMARY = 0x001D,
		CMD_LED = 0x001E,
		CMD_FUNCTIONBLOCK = 0x001F,

		// Names the runtime uses for the opcodes above.
		CommandNop = CMD_NOP,
		CommandPic = CMD_NEWPICTURE,
		ChangePicture = CMD_NEWPICTURE,
		CommandWindow = CMD_NEWWINDOW,
		CommandSetSoftkeyFloor = CMD_NEWSOFTKEY,
		CommandSetLanguage = CMD_NEWLANGUAGE,
		CMD_LANGUAGE = CMD_NEWLANGUAGE,
		CommandEditPicture = CMD_EDIT,
		CommandKillPicture = CMD_KILLEDITOR,
		CommandSendEnter = CMD_SAVEEDITOR,
		CommandReturn = CMD_RETURN,
		CommandKey = CMD_SCANCODE,
		CommandUcf = CMD_USERCALL,
		CommandBeep = CMD_BEEP,
		CommandAddTo = CMD_ADD,
		CommandSubTo = CMD_SUB,
		/// <summary>
		/// CommandAdd is CMD_INC (0x0E) and CommandSub is CMD_DEC (0x0F); the alias for CMD_ADD
		/// (0x0C) is CommandAddTo, so names cannot be paired by their wording.
		/// </summary>
		CommandAdd = CMD_INC,
		CommandSub = CMD_DEC,
		CommandSet = CMD_SET,
		CommandToggle = CMD_TOGGLE,
		CommandIf = CMD_IFE,
		CommandIfGreater = CMD_IFG,
		CommandIfLess = CMD_IFS,
		CommandElse = CMD_ELSE,
		CommandEnd = CMD_END,
		CommandShutDown = CMD_EXITPROGRAM,
		CommandOverload = CMD_OVERLOAD,
		CommandWin = CMD_SCRNSCHEME,
		CommandOverloadObj = CMD_OVERLOAD_OBJ,
		CommandCopyLocalMacro = CMD_OVERLOAD_SUMMARY,
		CommandLed = CMD_LED,
		CommandFuncCall = CMD_FUNCTIONBLOCK,
	}




	/// <summary>
	/// A function runs against a project and picture, or alone through CallForPictureNo, which
	/// returns a uint. Its lines are managed through Add, Get, Clear and GetAmount.
	/// </summary>
	public interface ILasalFunction : LseWin.LSE.IListMember {
		ILasalFunction DeepCopy();
		bool Call(ILasalProject main, ILasalPicture picture);
		uint CallForPictureNo(ILasalProject main);
		bool Overload(uint loader, ILasalProject main);
		void Add(ILasalFunctionLine line);
		ILasalFunctionLine Get(uint index);
		void Clear();
		uint GetAmount();	
	}



	public interface ILasalFunctionLine {
		bool Overload(uint loader, ILasalProject main);
		bool IsIfCommand();
		bool IsElseCommand();
		bool IsEndCommand();
		FunctionLineResult Call(ILasalProject main, ILasalPicture picture);
		/// <summary>
		/// picfloorno is passed by ref, so a line can read and replace the caller's value, whereas
		/// ILasalFunction.CallForPictureNo returns its result as a uint.
		/// </summary>
		FunctionLineResult CallForPictureNo(ref uint picfloorno, ILasalProject main);
		ILasalFunctionLine DeepCopy();
	}



	public interface ILasalFunctionList : LseWin.LSE.Miscellaneous.IArbitraryList {
		ILasalUserCall UserCall { get; set; }
	}


	public interface ILasalFunctionRepeater {
		bool RunRepeat(ILasalProject main);
		bool RunFirst(ILasalProject main);
	}

	
	public interface ILasalFunctionService {
		ILasalFunction Get(uint index);
		ILasalFunction Get(string label);
		uint GetIndex(string label);
		string GetLabel(uint index);
		uint GetAmount();
		bool XChange(uint index, ILasalFunction src);
		bool XChange(string label, ILasalFunction src);
		bool Add(ILasalFunction src);
		/// <summary>
		/// SetUserCall, GetUserCall and DelUserCall have the same signatures as Set, Get and Del on
		/// ILasalUserCall, keyed by a uint number.
		/// </summary>
		bool SetUserCall(uint no, UserCallDelegate pfkt);
		UserCallDelegate GetUserCall(uint no);
		void DelUserCall(uint no);
		bool Call(uint no);
		bool Call(string label);
	}



	/// <summary>
	/// A user call receives an array of variable labels and reports success as bool.
	/// </summary>
	public delegate bool UserCallDelegate(IVarLabel[] mem_varlabel);



	/// <summary>
	/// Run takes no arguments, while each repeater's RunFirst and RunRepeat need a project;
	/// ClearRepeater is the only removal call, with no way to drop a single repeater.
	/// </summary>
	public interface ILasalFunctionStack {
		bool Add(ILasalFunctionRepeater fkt);
		void Run();
		void ClearRepeater();
	}


	public interface ILasalUserCall {
		void Del(uint no);
		UserCallDelegate Get(uint no);
		bool Set(uint no, UserCallDelegate pfkt);
	}
}
