/*
 * Event data holding two variable labels that stay fixed after construction, since both setters
 * are private.
 */
namespace LseWin.LSE.Project {
	using LseWin.LSE.Properties;


	public class FunctionLseEventArgs : System.EventArgs {
		public IVarLabel Para1 { get; private set; }

		public IVarLabel Para2 { get; private set; }

		public FunctionLseEventArgs(IVarLabel p1, IVarLabel p2) {
			this.Para1 = p1;
			this.Para2 = p2;
		}
	}
}
