/*
 * Decodes alarm records received from the controller into LasalAlarmData objects and hands each
 * one to the delegate given at construction. When that delegate is null, nothing is decoded. Each
 * record has a fixed 17-byte header followed by a variable number of 4-byte values. MakeDate and
 * MakeTime split the header's packed timestamp into a date word and a time word.
 */
using System.Linq;

namespace LseWin.LSE.Alarms
{
  using LseWin.LSE.Communication;
  using LseWin.LSE.Project;
  using LseWin.LSE.Properties;

  class LasalPlcAlarmReciever : LasalPlcReciever
  {
    private PlcAlarmRecieverDelegate dlgmeth;

    public LasalPlcAlarmReciever(ILasalProject main, IVarLabel server, bool validation, PlcAlarmRecieverDelegate dlg, bool start_at_zero)
      : base(main, server, validation, null, start_at_zero)
    {
      this.dlgmeth = dlg;
    }

    /// <summary>
    /// Takes the year offset from bits 26-31 and adds 2000, the month from bits 22-25 and the day
    /// from bits 17-21, then repacks them as year&lt;&lt;16 | month&lt;&lt;12 | day&lt;&lt;4.
    /// </summary>
    private uint MakeDate(uint mask)
    {
      uint year = ((mask >> 26) & 0x3f) + 2000;
      uint month = ((mask >> 22) & 0x0f);
      uint day = ((mask >> 17) & 0x1f);

      return (year << 16) | (month << 12) | (day << 4);
    }

    /// <summary>
    /// Takes the hour from bits 12-16, the minute from bits 6-11 and the second from bits 0-5, so
    /// 13:45:30 becomes 0x0D2D1E00.
    /// </summary>
    private uint MakeTime(uint mask)
    {
      uint hour = ((mask >> 12) & 0x1f);
      uint minute = ((mask >> 6) & 0x3f);
      uint second = ((mask >> 0) & 0x3f);

      return (hour << 24) | (minute << 16) | (second << 8);
    }

    // data recieved from the controller is unsigned
    // note that <offset> is the beginning, not the end of the record
    public override void RecieveSingleRecord(byte[] data, uint offset, uint index, bool overflow)
    {
      if (this.dlgmeth != null)
      {
        // Drops a record too short for the header; the ulong arithmetic keeps offset+17 from
        // wrapping around.
        if (data == null || (ulong)offset + 17UL > (ulong)data.LongLength)
          return;
        uint groupnumber = 0;
        uint alarmnumber = 0;
        uint moment = 0;
        uint zero1 = 0;
        uint zero2 = 0;
        byte _state = data[offset+8];
        uint datalen = 0;
        AlarmDataState state = AlarmDataState.Fired;
        // 0xff marks NewData with no values; otherwise bit 0 selects Repaired over Fired and bits
        // 1-6 give the value count, e.g. 0x07 means Repaired with 3 values.
        if (_state == 0xff)
        {
          state = AlarmDataState.NewData;
        }
        else
        {
          if ((_state & 0x01) == 0x01) 
            state = AlarmDataState.Repaired;
          datalen = (uint)((_state & 0x7e) >> 1);
        }
        if ((ulong)offset + 17UL + 4UL * datalen > (ulong)data.LongLength)
          return;
        double[] values = new double[datalen];

        unsafe
        {
          fixed( byte * pdata = &data[offset] )
            groupnumber = *(ushort*)(pdata+0);
          fixed( byte * pdata = &data[offset+2] )
            alarmnumber = *(ushort*)(pdata+0);
          fixed( byte * pdata = &data[offset+4] )
            moment = *(uint*)(pdata+0);
          fixed( byte * pdata = &data[offset+9] )
            zero1 = *(uint*)(pdata+0);
          fixed( byte * pdata = &data[offset+13] )
            zero2 = *(uint*)(pdata+0);
        }
        offset = offset + 4 + 4 + 4 + 4 + 1;

        for (uint i = 0; i < datalen; ++i)
        {
          unsafe
          {
            // Each value is read as an unsigned 32-bit word in machine byte order and stored as a
            // double.
            fixed (byte* pdata = &data[offset])
              values[i] = *(uint*)(pdata + 0);
          }
          offset = offset + 4;
        }

        LasalAlarmData almdata = new LasalAlarmData(groupnumber, alarmnumber, MakeDate(moment), MakeTime(moment), state, zero1, zero2, values);
        dlgmeth(almdata, null, 0, index, overflow);
      }
    }
  }
}
