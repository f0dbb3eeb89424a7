/*
 * Declares check-bit evaluation: a compiler whose Call reads a byte array and yields a double plus
 * a success flag, copyable sequences that run against a project, and a store for those sequences
 * keyed by index or label.
 */
namespace LseWin.LSE.CheckBits {
	using LseWin.LSE.Project;

	
	public interface ILasalChkBitCompiler {
		bool AddToReflist { get; set; }
		/// <summary>
		/// value is an out parameter, so it is always assigned on return even when Call reports
		/// false; test the result before using it.
		/// </summary>
		bool Call(out double value, byte[] src);
	}


	public interface ILasalChkBitSequence : LseWin.LSE.IListMember {
		bool Call(ILasalProject main);
		ILasalChkBitSequence DeepCopy();
		bool Overload(uint loader);
	}



	public interface ILasalChkBitService {
		ILasalChkBitSequence Get(uint index);
		ILasalChkBitSequence Get(string label);
		uint GetIndex(string label);
		string GetLabel(uint index);
		uint GetAmount();
		bool XChange(uint index, ILasalChkBitSequence src);
		bool XChange(string label, ILasalChkBitSequence src);
		bool Add(ILasalChkBitSequence src);
	}
}
