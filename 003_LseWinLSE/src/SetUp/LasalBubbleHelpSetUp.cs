/*
 * Reads the bubble help settings from an LSE file in fixed field order: delay, remain time, font
 * scheme index, frame type, attributes and colors. Create returns the settings only when the read
 * leaves the file in a good state, otherwise null.
 */
#define LASALSHAREDLIB

using System;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.SetUp
{
#region classLasalBubbleHelpSetUp
    /// <summary>
    /// class LasalBubbleHelpSetUp
    /// </summary>
    internal class LasalBubbleHelpSetUp : ILasalBubbleHelpSetUp
    {
#region properties
        
        public UInt32 RemainTime {
            get; set;
        }

        /// <summary>
        /// delaytime im ms
        /// </summary>
        public UInt32 DelayTime {
            get; set;
        }
        
        public byte IndexFontScheme {
            get; set;
        }
        
        public byte FrameType {
            get; set;
        }

        public Properties.ILseAttribute Attrib {
            get; set;
        }

        public ILasalColorCollection Color {
            get; set;
        }
#endregion properties

#region functions

        /// <summary>
        /// The read order matches the file layout; skipping or reordering a field shifts every
        /// later value.
        /// </summary>
        private bool Read(LseFile file)
        {
            if (file.GetState()) {
                UInt32 value;
                file.Read32(out value);
                DelayTime = value;
                file.Read32(out value);
                // Remain times below 1000 are replaced by 20000: a stored 500 becomes 20000, and
                // 1500 is kept.
                RemainTime = (value >= 1000) ? value : 20000;
                byte b08;
                file.Read08(out b08);
                IndexFontScheme = b08;
                file.Read08(out b08);
                FrameType = b08;
                Attrib = Properties.LseAttribute.Create(file);
                Color = LasalColorCollection.Create(file);
            }
            return file.GetState();
        }


        public static LasalBubbleHelpSetUp Create(LseFile file)
        {
            LasalBubbleHelpSetUp ret = new LasalBubbleHelpSetUp();
            // Any read error gives null, so callers never get partly read settings.
            if (ret.Read(file) && file.GetState()) {
                return ret;
            }
            return null;
        }


        public LasalBubbleHelpSetUp()
        {
        }
#endregion

    }
#endregion
}
