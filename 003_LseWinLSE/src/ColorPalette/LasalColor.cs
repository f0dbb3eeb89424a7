/*
 * Holds one palette colour in two forms: an opaque 32-bit WPF colour and a 16-bit RGB565 index. It
 * also carries a label used as its list-member name. Create reads three bytes, red then green then
 * blue, from an LSE file and fills both forms.
 */
using System.Windows;

using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.ColorPalette
{
    class LasalColor : ILasalColor
    {

        public System.Windows.Media.Color Color { get; set; }
        public uint LseColorIndex { get; set; }

        private string label;


        /// <summary>
        /// The hash of the label serves as this member's CRC value.
        /// </summary>
        public int GetCrcOfMember()
        {
           return label.GetHashCode();
        }

        public string GetLabelOfMember()
        {
            return this.label;
        }

        public void SetLabelOfMember(string name)
        {
            this.label = name;
        }


        public void Dispose()
        {

        }

        public LasalColor(System.Windows.Media.Color col)
        {
            this.label = null;
            this.Color = col;
            // uint.MaxValue marks a colour that was not built by Create.
            this.LseColorIndex = uint.MaxValue;
        }



        public static LasalColor Create(LseFile file)
        {
            if (file.GetState())
            {
                byte red, green, blue;
                file.Read08(out red);
                file.Read08(out green);
                file.Read08(out blue);

                LasalColor newcolor = new LasalColor(new System.Windows.Media.Color() { R = red, G = green, B = blue, A = 255 });
                //RGB565
                //new pictures based on WPF requires 32-bit colors
                uint r = ((uint)red) >> 3;
                uint g = ((uint)green) >> 2;
                uint b = ((uint)blue) >> 3;

                // Packs 5 bits of red, 6 of green and 5 of blue. For example, red 255, green 128,
                // blue 0 gives r 31, g 32, b 0, so the index is (31<<11) | (32<<5) = 63488 + 1024
                // = 64512.
                newcolor.LseColorIndex = (r << 11) | (g << 5) | b;
                return newcolor;
            }
            else
            {
                // A file already in an error state yields null and nothing is read.
                return null;
            }
        }




    } //class LasalColor
} //namespace
