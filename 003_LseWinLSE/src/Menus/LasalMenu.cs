/*
 * Reads one popup menu record from an LseFile in fixed field order and holds its layout, colour
 * links and lines. It can deep-copy itself, overload its parts and pick the lines to show. MemLine
 * stays null until Read finds a line count, so until then GetActItems gives an empty array and
 * Overload touches no lines. DeepCopy gives an independent object, so a caller can overload its
 * copy without changing the menu held in the project. The label is set only through
 * SetLabelOfMember, and GetCrcOfMember is derived from it.
 */
using System.Collections.Generic;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Menus
{
    /// <summary>
    /// A popup menu: layout, colours and its lines. Record layout in the menu list file: server
    /// VarLabel, X and Y (signed 16 bit), width, height and line height (16 bit), font scheme and
    /// frame type (8 bit), attribute (32 bit), the seven colour links (text, text background,
    /// inactive text, bar, bar background, frame top-left, frame bottom-right), a 16-bit line
    /// count and the lines (LasalMenuLine). The label comes from the list's label block.
    /// </summary>
    internal class LasalMenu : ILasalMenu
    {
        /// <summary>
        /// Used to evaluate line states and to overload links; a copy shares the same project
        /// rather than copying it.
        /// </summary>
        private ILasalProject project;
        /// <summary>
        /// Read never sets this, so it stays null until SetLabelOfMember is called.
        /// </summary>
        private string label;

        public ILasalMenuLine[] MemLine { get; private set; }
        public byte IndexFontscheme { get; private set; }
        public ILseAttribute Attrib { get; private set; }
        public int X { get; private set; }
        public int Y { get; private set; }
        public uint LineHeight { get; private set; }
        public uint Width { get; private set; }
        public uint Height { get; private set; }
        public IColorSchemeLink ColorText { get; private set; }
        public IColorSchemeLink ColorTextBackground { get; private set; }
        public IColorSchemeLink ColorTextInactive { get; private set; }
        public IColorSchemeLink ColorBar { get; private set; }
        public IColorSchemeLink ColorBarBackground { get; private set; }
        public IColorSchemeLink ColorFrameTl { get; private set; }
        public IColorSchemeLink ColorFrameBr { get; private set; }
        public IVarLabel Server { get; private set; }
        public byte Frametype { get; private set; }
        public string Label { get { return label; } }

        public LasalMenu(ILasalProject main)
        {
            project = main;
            label = null;
            MemLine = null;
        }

        /// <summary>
        /// Value fields are copied as they are, and each non-null reference part is deep-copied;
        /// null parts and null line entries stay null in the copy.
        /// </summary>
        protected LasalMenu(LasalMenu src)
        {
            project = src.project;
            label = src.label;
            IndexFontscheme = src.IndexFontscheme;
            X = src.X;
            Y = src.Y;
            LineHeight = src.LineHeight;
            Width = src.Width;
            Height = src.Height;
            Frametype = src.Frametype;
            Attrib = (src.Attrib != null) ? src.Attrib.DeepCopy() : null;
            Server = (src.Server != null) ? src.Server.DeepCopy() : null;
            ColorText = Copy(src.ColorText);
            ColorTextBackground = Copy(src.ColorTextBackground);
            ColorTextInactive = Copy(src.ColorTextInactive);
            ColorBar = Copy(src.ColorBar);
            ColorBarBackground = Copy(src.ColorBarBackground);
            ColorFrameTl = Copy(src.ColorFrameTl);
            ColorFrameBr = Copy(src.ColorFrameBr);
            MemLine = null;
            if (src.MemLine != null)
            {
                MemLine = new ILasalMenuLine[src.MemLine.Length];
                for (int i = 0; i < MemLine.Length; i++)
                {
                    if (src.MemLine[i] != null)
                    {
                        MemLine[i] = src.MemLine[i].DeepCopy();
                    }
                }
            }
        }

        private static IColorSchemeLink Copy(IColorSchemeLink src)
        {
            return (src != null) ? src.DeepCopy() : null;
        }

        public ILasalMenu DeepCopy()
        {
            return new LasalMenu(this);
        }

        public bool Read(LseFile file)
        {
            short s16;
            ushort u16;
            byte u8;
            // The reads must follow the record layout exactly, because each read advances the file
            // and any reordering shifts every later field. The return values of the single reads
            // are not checked here; the file state returned at the end reports a failure.
            Server = VarLabel.Create(file);
            // X and Y are read as signed 16-bit values, so they can be negative; width, height and
            // line height are read unsigned.
            file.Read16(out s16);
            X = s16;
            file.Read16(out s16);
            Y = s16;
            file.Read16(out u16);
            Width = u16;
            file.Read16(out u16);
            Height = u16;
            file.Read16(out u16);
            LineHeight = u16;
            file.Read08(out u8);
            IndexFontscheme = u8;
            file.Read08(out u8);
            Frametype = u8;
            Attrib = LseAttribute.Create(file);
            ColorText = ColorSchemeLink.Create(file);
            ColorTextBackground = ColorSchemeLink.Create(file);
            ColorTextInactive = ColorSchemeLink.Create(file);
            ColorBar = ColorSchemeLink.Create(file);
            ColorBarBackground = ColorSchemeLink.Create(file);
            ColorFrameTl = ColorSchemeLink.Create(file);
            ColorFrameBr = ColorSchemeLink.Create(file);
            // If the count cannot be read, MemLine keeps its previous value: null for a fresh
            // menu, or the old lines when Read runs again.
            if (file.Read16(out u16))
            {
                MemLine = new ILasalMenuLine[u16];
                for (ushort i = 0; i < u16 && file.GetState(); i++)
                {
                    MemLine[i] = LasalMenuLine.Create(file);
                }
            }
            // The file state after all reads, so a failure in any earlier field also gives false.
            return file.GetState();
        }

        /// <summary>
        /// The lines to show: a line whose check bit is off or whose state scheme says invisible
        /// (OnFalse) is left out; an inactive line (OnTrue) stays and is drawn with
        /// ColorTextInactive.
        /// </summary>
        public ILasalMenuLine[] GetActItems()
        {
            List<ILasalMenuLine> act = new List<ILasalMenuLine>();
            if (MemLine != null)
            {
                foreach (ILasalMenuLine line in MemLine)
                {
                    if (line != null)
                    {
                        // The state is evaluated against the project on every call, so the result
                        // can change between calls as the variables behind it change.
                        StateSchemeResult state = line.GetState(project);
                        if (state != StateSchemeResult.CheckBit && state != StateSchemeResult.OnFalse)
                        {
                            act.Add(line);
                        }
                    }
                }
            }
            return act.ToArray();
        }

        /// <summary>
        /// All parts are overloaded; true if any took the overload.
        /// </summary>
        public bool Overload(uint loader)
        {
            bool ret = false;
            if (Server != null && Server.Overload(loader, project))
            {
                ret = true;
            }
            // Holds the current link references, so anything Overload changes inside a link is
            // also seen through the property. Attrib is not among the parts that are overloaded.
            IColorSchemeLink[] colors = { ColorText, ColorTextBackground, ColorTextInactive, ColorBar, ColorBarBackground, ColorFrameTl, ColorFrameBr };
            foreach (IColorSchemeLink color in colors)
            {
                if (color != null && color.Overload(loader, project))
                {
                    ret = true;
                }
            }
            if (MemLine != null)
            {
                foreach (ILasalMenuLine line in MemLine)
                {
                    // The loop keeps going after a part returns true, so later lines are
                    // overloaded as well; ret only collects the results.
                    if (line != null && line.Overload(loader, project))
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        public int GetCrcOfMember()
        {
            // Menus with the same label give the same value, and a menu without a label gives 0.
            return (label != null) ? label.GetHashCode() : 0;
        }

        public string GetLabelOfMember()
        {
            return label;
        }

        public void SetLabelOfMember(string name)
        {
            label = name;
        }

        public void Dispose()
        {
            // nothing held outside managed memory
        }
    }
}
