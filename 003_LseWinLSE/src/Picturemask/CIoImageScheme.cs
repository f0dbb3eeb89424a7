/*
 * Displays an image that a scheme link picks at runtime. Each dynamic refresh evaluates the link,
 * looks up the resulting image in the project's image list and pushes its source into the image
 * control created by the static pass. The control is only updated when the image changed or the
 * base class reports a change. Without a scheme link the element is hidden and the current image
 * cleared. Copies deep-copy the link but share the current image object.
 */
using System;
using LseWin.LSE.Units;
using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Images;
using LseWin.LSE.Properties;
using LseWin.LSE.ILasalUI;
using System.Windows;
namespace LseWin.LSE.Picturemask
{
    // class CIoImageScheme
    internal class CIoImageScheme : CIoBase
    {
        protected double act_numval;
        protected ISchemeLink schemelink;
        private ILasalImage act_image;


        public CIoImageScheme(LseRawData rawdata, ILasalProject main, bool writeprotect)
            : base(rawdata, main, writeprotect)
        {
            schemelink = rawdata.schemelink;
            act_numval = 0.0;
            act_image = null;
        }

        protected CIoImageScheme(CIoImageScheme src) : base(src)
        {
            // The link is deep-copied so a copy evaluates on its own, while act_image keeps
            // pointing at the same image object as the source.
            if (src.schemelink != null) schemelink = src.schemelink.DeepCopy();
            act_numval = src.act_numval;
            act_image = src.act_image;
        }

        public override IPicBase DeepCopy()
        {
            return new CIoImageScheme(this);
        }

        public override Boolean Overload(UInt32 loader, UInt32 summary)
        {
            if (LockOverload) return false;
            return base.Overload(loader, summary);
        }

        public override ILasalUIControl ElementStatic(int xoff, int yoff, 
          double dx, double dy, ILasalUIHost parenthost)
        {
          ILasalUIControl lUIControl =
            Project.UIFactory.CreateImageUIControl(this, xoff, yoff, dx, dy);

          return lUIControl;
        }

        public override Boolean ElementDynamic(Boolean changed)
        {
            if (schemelink != null)
            {
                ILasalImage lNewImage = null;
                IAnyThing   lAnyThing;
                // An image is chosen only when the call succeeds and its result is tagged
                // AnyImage; any other outcome leaves lNewImage null, which later clears the
                // displayed image.
                if (schemelink.Call(out lAnyThing, Server, Project) && (lAnyThing.Ima == AnyThingIma.AnyImage))
                    lNewImage = Project.ImageList.Get(lAnyThing.Value);
                // This is a reference comparison, so only a different image object marks the
                // element as changed.
                if (lNewImage != act_image)
                {
                    act_image = lNewImage;
                    changed = true;
                }
                // The base update runs even when the image is unchanged, and its result can also
                // force the image to be reapplied to the control.
                changed = base.ElementDynamic(changed);
                if (changed)
                {
                    ILasalUIControlImage lUIImage = Element as LseWin.LSE.ILasalUI.ILasalUIControlImage;
                    if (lUIImage != null)
                    {
                        lUIImage.Image = (act_image != null) ?
                          act_image.Source : null;
                    }
                }
      
            }
            else
            {
                Visible = false;
                act_image = null;
            }
            return changed;
        }
    }
}
