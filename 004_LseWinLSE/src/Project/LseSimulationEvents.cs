/*
 * Defines event data classes for access checks, connections, progress, out-of-range input,
 * variable changes, touch editor requests, log messages and clicks outside a picture. Each one
 * stores its constructor arguments. Values behind private setters stay fixed, while public setters
 * such as Result let a handler write an answer back to the code that raised the event.
 */
namespace LseWin.LSE.Project {
	using LseWin.LSE.Communication;
	using OnlineEvnofen;
	using System.Collections.ObjectModel;
	using LseWin.LSE.Properties;
	using System.Resources;
	using LseWin.LSE.Variables;
	using LseWin.LSE.Miscellaneous;
	using System;
	using LseWin.LSE.Units;
	using LseWin.LSE.Functions;
	using LseWin.LSE.FontList;
	using LseWin.LSE.Schemes;
	using LseWin.LSE.Picture;
	using LseWin.LSE.Picturemask;
	using LseWin.LSE.HotKeys;
	using LseWin.LSE.CheckBits;
	using OnlineEvnofen.Lasal32;
	using System.IO.Ports;
	using System.Windows;
	using LseWin.LSE.Alarms;

    public class IsAccessEventArgs : EventArgs {
		public uint AccessNo { get; private set; }
		public bool Result { get; set; }
		public AccessWhoAmI WhoAmI { get; set; }
		public double Parameter { get; set; }
		/// <summary>
		/// preselect seeds Result. When the event is raised through one multicast delegate call,
		/// every handler gets this same instance, so the last handler that sets Result decides the
		/// outcome.
		/// </summary>
		public IsAccessEventArgs(uint accessno, bool preselect, AccessWhoAmI whoami, double para) {
			this.AccessNo=accessno;
			this.Result=preselect;
			this.WhoAmI=whoami;
			this.Parameter=para;
		}
	}



	public class ConnectionEventArgs : EventArgs {
		public Collection<uint> Stations { get; private set; }

		/// <summary>
		/// The collection is stored by reference, not copied, so later changes to it by the caller
		/// show up through Stations even though the setter is private.
		/// </summary>
		public ConnectionEventArgs(Collection<uint> stat) {
			this.Stations=stat;
		}
	}



    public class ProgressBarEventArgs : EventArgs {
		public string Id { get; private set; }
		public double Step { get; private set; }
		public double Finish { get; private set; }
		public bool Result { get; set; }

		public ProgressBarEventArgs(string id, double step, double finish, bool preselect) {
			this.Result=preselect;
			this.Id=id;
			this.Step=step;
			this.Finish=finish;
		}
	}



	public class InputOutOfRangeEventArgs : EventArgs {
		public bool Result { get; set; }
		public IVarLabel Var { get; private set; }
		public double BinaryValue { get; private set; }
		public double BinaryHiLimit { get; private set; }
		public double BinaryLoLimit { get; private set; }
		public ILasalUnit Unit { get; private set; }

		/// <summary>
		/// Argument order is value, low limit, high limit. For example, new
		/// InputOutOfRangeEventArgs(150, 0, 100, v, u, false) gives BinaryLoLimit 0 and
		/// BinaryHiLimit 100, the reverse of the property order above.
		/// </summary>
		public InputOutOfRangeEventArgs(double binary_value, double binary_lolim, double binary_hilim, IVarLabel var, ILasalUnit unit, bool preselect) {
			this.Result = preselect;
			this.Var = var;
			this.BinaryValue = binary_value;
			this.BinaryHiLimit = binary_hilim;
			this.BinaryLoLimit = binary_lolim;
			this.Unit = unit;
		}
	}



    public class VariableChangeEventArgs : EventArgs {
		public bool Result { get; set; }
		public ILasalVariable Variable { get; private set; }
		public uint VarNo { get; private set; }
		public Object Data { get; private set; }
		public Object OldData { get; private set; }
		public bool SuppressPostMessage { get; set; }

		/// <summary>
		/// data comes before olddata here, and supost seeds SuppressPostMessage, which handlers may
		/// change alongside Result.
		/// </summary>
		public VariableChangeEventArgs(Object data, Object olddata, uint varno, ILasalVariable var, bool preselect, bool supost) {
			this.Result=preselect;
			this.Data=data;
			this.OldData=olddata;
			this.VarNo=varno;
			this.Variable=var;
			this.SuppressPostMessage=supost;
		}
	}



    public class OpenTouchEditorEventArgs : EventArgs {
		public IVarLabel Variable { get; set; }
		public TouchEditorType Type { get; set; }
		public IIoBase Input { get; set; }
		public bool AlreadyDone { get; set; }

		/// <summary>
		/// AlreadyDone always starts false and, like the other three properties, stays writable by
		/// handlers.
		/// </summary>
		public OpenTouchEditorEventArgs(IVarLabel var, TouchEditorType ttype, IIoBase io) {
			this.Variable=var;
			this.Type=ttype;
			this.Input=io;
			this.AlreadyDone=false;
		}
	}



    public class LogMessageEventArgs : EventArgs {
		public string Message { get; set; }
		public LogEntryType MessageType { get; set; }

		/// <summary>
		/// The type comes first and the text second, the reverse of the property order.
		/// </summary>
		public LogMessageEventArgs(LogEntryType type, string text) {
			this.MessageType=type;
			this.Message=text;
		}
	}



	public class ClickOutsideEventArgs : EventArgs {

		public LseWin.LSE.Picture.ILasalPicture Picture { get; set; }

		/// <summary>
		/// A public field rather than a property, so handlers can overwrite it directly.
		/// </summary>
		public ClickOutsideState ClickOutsideState;


		public ClickOutsideEventArgs(LseWin.LSE.Picture.ILasalPicture pic, ClickOutsideState state) {
			this.Picture= pic;
			this.ClickOutsideState = state;
		}
	}
}
