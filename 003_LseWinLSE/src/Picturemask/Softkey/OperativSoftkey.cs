/*
 * Builds runtime views of softkey definitions in three levels: a picture holds floors, and a floor
 * holds single softkeys copied from their source definitions. A softkey whose static background
 * colour is cyan (R 0, G 255, B 255) is flagged as the screen softkey, and its floor remembers
 * that softkey's index. Each single softkey can check whether it is currently usable through its
 * check bit, access level and state scheme.
 */
using System;
using System.Windows;
using System.Windows.Media;
using LseWin.LSE.Properties;
using LseWin.LSE.Project;

namespace LseWin.LSE.Picturemask.Softkey
{
    internal class KMSoftkeySingle
    {
        public ILseFunctPosNeg Gfunct;
        public IChkBitLinkM Chkbit;
        public IStateSchemeLinkM Statescheme;
        public UInt16 Access;
        public bool IsScreenSoftkey;
        public UInt32 IndexImage;

        public KMSoftkeySingle(CSoftkeySingle src)
        {
            this.Gfunct = src.Gfunct;
            this.Chkbit = src.Chkbit;
            this.Statescheme = src.Statescheme;
            this.Access = src.Access;
            // 0xffffffff marks a softkey without an image description.
            this.IndexImage = 0xffffffff;
            if (src.Images != null) this.IndexImage = src.Images.IndexImageDescribe;
            this.IsScreenSoftkey = false;
            Color col = (src.ColorBackground as IColorSchemeLink).GetStaticColor();
            // Only the RGB channels are compared, so alpha does not affect the flag.
            if (col.R == 0 && col.G == 255 && col.B == 255) this.IsScreenSoftkey = true;
        }

        /// <summary>
        /// Runs the checks in order and stops at the first failure: check bit, then access level
        /// for pictures, then state scheme. A missing check bit or state scheme counts as passed.
        /// </summary>
        public bool IsAccessChkBitStateScheme(ILasalProject main)
        {
            bool ret = true;
            if (this.Chkbit != null) ret = this.Chkbit.Call(main);
            if (ret == true) ret = main.IsAccess(this.Access, AccessWhoAmI.Picture, -1);
            if (ret == true && this.Statescheme != null)
            {
                bool access = true;
                if (this.Statescheme.Call(ref access, main) != StateSchemeResult.noaccess) ret = false;
            }
            return ret;
        }
    }



    internal class KMSoftkeyFloor
    {
        private KMSoftkeySingle [] Softkey;
        /// <summary>
        /// Index of the last cyan softkey on the floor, or 0xffffffff if there is none.
        /// </summary>
        public UInt32 ScreenSoftkeyIndex;
        public UInt32 Length;

        public KMSoftkeyFloor(CSoftkeyFloor src)
        {
            this.Softkey = null;
            this.ScreenSoftkeyIndex = 0xffffffff;
            this.Length = 0;
            if (src.MemSoftkey != null)
            {
                int count = src.MemSoftkey.Length;
                this.Softkey = new KMSoftkeySingle[count];
                for (UInt32 i = 0; i < count; i++)
                {
                    this.Softkey[i] = new KMSoftkeySingle(src.MemSoftkey[i]);
                    if (this.Softkey[i].IsScreenSoftkey == true) this.ScreenSoftkeyIndex = i;
                    this.Length++;
                }
            }
        }

        /// <summary>
        /// Returns null for a number past the end or when the floor has no softkeys.
        /// </summary>
        public KMSoftkeySingle Get(UInt32 softkey_no)
        {
            if (this.Softkey != null)
            {
                if (softkey_no < this.Softkey.Length) return this.Softkey[softkey_no];
            }
            return null;
        }
    }

    internal class KMSoftkeyPic
    {
        private KMSoftkeyFloor [] Floor;

        public KMSoftkeyPic(CSoftkey src)
        {
            this.Floor = null;
            if (src.MemFloor != null)
            {
                int count = src.MemFloor.Length;
                this.Floor = new KMSoftkeyFloor[count];
                for (int i = 0; i < count; i++)
                {
                    this.Floor[i] = new KMSoftkeyFloor(src.MemFloor[i]);
                }
            }
        }

        /// <summary>
        /// Any floor number past the end falls back to floor 0; null is returned only when the
        /// source had no floor list.
        /// </summary>
        public KMSoftkeyFloor Get(UInt32 floor_no)
        {
            if (this.Floor != null)
            {
                if (floor_no >= this.Floor.Length) floor_no = 0;
                return this.Floor[floor_no];
            }
            return null;
        }
    }

}
