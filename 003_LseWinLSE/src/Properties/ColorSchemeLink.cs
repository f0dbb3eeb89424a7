/*
 * A color property that can be bound to a color scheme. A fixed RGB color read from the file
 * serves as the fallback. When a scheme link is present and evaluates to an immediate color, Call
 * returns that palette color instead.
 */
using System.Windows.Media;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Properties
{
    public class ColorSchemeLink : IColorSchemeLink
    {
        protected Color color;
        protected ISchemeLink schemeLink;

        public ColorSchemeLink()
        {
            // A default Color has alpha 0, so IsTransparent is true until ReadRGB sets a color.
            color = new Color();
            schemeLink = null;
        }
		
        protected ColorSchemeLink(ColorSchemeLink src)
        {
            color = Color.FromArgb(src.color.A, src.color.R, src.color.G, src.color.B);
            schemeLink = null;
            // The scheme link is deep-copied so that the copy carries its own link object.
            if (src.schemeLink != null)
                schemeLink = src.schemeLink.DeepCopy();
        }

        // ICOLORSCHEMELINK ---------------------------------------------------
        public IColorSchemeLink DeepCopy()
        {
            return new ColorSchemeLink(this);
        }
		
        public bool IsTransparent()
        {
            if (color.A == 0)
            {
                return true;
            }
			
            return false;
        }

        public bool ReadRGB(LseFile file)
        {
            return file.ReadRGB16(out color);
        }

        public bool ReadSchemeLink(LseFile file)
        {
            schemeLink = SchemeLink.Create(file, AnyThingIma.IDENT_COLOR_SCHEME,
                true);

            return file.GetState();
        }

        public static IColorSchemeLink Create(LseFile file)
        {
            ColorSchemeLink color = new ColorSchemeLink();

            if (color.ReadRGB(file))
            {
                // Layout: a 16-bit color, two pad bytes, then the scheme link.
                file.Skip(2); // PAD

                if (color.ReadSchemeLink(file) && file.GetState())
                {
                    return color;
                }
            }
            // The instance is returned even if a read failed; callers learn of failures through
            // the file state.
            return color;
        }

        public virtual bool Overload(uint loader, ILasalProject main)
        {
            // Without a scheme link there is nothing to overload, so the result is false.
            return (schemeLink != null) && schemeLink.Overload(loader, main);
        }
		
        public Color Call(ILasalProject main)
        {
            IAnyThing schemeLinkresult;

            if (schemeLink != null)
            {
                // A failed call, or any result kind other than an immediate color, falls back to
                // the static color.
                if (schemeLink.Call(out schemeLinkresult, null, main) &&
                    schemeLinkresult.Ima == AnyThingIma.IMMEDIATE_COLOR)
                {
                    return main.ColorPalette.MakeColor((ushort)schemeLinkresult.Value);
                }
            }
			
            return color;
        }

        public Color GetStaticColor()
        {
            return color;
        }
    }
}
