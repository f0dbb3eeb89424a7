/*
 * Static text element loaded from the project file in a fixed field order, with colors read as RGB
 * values and, for colored files, as scheme links as well. Overload is filtered by a 16-bit summary
 * mask and passed on to the text parameter and each color link. ElementDynamic works out the text
 * to show and pushes only changed text, font and colors to the label control, returning whether
 * anything changed.
 */
using LseWin.LSE.FontList;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Picture;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
    class CPicText : CPicBase, IPicText
    {
        /// <summary>
        /// Color sources resolved on each update by calling them with the project.
        /// </summary>
        public IColorSchemeLink ColorBackground { get; set; }
        public IColorSchemeLink ColorHatch { get; set; }
        public IColorSchemeLink ColorFrameTopLeft { get; set; }
        public IColorSchemeLink ColorFrameBottomRight { get; set; }
        public IColorSchemeLink ColorText { get; set; }

        // protected/internal data
        public IAnyPara Text { get; set; }
        /// <summary>
        /// Frame style byte from the file, kept by deep copy.
        /// </summary>
        public byte FrameType { get; set; }
        /// <summary>
        /// Index passed to the font service to get the label's font.
        /// </summary>
        public byte IndexFontscheme { get; set; }

        private ushort summary = 0;                // summary loader mask
        private ushort fillcharacter;              // only for fixed font
        private bool lock_overload = false;        // lock overload of the control until ElementEnd

        public CPicText(LseFile file, bool iscolored, ILasalProject main)
            :base(main)
        {
            ColorSchemeLink color_bcg = new ColorSchemeLink();
            ColorSchemeLink color_hatch = new ColorSchemeLink();
            ColorSchemeLink color_lt = new ColorSchemeLink();
            ColorSchemeLink color_rb = new ColorSchemeLink();
            ColorSchemeLink color_txt = new ColorSchemeLink();

            // Each read consumes the next field, so this order must match the file layout exactly.
            this.Chkbit = ChkBitLinkM.Create(file);
            this.Attrib = LseAttribute.Create(file);

            color_bcg.ReadRGB(file);
            color_hatch.ReadRGB(file);
            // The frame colors come in the order bottom-right, then top-left.
            color_rb.ReadRGB(file);
            color_lt.ReadRGB(file);
            color_txt.ReadRGB(file);
            
            // Two bytes at this point are not used.
            file.Skip(2);

            Room = LasalRoom.Create(file);

            this.Text = AnyPara.Create(file);

            byte ftmp;
            file.Read08(out ftmp);
            
            IndexFontscheme = ftmp;

            file.Read16(out summary);

            this.Statescheme = StateSchemeLinkM.Create(file);

            byte frametmp;
            file.Read08(out frametmp);
            
            
            FrameType = frametmp;

            ushort fc;
            file.Read16(out fc);

            // A space fill character is stored as 0.
            if (fc == 0x20) // ' '
                fc = 0;

            this.fillcharacter = fc;

            file.Skip(1);    // fall through

            //  no effect here
            file.ReadBool08(out this.lock_overload);

            // The scheme links come in yet another order: hatch, background, text, top-left,
            // bottom-right.
            if (iscolored)
            {
                // color like in 3000
                color_hatch.ReadSchemeLink(file);
                color_bcg.ReadSchemeLink(file);
                color_txt.ReadSchemeLink(file);
                color_lt.ReadSchemeLink(file);
                color_rb.ReadSchemeLink(file);
            }

            // The load constructor always sets all five colors, which the color calls in
            // ElementDynamic rely on.
            this.ColorBackground = color_bcg;
            this.ColorHatch = color_hatch;
            this.ColorFrameTopLeft = color_lt;
            this.ColorFrameBottomRight = color_rb;
            this.ColorText = color_txt;
        }

        // ctors for deepcopy
        protected CPicText(CPicText src)
            : base(src)
        {
            // clone schemelink data
            if (src.ColorBackground != null)
                this.ColorBackground = src.ColorBackground.DeepCopy();
                
            if (src.ColorHatch != null)
                this.ColorHatch = src.ColorHatch.DeepCopy();

            if (src.ColorFrameBottomRight != null)
                this.ColorFrameBottomRight = src.ColorFrameBottomRight.DeepCopy();

            if (src.ColorFrameTopLeft != null)
                this.ColorFrameTopLeft = src.ColorFrameTopLeft.DeepCopy();

            this.FrameType = src.FrameType;

            if (src.ColorText != null)
                this.ColorText = src.ColorText.DeepCopy();

            // clone parameter data
            if (src.Text != null)
                Text = src.Text.DeepCopy();

            // simple data
            this.IndexFontscheme = src.IndexFontscheme;
            this.summary = src.summary;
            this.fillcharacter = src.fillcharacter;
            this.lock_overload = src.lock_overload;
        }

        // overload!
        public override bool Overload(uint loader, uint summary)
        {
            // A summary of 0 matches any element. Otherwise the mask read from the file must be
            // equal.
            if ((summary == 0) || (summary == this.summary))
            {
                // Each part is overloaded in turn with no short-circuit, and the result is true if
                // any one of them changed.
                bool result = base.Overload(loader, summary);

                // and overload stuff for us
                if ((Text != null) && Text.Overload(loader, Project))
                    result = true;

                if ((ColorBackground != null) && ColorBackground.Overload(loader, Project))
                    result = true;

                if ((ColorFrameBottomRight != null) && ColorFrameBottomRight.Overload(loader, Project))
                    result = true;

                if ((ColorFrameTopLeft != null) && ColorFrameTopLeft.Overload(loader, Project))
                    result = true;

                if ((ColorHatch != null) && ColorHatch.Overload(loader, Project))
                    result = true;

                if ((ColorText != null) && ColorText.Overload(loader, Project))
                    result = true;

                return result;
            }
            return false;
        }

        // deep copy for cloning ourselves
        public override IPicBase DeepCopy()
        {
            return new CPicText(this);
        }

        // create ui control
        public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
        {
            return Project.UIFactory.CreateTextUIControl(this, xoff, yoff, dx, dy);
        }

        // update ui
        public override bool ElementDynamic(bool changed)
        {
            // Text elements never take input.
            Writeprotected = true;        // don't change anything

            string s = null;
                        
            if (Text != null)
            {
                // Hiding counts as a change only when the element was visible before.
                if (!((IAnyThing) Text).IsVisible(Project))
                {
                    if (Visible)
                    {
                        Visible = false;
                        changed = true;
                    }
                }
                else if (((IAnyThing) Text).Ima == AnyThingIma.Textlabel)
                {
                    // A text label shows the title text of the root picture's project entry. If
                    // the root picture or its entry is missing, s stays null and the element is
                    // hidden.
                    ILasalPicture root_pic = Project.GetRootPicture();
                    
                    if (root_pic != null)
                    {
                        ILasalProjectEntry root_pic_entry = Project.ProjectList.Get(root_pic.Ima);

                        if (root_pic_entry != null)
                        {
                            s = Project.TextPool.Get(root_pic_entry.TitleText);
                        }
                    }
                }
                else
                {
                    s = Project.TextPool.Get(Text); 
                }
            }

            // With no text resolved the element is hidden and the label is not touched.
            if (s == null)  // no text - no nothing
                Visible = false;

            // update necessary?
            if (Visible)
            {
                ILasalUIControlLabel lbl = Element as ILasalUIControlLabel;

                if (lbl != null)
                {
                    // text changed?
                    if (!s.Equals(lbl.ActText))
                    {
                        lbl.ActText = s;
                        changed = true;
                    }

                    // font changed?
                    ILasalFont newfont = Project.FontService.FontSchemeGetFont(IndexFontscheme);

                    if (newfont != lbl.Font)
                    {
                        lbl.Font = newfont;
                        changed = true;
                    }

                    // colors changed?

                    System.Windows.Media.Color _backgroundcolor = ColorBackground.Call(Project);
                    System.Windows.Media.Color _hatchcolor = ColorHatch.Call(Project);
                    System.Windows.Media.Color _toplef = ColorFrameTopLeft.Call(Project);
                    System.Windows.Media.Color _bottomright = ColorFrameBottomRight.Call(Project);
                    System.Windows.Media.Color _textcolor = ColorText.Call(Project);


                    // Each property is assigned only when it differs, so changed reports only real
                    // updates to the label.
                    if (_backgroundcolor != lbl.ColorBackground)
                    {
                        lbl.ColorBackground = _backgroundcolor;
                        changed = true;
                    }

                    if (_hatchcolor != lbl.ColorHatch)
                    {
                        lbl.ColorHatch = _hatchcolor;
                        changed = true;
                    }

                    if (_toplef != lbl.ColorTopLeft)
                    {
                        lbl.ColorTopLeft = _toplef;
                        changed = true;
                    }

                    if (_bottomright != lbl.ColorBottomRight)
                    {
                        lbl.ColorBottomRight = _bottomright;
                        changed = true;
                    }

                    if (_textcolor != lbl.ColorText)
                    {
                        lbl.ColorText = _textcolor;
                        changed = true;
                    }
                }
            }

            return changed;
        }

        // ui released - cleanup work
        public override void ElementEnd()
        {
        }
    }
}
