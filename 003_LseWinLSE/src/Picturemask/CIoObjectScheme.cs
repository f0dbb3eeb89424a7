/*
 * Shows a picture mask chosen at run time by the value of the server variable. IoObjectLookUp
 * passes that value through the scheme link to get an object number, then keeps a deep copy of
 * that mask. ElementDynamic lays the copy out inside the host built by ElementStatic and scales it
 * to the host's size. Overload, editing, hooking and hit testing are passed on to the current
 * copy. ElementStatic must run before ElementDynamic, because it stores the host origin x1/y1 and
 * resets the cached number.
 */
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
    class CIoObjectScheme : CIoBase
    {
        protected ISchemeLink schemelink;
        /// <summary>
        /// Picture number from the last lookup, compared on each update to detect a switch. -1
        /// means no result.
        /// </summary>
        protected double act_numval;
        /// <summary>
        /// This object's own copy of the mask now shown. It is not the entry held in the project's
        /// object list.
        /// </summary>
        protected ILasalPictureMask act_picturemask;
        private uint act_loader;
        /// <summary>
        /// Loader of the last accepted overload, reapplied whenever the mask is rebuilt.
        /// uint.MaxValue means none yet.
        /// </summary>
        private uint is_overloaded;
        /// <summary>
        /// Origin of the host in parent coordinates. ElementStatic sets it and ElementDynamic uses
        /// it to place the mask.
        /// </summary>
        private int x1;
        private int y1;

        // ctors for loading
        public CIoObjectScheme(LseRawData rawdata, ILasalProject main, bool writeprotect)
            : base(rawdata, main, writeprotect)
        {
            this.schemelink = rawdata.schemelink;
            act_numval = 0;
            act_picturemask = null;
            act_loader = uint.MaxValue;
            is_overloaded = uint.MaxValue;
        }

        // ctors for deepcopy
        protected CIoObjectScheme(CIoObjectScheme src)
            : base(src)
        {
            // The current mask is not copied, so a copy starts with none and builds its own on the
            // first lookup that reports a change.
            if (src.schemelink != null)
                this.schemelink = src.schemelink.DeepCopy();

            this.act_numval = src.act_numval;
            this.act_loader = src.act_loader;
            this.is_overloaded = src.is_overloaded;
        }

        // we must be deep copied right!
        public override IPicBase DeepCopy()
        {
            return new CIoObjectScheme(this);
        }

        // yes we can be overloaded!
        public override bool Overload(uint loader, uint summary)
        {
            // A summary of 0 matches any element. Otherwise only an element with the same summary
            // takes the overload.
            if (!LockOverload && ((summary == 0) || (Summary == summary)))
            {
                // The loader is kept even when nothing changes, so a mask picked later can be
                // overloaded the same way.
                is_overloaded = loader;
                bool result = base.Overload(loader, summary);
                // overload picturemask individually
                if (act_picturemask != null)
                    if (act_picturemask.Overload(loader, 0))
                        result = true;

                return result;
            }
            return false;
        }

        // yes we are an object os scheme control!
        public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
        {
            // Resetting the cache makes the next lookup count any picture number other than -1 as
            // a change, so the mask is rebuilt in the new host.
            act_numval = -1;
            // Room corners are scaled and offset. Example: X1=10, X2=109, dx=1, xoff=0 gives
            // x1=10, x2=109 and a width of 100, since both corners are inclusive.
            x1 = xoff + (int)(Room.X1 * dx);
            y1 = yoff + (int)(Room.Y1 * dy);
            int x2 = xoff + (int)(Room.X2 * dx);
            int y2 = yoff + (int)(Room.Y2 * dy);
            ILasalUIHost host = Project.CreateLasalUIHost(x1, y1, (x2 - x1 + 1), (y2 - y1 + 1), parenthost);

            return host;
        }

        // yes we can be dynamic!
        public override bool ElementDynamic(bool changed)
        {
            Writeprotected = true;    // don't change anything

            if (this.Visible)
            {
                // The lookup may swap act_picturemask or hide this element before the branch below
                // runs.
                changed = IoObjectLookUp(changed);

                if (changed)
                {
                    ILasalUIHost host = Element as ILasalUIHost;

                    if (host != null)
                    {
                        if (act_picturemask != null)
                        {
                            // A freshly copied mask is brought up to the last overload this
                            // element received.
                            if (is_overloaded != uint.MaxValue)
                                act_picturemask.Overload(is_overloaded, 0);

                            // A factor of 1 keeps the mask's own size when host and room already
                            // match.
                            double factorX = 1;
                            double factorY = 1;

                            int diffx = act_picturemask.Room.X2 - act_picturemask.Room.X1 + 1;

                            // A host of 300 over a room of 200 gives a factor of 1.5.
                            if (host.Width != diffx)
                                factorX = host.Width / diffx;

                            int diffy = act_picturemask.Room.Y2 - act_picturemask.Room.Y1 + 1;

                            if (host.Height != diffy)
                                factorY = host.Height / diffy;

                            // The mask is built at the stored origin under this element's host
                            // field, and its static element replaces the host's former content.
                            ILasalUIHost picture = act_picturemask.ElementStatic(Picture, x1, y1, factorX, factorY, this.host);
                            ChangeElementInHost(picture);
                        }
                        else
                            host.Clear();
                    }
                }
                else if (act_picturemask != null)
                {
                    // When nothing switched, only the existing mask's dynamic update runs.
                    act_picturemask.ElementDynamic();
                }
            }

            return changed;
        }

        private bool IoObjectLookUp(bool changed)
        {
            double value;

            // If the server variable can't be read, the element is hidden and its current mask is
            // kept.
            if (Project.VariableList.GetValue(out value, Server))
            {
                if (schemelink != null)
                {
                    // This local shadows the field. The field is always reached through this.
                    ILasalPictureMask act_picturemask = null;

                    // call scheme link: 31 = figure
                    IAnyThing ret;

                    // The variable value is passed to the scheme link as a picture-mask parameter.
                    var param = new VarLabel(VarLabelIma.Picturemask, value);

                    // Only a result of the picture-mask kind is resolved to an object. For other
                    // kinds the local stays null and the result is used only as a number.
                    if (schemelink.Call(out ret, param, Project) && (ret.Ima == AnyThingIma.Picturemask))
                        act_picturemask = Project.ObjectList.Get(ret.Value) as ILasalPictureMask;

                    int act_picturenr;

                    if (ret != null)
                    {
                        // The result value is cast to int and serves as the change key. A null
                        // result becomes -1.
                        act_picturenr = (int)ret.Value;
                    }
                    else
                        act_picturenr = -1;

                    // The mask is replaced only when the number differs from the cached one, so
                    // repeated updates with the same value keep the current copy.
                    if (act_picturenr != this.act_numval)
                    {
                        this.act_numval = act_picturenr;

                        if (act_picturemask != null)
                        {
                            // The old copy's UI is ended before the new copy takes its place.
                            if (this.act_picturemask != null)
                                this.act_picturemask.ElementEnd();

                            // The mask is copied, so overloading and UI state stay with this
                            // element and the object list entry is left untouched.
                            this.act_picturemask = act_picturemask.DeepCopy();

                            if (!LockOverload)
                                this.act_picturemask.Overload(act_loader, 0);
                        }
                        else
                            this.act_picturemask = null;

                        changed = true;
                    }
                }
                else
                {
                    // With no scheme link no mask can be chosen, so the element is hidden and any
                    // mask dropped.
                    Visible = false;
                    this.act_picturemask = null;
                }
            }
            else
            {
                Visible = false;
            }

            return changed;
        }

        public override void ElementEnd()
        {
            base.ElementEnd();

            if (act_picturemask != null)
                act_picturemask.ElementEnd();
        }

        public override bool FunctionEdit(uint varno, bool opentoucheditor)
        {
            // Editing goes to the shown mask and returns false when there is none.
            return act_picturemask != null && act_picturemask.FunctionEdit(varno, opentoucheditor);
        }

        public override bool FunctionEditFirstInput(bool opentoucheditor)
        {
            return act_picturemask != null && act_picturemask.FunctionEditFirstInput(opentoucheditor);
        }

        public override void Hook(bool state)
        {
            // Without a hook service, hooking is a no-op in both directions.
            if (Project.HookService == null)
                return;

            if (state)
            {
                // Hooking an invisible element is turned into unhooking, so a hidden mask never
                // stays hooked.
                if (Visible)
                {
                    if (act_picturemask != null)
                        act_picturemask.Hook(true);
                }
                else
                    state = false;
            }

            if (!state && (act_picturemask != null))
                act_picturemask.Hook(false);
        }

        public override IPicBase GetElement(int posx, int posy)
        {
            // Outside the element's area the hit test returns null. Inside it, the shown mask
            // resolves its own child element, so a click reaches that child.
            if (PositionInElement(posx, posy))
            {
                if (act_picturemask != null)
                    return act_picturemask.GetElementOfPicturemask(posx, posy);

                return base.GetElement(posx, posy);
            }

            return null;
        }

    }
}
