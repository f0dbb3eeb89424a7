/*
 * Extends ColorSchemeLink with a cached current color, so that callers polling it learn whether
 * the scheme-resolved color has changed.
 */
using System.Windows.Media;
using LseWin.LSE.Project;

namespace LseWin.LSE.Properties
{
    public class ColorSchemeLinkM : ColorSchemeLink, IColorSchemeLinkM
    {
        private Color act_color;

        public ColorSchemeLinkM()
        {
            act_color = new Color();
        }
		
        protected ColorSchemeLinkM(ColorSchemeLinkM src) : base(src)
        {
            act_color = src.act_color;
        }

        /// <summary>
        /// Hides rather than overrides the base DeepCopy, so a call made through a ColorSchemeLink
        /// reference returns a plain ColorSchemeLink.
        /// </summary>
        public new IColorSchemeLinkM DeepCopy()
        {
            return new ColorSchemeLinkM(this);
        }

        public Color Call(ref bool has_changed, ILasalProject main)
        {
            if (schemeLink != null)
            {
                Color tmp_color = Call(main);

                if (tmp_color != act_color)
                {
                    // has_changed is only ever set to true, never cleared, so the caller must
                    // reset it. Without a scheme link no change is reported.
                    has_changed = true;
                    act_color = tmp_color;
                }
				
                return act_color;
            }
            else
            {
                act_color = color;
                return act_color;
            }

        }

        public Color Get()
        {
            return act_color;
        }
    }
}
