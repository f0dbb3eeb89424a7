/*
 * Gives one place to reach a project's fonts and font schemes, and every call is passed on to the
 * project's FontList or FontScheme. Fonts can be read by index or by label, replaced, or added. A
 * new font is first built as a LasalFont and is stored only if its properties are accepted. A font
 * scheme resolves to a font through the scheme's Call for the current text language.
 */
using System;
using LseWin.LSE.Schemes;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.FontList
{
    class LasalFontService : ILasalFontService
    {
        private ILasalProject project;

        public LasalFontService(ILasalProject main)
        {
            project = main;
        }
        public ILasalFont FontSchemeGetFont(UInt32 index_fontscheme)
        {
            // The label carries the project's current language index, so the font returned for a
            // scheme can differ from one language to another.
            IVarLabel label = new VarLabel(VarLabelIma.SCHEME_Label, project.TextPool.ActualLanguageIndex);
            IListMember mem_font;
            project.FontScheme.Call(out mem_font, index_fontscheme, label);
            // Returns null when the scheme yields no member or when the member is not a font.
            return mem_font as ILasalFont;
        }
        public ILasalFont FontSchemeGetFont(String label_fontscheme)
        {
            // The label is turned into an index first, so both overloads share one lookup path.
            UInt32 fontscheme_index = project.FontScheme.GetIndex(label_fontscheme);
            return FontSchemeGetFont(fontscheme_index);
        }
        public ILasalFont Get(UInt32 index)
        {
            return project.FontList.Get(index) as ILasalFont;
        }
        public ILasalFont Get(String label)
        {
            return project.FontList.Get(label) as ILasalFont;
        }
        public UInt32 GetIndex(String label)
        {
            return project.FontList.GetIndex(label);
        }
        public String GetLabel(UInt32 index)
        {
            return project.FontList.GetLabel(index);
        }
        public UInt32 GetAmount()
        {
            return project.FontList.GetAmount();
        }
        public Boolean XChange(UInt32 fontindex, String fontfilename, UInt32 size, Boolean bold, Boolean italic, Boolean underline)
        {
            // This only checks that the index names a font; the replacement itself goes through
            // the label overload, which looks the font up again by its label.
            ILasalFont mem_font = project.FontList.Get(fontindex) as ILasalFont;
            if (mem_font != null)
            {
                return XChange(project.FontList.GetLabel(fontindex), fontfilename, size, bold, italic, underline);
            }
            return false;
        }
        public Boolean XChange(String fontlabel, String fontfilename, UInt32 size, Boolean bold, Boolean italic, Boolean underline)
        {
            if (project.FontList.Get(fontlabel) != null)
            {
                // The replacement is a new object with the same label, so XChange swaps it in
                // under that label instead of changing the old font in place.
                LasalFont tmp_font = new LasalFont(project, fontlabel);
                if (tmp_font.SetFontProperties(fontfilename, size, bold, italic, underline))
                {
                    return project.FontList.XChange(fontlabel, tmp_font);
                }
            }
            return false;
        }
        public Boolean Add(String fontlabel, String fontfilename, UInt32 size, Boolean bold, Boolean italic, Boolean underline)
        {
            LasalFont tmp_font = new LasalFont(project, fontlabel);
            if (tmp_font.SetFontProperties(fontfilename, size, bold, italic, underline))
            {
                return project.FontList.Add(tmp_font);
            }
            return false;
        }
        public ILasalScheme FontSchemeAdd(String label)
        {
            if (label != null)
            {
                // A scheme is added only when the label is non-null and not yet taken; a duplicate
                // label returns null, not the existing scheme.
                if (project.FontScheme.Get(label) == null)
                {
                    ILasalScheme mem_scheme = new LasalScheme(project);
                    mem_scheme.SetLabelOfMember(label);
                    if(project.FontScheme.Add(mem_scheme))
                    {
                        return mem_scheme;
                    }
                }
            }
            return null;
        }
        public ILasalScheme FontSchemeGet(String label)
        {
            return project.FontScheme.Get(label) as ILasalScheme;
        }
        public ILasalScheme FontSchemeGet(UInt32 index)
        {
            return project.FontScheme.Get(index) as ILasalScheme;
        }
        public String FontSchemeGetLabel(UInt32 index)
        {
            return project.FontScheme.GetLabel(index);
        }
        public UInt32 FontSchemeGetIndex(String label)
        {
            return project.FontScheme.GetIndex(label);
        }
    }
}
