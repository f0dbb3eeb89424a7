/*
 * Reads an image picture element from an LseFile and shows the matching image-list entry in a UI
 * control. The constructor reads fields in a fixed order: check bit, attributes, four RGB colours,
 * room, then a 16-bit image-list index. ElementStatic asks the project UI factory for the control.
 * ElementDynamic later fills that control's Image when the caller reports a change or when the
 * image list's Crc differs from the value cached in crc_imagelist. Overload refreshes the four
 * colour links, and does so only when summary is zero.
 */
using System;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Images;
using LseWin.LSE.Picture;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;
using System.Windows.Media;

namespace LseWin.LSE.Picturemask
{
    class CPicImage : CPicBase, IPicImage, IPicBase
    {
        #region private members
        /// <summary>
        /// Index into the project image list. The value 0xFFFFFFFE is resolved at update time from
        /// the root picture's project entry, and 0xFFFFFFFF is stored when the index could not be
        /// read.
        /// </summary>
        UInt32                 index_imagelist;
        IColorSchemeLink       color_background;
        IColorSchemeLink       color_hatch;
        IColorSchemeLink       color_frametl;
        IColorSchemeLink       color_framebr;
        /// <summary>
        /// Image-list Crc seen at the last image update; it starts at 0 and ElementDynamic compares
        /// the current Crc against it.
        /// </summary>
        UInt32                 crc_imagelist;
        #endregion

        #region constructor
        public CPicImage(LseFile file, ILasalProject main)
            :base(main)
        {
            // The colour links are filled as locals and assigned to the fields only after every
            // read has run.
            ColorSchemeLink color_background = new ColorSchemeLink();
            ColorSchemeLink color_hatch = new ColorSchemeLink();
            ColorSchemeLink color_frametl = new ColorSchemeLink();
            ColorSchemeLink color_framebr = new ColorSchemeLink();

            /*
             * Mask common to all picture types
             */

            crc_imagelist = 0;

            // These reads must follow the file layout exactly, because each call consumes bytes
            // from file.
            this.Chkbit = ChkBitLinkM.Create(file);
            this.Attrib = LseAttribute.Create(file);
            color_background.ReadRGB(file);
            color_hatch.ReadRGB(file);
            color_frametl.ReadRGB(file);
            color_framebr.ReadRGB(file);
            this.Room = LasalRoom.Create(file);

            // A stored 0xFFFE is widened to 0xFFFFFFFE instead of 0x0000FFFE, which keeps the
            // value ElementDynamic checks for; any other value, such as 12, is stored as 12.
            if(file.Read16(out UInt16 il))
            {
                if (il == 0xFFFE)
                    index_imagelist = 0xFFFFFFFE;
                else
                    index_imagelist = il;
            }
            else
                index_imagelist = 0xFFFFFFFF;

            this.color_background = color_background;
            this.color_hatch      = color_hatch;
            this.color_frametl    = color_frametl;
            this.color_framebr    = color_framebr;
        }

        /// <summary>
        /// Colour links are deep-copied so the copy shares none of them; crc_imagelist keeps its
        /// default 0, so the copy re-fetches its image unless the list Crc is also 0.
        /// </summary>
        protected CPicImage(CPicImage src) 
            :base(src)
        {
            if (src.color_background != null)
                color_background = src.color_background.DeepCopy();
            if (src.color_hatch != null)
                color_hatch = src.color_hatch.DeepCopy();
            if (src.color_frametl != null)
                color_frametl = src.color_frametl.DeepCopy();
            if (src.color_framebr != null)
                color_framebr = src.color_framebr.DeepCopy();
            index_imagelist = src.index_imagelist;
        }
        #endregion

        #region public override IPicBase members
        /// <summary>
        /// Platz für den deepcopy reservieren
        /// </summary>
        public override IPicBase DeepCopy()
        {
            return new CPicImage((CPicImage)this);
        }

        public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
        {
            return Project.UIFactory.CreateImageUIControl(this, xoff, yoff, dx, dy);
        }

        /// <summary>
        /// Bestimmen, ob das Bild schreibgeschützt ist, den Index in die Bildliste bestimmen.
        /// Unterscheide bei eingebetteten Bildern 0xFFFFFFFE nach dem aktuellem Basisbild.
        /// </summary>
        /// <returns>changed?</returns>
        public override bool ElementDynamic(bool changed)
        {
            Writeprotected = true;

            // The lookup is skipped unless the caller reports a change or the image list has
            // changed since the last update.
            if (changed || crc_imagelist != ((IArbitraryList)Project.ImageList).Crc)
            {
                ImageSource image = null;

                ILasalUIControlImage imageControl = Element as ILasalUIControlImage;

                // When Element is not an image control, nothing is done and crc_imagelist is not
                // updated, so this check repeats on every call.
                if (imageControl != null)
                {
                    UInt32 iIndexImage = index_imagelist;

                    // Example: the stored index is 0xFFFFFFFE and the root picture's project entry
                    // has IndexImage 7, so image 7 is shown; if either lookup yields null,
                    // 0xFFFFFFFE itself is looked up.
                    if (iIndexImage == 0xFFFFFFFE)
                    {
                        ILasalPicture piBasePicture = Project.GetRootPicture();

                        if (piBasePicture != null)
                        {
                            ILasalProjectEntry pleBaseEntry = Project.ProjectList.Get(piBasePicture.Ima);

                            if (pleBaseEntry != null)
                                iIndexImage = pleBaseEntry.IndexImage;
                        }
                    }

                    // The Crc is cached before the lookup, so an index with no image is not
                    // retried until the list changes or changed is passed.
                    crc_imagelist = ((IArbitraryList)Project.ImageList).Crc;

                    // An unknown index yields a null image, and that null clears any image the
                    // control showed before.
                    ILasalImage lasalImage = Project.ImageList.Get(iIndexImage);
                    if (lasalImage != null)
                        image = lasalImage.Source;

                    // The image is assigned only when the reference differs, so changed becomes
                    // true only on a real switch of image.
                    if (image != imageControl.Image)
                    {
                        changed = true;
                        imageControl.Image = image;
                    }
                }

            }

            return changed;
        }

        /// <summary>
        /// garbagecollect nach einer WPF-Control gibt es nicht.
        /// </summary>
        public override void ElementEnd()
        {
        }

        /// <summary>
        /// Each of the four colour links is overloaded in its own if, so every one runs even after
        /// an earlier one has reported a change.
        /// </summary>
        public override bool Overload(UInt32 loader, UInt32 summary)
        {
            if (summary == 0)
            {
                bool changed = base.Overload(loader, summary);

                if (color_background.Overload(loader, Project))
                    changed = true;
                if (color_hatch.Overload(loader, Project))
                    changed = true;
                if (color_frametl.Overload(loader, Project))
                    changed = true;
                if (color_framebr.Overload(loader, Project))
                    changed = true;

                return changed;
            }

            return false;
        }
        #endregion
    }
}
