/*
 * Builds the display line of an alarm received from a controller. It starts with the formatted
 * date and time, then adds "station:number", then adds the configured text with its parameters
 * filled in when that text can be resolved. For example, station 3 and alarm number 17 give
 * "<date> <time> 3:17 <text>".
 */
using LseWin.LSE.Alarms;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Messages
{
    /// <summary>
    /// Alarm received from a controller: its date and time, station, alarm number and the
    /// configured text, whose %p placeholders take the alarm's parameters.
    /// </summary>
    internal class LasalMessageAlarm : LasalMessageBase
    {
        private ILasalAlarmData plcdata;
        private ILasalAlarmConfig config;
        private uint station;

        public LasalMessageAlarm(ILasalAlarmData plcdata, ILasalAlarmConfig config, uint station)
            : base(LasalMessageType.Alarm)
        {
            this.plcdata = plcdata;
            this.config = config;
            this.station = station;
        }

        public override string GetText(ILasalProject main)
        {
            string line = main.Library.FormatDate(plcdata.LasalDate, 1) + " " + main.Library.FormatTime(plcdata.LasalTime, 1);
            line = line + " " + station.ToString() + ":" + plcdata.Number.ToString();
            // Stays null when the config or its Text is missing or the text pool finds nothing;
            // the line then ends at the alarm number, with no trailing space.
            string text = null;
            if (config != null && config.Text != null)
            {
                text = main.TextPool.Get((IAnyThing)config.Text);
                if (text != null)
                {
                    // The placeholders are filled from the alarm's own parameters, using the
                    // variable labels stored with the configured text.
                    text = main.Library.FormatParameterString(text, config.Text.MemVarlabel, plcdata.Parameter);
                }
            }
            if (text != null)
            {
                line = line + " " + text;
            }
            return line;
        }
    }
}
