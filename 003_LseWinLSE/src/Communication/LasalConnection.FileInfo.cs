using System;
using OnlineEvnofen.Lasal32;

namespace LseWin.LSE.Communication
{
    internal partial class LasalConnection
    {
        /// <summary>
        /// Length, attributes and the modify date and time (raw halves of the controller's packed
        /// value, date high, time low) of a file on the station's controller.
        /// </summary>
        public bool GetFileInfoFromPlc(UInt32 station, string dpne, out UInt32 length, out UInt32 date, out UInt32 time, out DDeAttribute attribute)
        {
            LasalOnlinePort port = GetPort(station);
            UInt32 ctime, mtime;
            if (port != null && port.GetFileInfo(out length, out ctime, out mtime, out attribute, dpne))
            {
                date = mtime >> 16;
                time = mtime & 0xFFFF;
                return true;
            }
            length = 0;
            date = 0;
            time = 0;
            attribute = DDeAttribute.None;
            return false;
        }
    }
}
