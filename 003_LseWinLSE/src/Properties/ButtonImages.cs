/*
 * Holds the seven 16-bit image indices for a button's states, plus the content alignment. Create
 * reads the indices from a file and yields null when every one is 0xffff, the value the default
 * constructor puts in each. SetAlignment decodes a packed byte into horizontal and vertical
 * alignment. DeepCopy clones an instance through the protected copy constructor.
 */
using System.Windows.Controls;

using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Properties
{
    // class:   ButtonImages
    // purpose: image, color, font settings for buttons
    public class ButtonImages : IButtonImages
    {
        #region IButtonImages Member

        public ushort IndexImagePress { get; private set; }
        public ushort IndexImageRelease { get; private set; }
        public ushort IndexImageSelPress { get; private set; }
        public ushort IndexImageSelRelease { get; private set; }
        public ushort IndexImageInPress { get; private set; }
        public ushort IndexImageInRelease { get; private set; }

        /// <summary>
        /// The only index with a public setter; the others are fixed at construction.
        /// </summary>
        public ushort IndexImageDescribe { get; set; }

        public System.Windows.HorizontalAlignment HorizontalContentAlignment { get; private set; }
        public System.Windows.VerticalAlignment VerticalContentAlignment { get; private set; }

        #endregion

        #region construct
        public ButtonImages()
        {
            IndexImagePress = 0xffff;
            IndexImageRelease = 0xffff;
            IndexImageSelPress = 0xffff;
            IndexImageSelRelease = 0xffff;
            IndexImageInPress = 0xffff;
            IndexImageInRelease = 0xffff;
            IndexImageDescribe = 0xffff;
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center; 
        }

        /// <summary>
        /// Parameters start with the release index, not press, which matches the order Create reads
        /// them in; callers must keep that order.
        /// </summary>
        private ButtonImages(
            ushort i_release,
            ushort i_press,
            ushort i_sel_press,
            ushort i_sel_release,
            ushort i_in_press,
            ushort i_in_release,
            ushort i_describe
            )
        {
            IndexImagePress = i_press;
            IndexImageRelease = i_release;
            IndexImageSelPress = i_sel_press;
            IndexImageSelRelease = i_sel_release;
            IndexImageInPress = i_in_press;
            IndexImageInRelease = i_in_release;
            IndexImageDescribe = i_describe;
            HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            VerticalContentAlignment = System.Windows.VerticalAlignment.Center; 
        }

        /// <summary>
        /// Copies the alignments as well, which the chained constructor has just reset to Center.
        /// </summary>
        protected ButtonImages(ButtonImages src)
            : this(
                src.IndexImageRelease,
                src.IndexImagePress, 
                src.IndexImageSelPress, 
                src.IndexImageSelRelease,
                src.IndexImageInPress,
                src.IndexImageInRelease,
                src.IndexImageDescribe                
                )
        {
            HorizontalContentAlignment = src.HorizontalContentAlignment;
            VerticalContentAlignment = src.VerticalContentAlignment;        
        }

        public IButtonImages DeepCopy()
        {
            return new ButtonImages(this);
        }
        #endregion
        
        #region statics
        /// <summary>
        /// Reads seven consecutive 16-bit values: release, press, selected press, selected release,
        /// in press, in release, describe. Returns null when the first or last read fails, or when
        /// all seven equal 0xffff, so callers must handle null for buttons without images.
        /// </summary>
        public static ButtonImages Create(LseFile file)
        {
            ushort val;
            if (file.Read16(out val))
            {
                ushort h_press;
                file.Read16(out h_press);

                ushort h_sel_press;
                file.Read16(out h_sel_press);

                ushort h_sel_release;
                file.Read16(out h_sel_release);

                ushort h_in_press;
                file.Read16(out h_in_press);

                ushort h_in_release;
                file.Read16(out h_in_release);

                ushort i_describe;
                if (file.Read16(out i_describe))
                {
                    if (val != 0xffff ||
                        h_press != 0xffff ||
                        h_sel_press != 0xffff ||
                        h_sel_release != 0xffff ||
                        h_in_press != 0xffff ||
                        h_in_release != 0xffff ||
                        i_describe != 0xffff 
                        )
                    {
                        return new ButtonImages(val, h_press, h_sel_press, h_sel_release, h_in_press, h_in_release, i_describe);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Bits 2-3 select horizontal and bits 0-1 vertical alignment: 1 means Left or Top, 2 Right
        /// or Bottom, and 0 or 3 Center. E.g. 0x06 gives (6 &gt;&gt; 2) &amp; 3 = 1, Left, and 6
        /// &amp; 3 = 2, Bottom. Higher bits are ignored.
        /// </summary>
        public void SetAlignment(byte wose)
        {
            int h = (wose >> 2) & 3;
            switch (h)
            {
                case 1:
                    {
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
                        break;
                    }
                case 2:
                    {
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
                        break;
                    }
                default:
                    {
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                        break;
                    }
            }

            h = wose & 3;
            switch (h)
            {
                case 1:
                    {
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Top;
                        break;
                    }
                case 2:
                    {
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom;
                        break;
                    }
                default:
                    {
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                        break;
                    }
            }
        }
        #endregion
    }
}
