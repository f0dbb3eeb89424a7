/*
 * Host name storage as a plain string list addressed by uint index. Add returns an int while
 * GetIndex returns a uint, and the list and the service declare the same five members.
 */
namespace LseWin.LSE.HostNames {
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Project;


	public interface ILasalHostName : LseWin.LSE.IListMember {
		 string label { get; set; }
	}


	public interface ILasalHostNameList {
		string Get(uint index);
		uint GetIndex(string host_name);
		uint GetAmount();
		bool XChange(uint index, string new_hostname);
		int Add(string new_hostname);
	}



	public interface ILasalHostNameService {
		string Get(uint index);
		uint GetIndex(string host_name);
		uint GetAmount();
		bool XChange(uint index, string new_hostname);
		int Add(string new_hostname);
	}
}
