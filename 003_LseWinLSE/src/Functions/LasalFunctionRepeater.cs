/*
 * Repeats a picture function while a trigger stays active. RunFirst makes the first call and
 * reports whether repetition is wanted. The caller then polls RunRepeat, which calls the function
 * again, and optionally sets a server variable, each time the tick interval set by the trigger
 * type has passed since the last call. The 500 ms trigger then switches itself to the 100 ms
 * interval.
 */
using System;
using System.Windows;

namespace LseWin.LSE.Functions
{
    public class LasalFunctionRepeater : ILasalFunctionRepeater
    {
        private const long ms500 = 5000000;
        private const long ms100 = 1000000;
        private const long ms2 = 2000;

        /// <summary>
        /// timex holds the DateTime tick count of the last call; timediff is the number of 100 ns
        /// ticks required between calls, with 0 meaning RunRepeat never fires.
        /// </summary>
        private long timex;
        private long timediff;
        private HotKeys.ETriggerType trigger_type;
        private LseWin.LSE.Properties.ILseFunct function;
        private LseWin.LSE.Picture.ILasalPicture picture;
        private LseWin.LSE.Properties.IVarLabel server;
        private double server_value;

        public LasalFunctionRepeater(HotKeys.ETriggerType trigger, LseWin.LSE.Properties.ILseFunct funct, LseWin.LSE.Picture.ILasalPicture picwin, LseWin.LSE.Properties.IVarLabel svr, double svr_value)
        {
            function = funct;
            picture = picwin;
            trigger_type = trigger;
            timex = DateTime.Now.Ticks;
            server = svr;
            server_value = svr_value;
            // Maps the trigger to a tick interval, e.g. Msg500ms gives 5,000,000 ticks; every
            // other trigger type gets 0, so RunRepeat never fires for it.
            if (trigger == HotKeys.ETriggerType.Msg500ms)
            {
                timediff = ms500;
            }
            else if (trigger == HotKeys.ETriggerType.Msg100ms)
            {
                timediff = ms100;
            }
            else if (trigger == HotKeys.ETriggerType.Msg2ms)
            {
                timediff = ms2;
            }
            else
            {
                timediff = 0;
            }
        }

        public LasalFunctionRepeater(HotKeys.ETriggerType trigger, LseWin.LSE.Properties.ILseFunct funct, LseWin.LSE.Picture.ILasalPicture picwin) : this(trigger, funct, picwin, null, 0) { }
        
        public Boolean RunFirst(LseWin.LSE.Project.ILasalProject main)
        {
            if (function != null)
            {
                function.Call(main, picture);
            }
            // Restarting the timer here makes the first repeat wait a full interval after this
            // call.
            timex = DateTime.Now.Ticks;
            // True for every trigger except Pressed.
            return trigger_type != HotKeys.ETriggerType.Pressed;
        }

        public Boolean RunRepeat(LseWin.LSE.Project.ILasalProject main)
        {
            if (timediff != 0)
            {
                DateTime now = DateTime.Now;
                // With Msg500ms the first repeat fires once 5,000,000 ticks have passed since
                // RunFirst.
                if (now.Ticks - timex >= timediff)
                {
                    timex = DateTime.Now.Ticks;
                    if (function != null)
                    {
                        function.Call(main, picture);
                    }
                    if (server != null)
                    {
                        // The server variable is written only on repeats, never in RunFirst.
                        main.VariableList.SetValue(server, server_value);
                    }
                    // A held Msg500ms trigger fires first after 500 ms and then every 100 ms,
                    // since the interval shortens after the first repeat.
                    if (timediff == ms500)
                    {
                        timediff = ms100;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
