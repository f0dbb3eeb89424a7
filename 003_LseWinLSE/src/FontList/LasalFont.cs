/*
 * Describes a display font for the project's font list and loads it from a binary font file.
 * Create decodes size, attribute flags and face name, and SetFontProperties derives the WPF
 * FontFamily, the Typeface, the size in device-independent units and the line Height. If reading
 * fails, Create falls back to arial at size 10. The label is the font's identity in the list and
 * is separate from the face Name.
 */
using System;
using System.Windows.Media;
using System.Globalization;
using System.Windows;

using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.FontList
{
    // class:   LasalFont
    // purpose: provides ILasalFont
    // use:     common
    internal class LasalFont : ILasalFont, IListMember, IDisposable
    {
        public FontFamily FontFamily { get; private set; }

        public double FontSize { get; private set; }

        public bool Bold { get; private set; }

        public bool Italic { get; private set; }

        public bool Underline { get; private set; }

        public bool Shadow { get; private set; }
        
        public bool Monospace { get; private set; }

        public Typeface TypeFace { get; private set; }

        #region ILasalFont Member

        public string Name { get; set; }

        public double Height { get; private set; }

        public double FontPtSize { get; private set; }

        public CultureInfo CultureInfo { get; private set; }

        public FlowDirection FlowDirection { get; private set; }

        #endregion

        #region ILasalListMember Member

        /// <summary>
        /// The hash is taken from the label, not from Name; a null label throws here.
        /// </summary>
        public int GetCrcOfMember()
        {
            return label.GetHashCode();
        }

        public string GetLabelOfMember()
        {
            return label;
        }

        public void SetLabelOfMember(string name)
        {
            label = name;
        }

        #endregion

        #region IDisposable Member

        public void Dispose()
        {
        }

        #endregion

        #region members

        private ILasalProject project;
        private string label;

        #endregion
        
        #region construct

        /// <summary>
        /// Until SetFontProperties runs, FontFamily and TypeFace are null, FontPtSize is 0 and
        /// Height is 16.
        /// </summary>
        public LasalFont(ILasalProject main, string plabel)
        {
            project = main;
            label = plabel;
            Name = "Arial";
            FontSize = 10;
            Bold = false;
            Italic = false;
            Underline = false;
            Shadow = false;
            Monospace = false;
            FontFamily = null;
            TypeFace = null;
            Height = 16;            
        }
        #endregion

        #region public
        /// <summary>
        /// Always returns true. FontSize keeps the raw size, while FontPtSize converts it as
        /// points: FontSizeConverter reads "10pt" as 10 × 96 / 72 ≈ 13.33 device-independent units,
        /// and Height is then 13.33 × 1.6 ≈ 21.33.
        /// </summary>
        public bool SetFontProperties(string pname, uint psize, bool pbold, bool pitalic, bool punderline)
        {
            Name = pname;
            FontSize = psize;
            Bold = pbold;
            Italic = pitalic;
            Underline = punderline;
            Monospace = false;

            // set fontFamily
            FontFamily = new FontFamily(Name);
            if (FontFamily == null)
            {
                FontFamily = new FontFamily("Arial");
                if (FontFamily == null)
                {
                    FontFamily = new FontFamily();
                }
            }

            TypeFace = new Typeface(Name);

            // Get font size
            FontPtSize = Convert.ToDouble(new FontSizeConverter().ConvertFrom(psize + "pt"));
            CultureInfo = CultureInfo.GetCultureInfo(1031);
            // FlowDirection is never assigned in this class, so it keeps the enum default
            // LeftToRight.
            FormattedText ft = new FormattedText("Evnofen", CultureInfo, FlowDirection, TypeFace, FontPtSize, new SolidColorBrush());

            Height = FontPtSize * 1.6;

            return true;
        }
        #endregion

        #region statics

        /// <summary>
        /// Builds a font from the file dp + ne. Bold, italic and underline are set only when every
        /// bit of the matching LasalFontAttrib mask is present in attrib. A null ne, an unreadable
        /// file or a null name all end in the arial fallback, which still keeps those attribute
        /// flags.
        /// </summary>
        public static LasalFont Create(ILasalProject main, string dp, string ne, uint attrib, String plabel)
        {
            LasalFont ft = new LasalFont(main, plabel);

            bool retval = false;

            bool pbold = (attrib & (uint)LasalFontAttrib.VFT_BOLD) == (uint)LasalFontAttrib.VFT_BOLD ? true : false;
            bool pitalic = (attrib & (uint)LasalFontAttrib.VFT_ITALIC) == (uint)LasalFontAttrib.VFT_ITALIC ? true : false;
            bool punderline = (attrib & (uint)LasalFontAttrib.VFT_UNDERLINE) == (uint)LasalFontAttrib.VFT_UNDERLINE ? true : false;

            if (ne != null)
            {
                LseFile file = new LseFile(main);
                if (file.OpenBinary(dp + ne, 0x131))
                {
                    // File layout read here: 68 bytes skipped, a 16-bit size, 186 more bytes
                    // skipped, then a 48-byte ASCII face name, which is lowercased before use.
                    file.Skip(68);

                    ushort psize;
                    if (file.Read16(out psize))
                    {
                        file.Skip(186);

                        String pname;
                        if (file.ReadASCII(out pname, 48))
                        {
                            if (pname != null)
                            {
                                retval = ft.SetFontProperties(pname.ToLower(), psize, pbold, pitalic, punderline);
                            }
                        }
                    }
                }

                // Close is called whether or not OpenBinary succeeded.
                file.Close();
            }

            if (retval == false)
            {
                ft.SetFontProperties("arial", 10, pbold, pitalic, punderline);
            }

            return ft;
        }

	    #endregion
    }
}
