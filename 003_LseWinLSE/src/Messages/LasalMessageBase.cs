/*
 * Base for displayed messages: it records the local time at construction, renders that time as a
 * date and time string through the project library, and picks the project icon named after the
 * message type.
 */
using System;
using System.Windows.Media;

namespace LseWin.LSE.Messages
{
  using LseWin.LSE.Project;

  public class LasalMessageBase : ILasalMessageBase
  {
		public uint ChangeCount { get; private set; }
    public LasalMessageType Type { get; private set; }
    public DateTime DateTime { get; private set; }


    public LasalMessageBase(LasalMessageType typ)
    {
			ChangeCount = 0;
      this.Type = typ;
      this.DateTime = System.DateTime.Now;
    }

    public virtual string GetText(ILasalProject main)
    {
      // The stored time is converted into the library's time and date values first; the text is
      // the date, a space, then the time.
      uint seconds = main.Library.ToTime((uint)DateTime.Hour, (uint)DateTime.Minute, (uint)DateTime.Second);
      uint date = main.Library.ToDate((uint)DateTime.Day, (uint)DateTime.Month, (uint)DateTime.Year);
      string line = main.Library.FormatDate(date, 1) + " ";
      line = line + main.Library.FormatTime(seconds, 1);
      return line;
    }

    public virtual ImageSource GetImage(ILasalProject main)
    {
      return main.GetProjectIcon(this.Type.ToString());
    }
  }
}
