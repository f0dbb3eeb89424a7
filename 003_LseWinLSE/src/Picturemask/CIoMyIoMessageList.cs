/*
 * Shows the messages of a message buffer in a list box, newest on top, optionally limited to one
 * message type. CreateUIControl builds and places the list and hooks GetValue so the host sees the
 * buffer count. OnControlCreated must store the owner before Fill can add rows.
 * OnControlInitialized loads a first batch and starts a timer that adds later messages in small
 * batches, and OnControlEnd stops the timer and empties the list. lastcnt, shared by all of these,
 * is the buffer index of the next message to show.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace LseWin.LSE.Picturemask
{
  using LseWin.LSE.Project;
  using LseWin.LSE.Picture;
  using LseWin.LSE.Messages;
  using LseWin.LSE.Properties;
  using LseWin.LSE.ILasalUI;
  using LseWin.LSE.WPF;

  public class CIoMyIoMessageList : IMyIoViewModel
  {
    private uint lastcnt;
    private bool filter;
    private LasalMessageType filtertype;
    private ILasalMessageBuffer buffer;
    /// <summary>
    /// While running it fires every 27 ms and calls Fill(4), so a backlog is worked off a few rows
    /// per tick.
    /// </summary>
    private System.Windows.Threading.DispatcherTimer watch_timer;
    private IIoMyIoIntern myio;

    public CIoMyIoMessageList(ILasalMessageBuffer buffer)
    {
      this.buffer = buffer;
      this.filter = false;

      lastcnt = 0;
      myio = null; // reference to the owner myio

    	watch_timer = new System.Windows.Threading.DispatcherTimer();
    	watch_timer.Interval = TimeSpan.FromMilliseconds(27);
      watch_timer.Tick += new EventHandler(WatchTimerMethod);
    }

    public CIoMyIoMessageList(ILasalMessageBuffer buffer, LasalMessageType filter)
      : this(buffer)
    {
      this.filter = true;
      this.filtertype = filter;
    }

    public ILasalUIControl CreateUIControl(IIoMyIoIntern src, int xoff, int yoff, double dx, double dy)
    {
      LasalUIControlListBox control = new LasalUIControlListBox();

      // Source coordinates are scaled by dx/dy and shifted by the offsets; the room is inclusive,
      // so X1=10 and X2=109 at dx=1 give a width of 100.
      int x1 = (int)(src.Room.X1 * dx) + xoff;
      int y1 = (int)(src.Room.Y1 * dy) + yoff;
      int x2 = (int)(src.Room.X2 * dx) + xoff;
      int y2 = (int)(src.Room.Y2 * dy) + yoff;

      // place and size the control
      control.Margin = new Thickness(x1, y1, 0, 0);
      control.Width = x2 - x1 + 1;
      control.Height = y2 - y1 + 1;
      control.HorizontalAlignment = HorizontalAlignment.Left;
      control.VerticalAlignment = VerticalAlignment.Top;

      control.LseFont = src.Project.FontService.FontSchemeGetFont(src.IndexFontscheme);

      control.Theme = src.Project.ThemeList.GetByCrc(src.FrameType, src.Attrib.Thickness);
      control.ThemeInvert = src.Attrib.FrameInvert;
    	
      src.GetValueDelegate = new MyIoGetValueDelegate(GetValue);

    	// The new control starts again from the first buffered message.
    	lastcnt = 0;

    	return control;
    }

    /// <summary>
    /// Reports the buffer count as the value and returns true while it differs from the count
    /// already shown, that is, while messages still wait to be added.
    /// </summary>
    private bool GetValue(ref double value, IIoMyIoIntern src)
    {
      uint newcount = buffer.GetCount();

			value = newcount;

			if (lastcnt != newcount)
			{
				return true;
			}
			return false;
    }

    /// <summary>
    /// Returns false without adding a row for a missing message, or for one of another type when
    /// filtering; a row with no image gets zero image width so the image takes no space.
    /// </summary>
    private bool AddLine(ILasalProject main, LasalUIControlListBox ele, uint index)
    {
      ILasalMessageBase msg = buffer.GetMessage(index);
      if (msg != null)
      {
        if (filter && msg.Type != filtertype)
          return false;

        LasalMessageLayout line = new LasalMessageLayout();
        line.ChangeCount = msg.ChangeCount;
        line.Image.Source = msg.GetImage(main);
        if (line.Image.Source == null)
          line.Image.Width = 0;

        line.Height = ele.LseFont.Height;
        line.Text.Content = msg.GetText(main);

        // Inserting at position 0 keeps the newest message at the top.
        ele.Items.Insert(0, line);

        return true;
      }
      return false;
    }

    private void Fill(uint block_no)
    {
      if (myio != null && myio.Element != null)
      {
        uint newcount = buffer.GetCount();
        if (newcount > lastcnt)
        {
          LasalUIControlListBox ele = myio.Element as LasalUIControlListBox;
          if (ele != null)
          {
            // Adds at most block_no messages per call: with 50 buffered and none shown, Fill(20)
            // adds indices 0-19 and each later tick adds 4 more.
            uint blockcnt = newcount - lastcnt;
            if (blockcnt > block_no)
              blockcnt = block_no;

            while (blockcnt > 0)
            {
              --blockcnt;
              // lastcnt advances even when AddLine skips a message, so filtered or missing entries
              // are not visited again.
              AddLine(myio.Project, ele, lastcnt++);
            }
          }
        }
      }
    }

    private void WatchTimerMethod(Object source, EventArgs e)
    {
      Fill(4);
    }

    public void OnControlCreated(IIoMyIoIntern src)
    {
      myio = src;
    }

    public void OnControlInitialized(IIoMyIoIntern src)
    {
      // insert all lines which are already stored in this buffer
      Fill(20);

      // start watching for new messags in this buffer
      if (watch_timer == null)
      {
        watch_timer = new System.Windows.Threading.DispatcherTimer();
        watch_timer.Interval = TimeSpan.FromMilliseconds(27);
        watch_timer.Tick += new EventHandler(WatchTimerMethod);
      }
      watch_timer.Start();
    }

    public void OnVariableChanged(IIoMyIoIntern src)
    {
      LasalUIControlListBox control = src.Element as LasalUIControlListBox;
      if (control != null)
      {
        control.ColorHatch = src.ColorHatch.Get();
        control.ColorBackground = src.ColorBackground.Get();
        control.ColorTopLeft = src.ColorFrameTopLeft.Get();
        control.ColorBottomRight = src.ColorFrameBottomRight.Get();
      }
    }

    public void OnControlEnd(IIoMyIoIntern src)
    {
      if (watch_timer != null)
      {
        watch_timer.Stop();
        watch_timer = null;
      }

      LasalUIControlListBox control = src.Element as LasalUIControlListBox;
      if (control != null)
      {
        control.Items.Clear();
      }
    }
  }
}
