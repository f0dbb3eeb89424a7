/*
 * Common contract for list entries: disposable, labelled, and with an int checksum.
 */
namespace LseWin.LSE {

	
	public interface IListMember : System.IDisposable {
		int GetCrcOfMember();
		string GetLabelOfMember();
		void SetLabelOfMember(string name);
	}
}
