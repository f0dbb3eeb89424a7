/*
 * Event arguments carrying an Events kind plus an optional payload object, used by the view-model
 * request and watch events.
 */
using System;
using System.Runtime.InteropServices;
using WpfMvvmCore.Common.Delegates;

namespace WpfMvvmCore.Interaction
{
	[Serializable]
	[ComVisible(true)]
	public partial class BaseEventArgs : EventArgs
	{
        /// <summary>
        /// EventKind reads and writes EventType, so both names always give the same value.
        /// </summary>
        public Events EventKind
        {
            get { return EventType; }
            set { EventType = value; }
        }

		public object Data
		{
			get;
			set;
		}

		public BaseEventArgs()
		{
		}

		public BaseEventArgs(object data)
			: this()
		{
			Data = data;
		}

        public BaseEventArgs(Events ekind, RequestDelegate del)
       		: this()
       	{
            EventKind = ekind;
       	}

        public BaseEventArgs(Events ekind, object data)
			: this()
		{
            EventKind = ekind;
			Data = data;
		}
	}
}
