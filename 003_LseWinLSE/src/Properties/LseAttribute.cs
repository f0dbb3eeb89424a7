using LseWin.LSE.Miscellaneous;
using System.Windows;

namespace LseWin.LSE.Properties
{
	/// <summary>
	/// Given by LSE file for diagrams and function blocks.
	/// </summary>
	public class LseAttribute : ILseAttribute
	{
        /// <summary>
        /// Specifies alignment of content.
        /// </summary>
        public HorizontalAlignment HorizontalContentAlignment { get; private set; }

        /// <summary>
        /// Specifies alignment of content.
        /// </summary>
        public VerticalAlignment VerticalContentAlignment { get; private set; }

        /// <summary>
        /// inverts the fill color
        /// </summary>
        public bool FrameInvert { get; private set; }

        /// <summary>
        /// 0:transparent 1:white 20:black 31:random
        /// </summary>
        public byte Pattern { get; private set; }

        /// <summary>
        /// line witdh of border
        /// </summary>
        public uint Thickness { get; private set; }

		/// <summary>
		/// Standard Lse attribut.
		/// </summary>
        public LseAttribute()
        {
            HorizontalContentAlignment = HorizontalAlignment.Left;
            VerticalContentAlignment = VerticalAlignment.Top;
            FrameInvert = false;
            Pattern = 0;
            Thickness = 1;
        }

		/// <summary>
		/// Decodes the attribute value
		/// </summary>
		/// <param name="attrib">Attribute value</param>
        private LseAttribute(uint attrib)
        {
            uint tmp;

            // Bits 16–17 set horizontal alignment: 1 is right, 2 is center, and 0 or 3 is left.
            switch (attrib & 0x00030000)
            {
                case 0x00010000:
                    this.HorizontalContentAlignment = HorizontalAlignment.Right;
                    break;
                case 0x00020000:
                    this.HorizontalContentAlignment = HorizontalAlignment.Center;
                    break;
                default:
                    this.HorizontalContentAlignment = HorizontalAlignment.Left;
                    break;
            }

            // Bits 20–21 set vertical alignment: 1 is bottom, 2 is center, and 0 or 3 is top.
            switch (attrib & 0x00300000)
            {
                case 0x00100000:
                    this.VerticalContentAlignment = VerticalAlignment.Bottom;
                    break;
                case 0x00200000:
                    this.VerticalContentAlignment = VerticalAlignment.Center;
                    break;
                default:
                    this.VerticalContentAlignment = VerticalAlignment.Top;
                    break;
            }

            this.FrameInvert = ((attrib & 0x00000020) == 0x00000020);

            // Bits 8–12 give a pattern from 0 to 31.
            this.Pattern = (byte)((attrib >> 8) & 0x0000001F);

            // Bits 24–27 give the border width. A value of 0 is raised to 1, so the width is
            // always between 1 and 15. Example: 0x03000000 gives a width of 3.
            tmp = (attrib >> 24) & 0x0000000F;

            if (tmp < 1)
            {
                tmp = 1;
            }

            this.Thickness = tmp;
        }

		/// <summary>
		/// clones the object
		/// </summary>
		/// <param name="src">object to clone</param>
        protected LseAttribute(LseAttribute src)
        {
            HorizontalContentAlignment = src.HorizontalContentAlignment;
            VerticalContentAlignment = src.VerticalContentAlignment;
            FrameInvert = src.FrameInvert;
            Pattern = src.Pattern;
            Thickness = src.Thickness;
        }

		/// <summary>
		/// Clones this object
		/// </summary>
		/// <returns>cloned object</returns>
        public ILseAttribute DeepCopy()
        {
            return new LseAttribute(this);
        }

		/// <summary>
		/// Reads an attribute from a LSE file.
		/// </summary>
		/// <param name="file">File class of LSE file</param>
		/// <returns></returns>
        public static LseAttribute Create(LseFile file)
        {
            uint attrib = 0;

            file.Read32(out attrib);

            return new LseAttribute(attrib);
        }
    }
}
