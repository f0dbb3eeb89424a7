/*
 * Manages a picture's softkey bar: a set of floors read from the file, one of which is shown at a
 * time in its own UI host. Create reads the bar, MakeHost places the host on screen and shows a
 * floor, and SetFloor switches floors. OnChanged and OnEnd are passed to the floor currently
 * shown. OnEnd also removes the host, after which SetFloor does nothing until MakeHost runs again.
 */
using System;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Picture;
using LseWin.LSE.ILasalUI;

namespace LseWin.LSE.Picturemask
{
    class CSoftkey : ISoftkey
    {
        /// <summary>
        /// Null when the file held no floors; otherwise it has at least one entry.
        /// </summary>
        private  CSoftkeyFloor[]  mem_floor;
        private ILasalProject project;

        public  ILasalUIHost Host { get; private set; }
        public  UInt32 ActFloor { get; private set; }
        public  CSoftkeyFloor[] MemFloor { get { return mem_floor; } }

        public  CSoftkey(ILasalProject main)
        {
            project = main;
            mem_floor = null;
            Host = null;
            ActFloor = 0;
        }
        private CSoftkey(CSoftkey src):this(src.project)
        {
            // Floors are deep copied one by one. The host and the active floor are not copied, so
            // the copy starts with no host and on floor 0.
            if (src.mem_floor != null)
            {
                mem_floor = new CSoftkeyFloor[src.mem_floor.Length];
                for (int i = 0; i < mem_floor.Length; i++)
                {
                    mem_floor[i] = src.mem_floor[i].DeepCopy();
                }
            }
        }
        static public CSoftkey Create(LseFile file, UInt32 picno, ILasalProject main)
        {
            CSoftkey tmp_member = new CSoftkey(main);
            // Null is returned both when reading fails and when the file is left in an error
            // state.
            if (tmp_member.Read(file, picno, main))
            {
                if (file.GetState())
                {
                    return tmp_member;
                }
            }
            return null;
        }
        private  Boolean  Read(LseFile file, UInt32 picno, ILasalProject main)
        {
            if(file.GetState())
            {
                // The local text list stored before the softkey data is skipped. The number read
                // next is passed to every floor, together with the floor's own index and the
                // picture number.
                file.SkipLocalTextList();
                UInt16 tmp_no;
                file.Read16(out tmp_no);
                UInt16 tmp_floornum;
                file.Read16(out tmp_floornum);
                if((tmp_floornum > 0))
                {
                    mem_floor = new CSoftkeyFloor[tmp_floornum];
                    for (UInt16 i = 0; i < tmp_floornum; i++)
                    {
                        mem_floor[i] = CSoftkeyFloor.Create(file, tmp_no, i, picno, main);
                    }
                }
            }
            return file.GetState();
        }

        public ISoftkey DeepCopy()
        {
            return new CSoftkey(this);
        }
        public void MakeHost(ILasalPicture picwin, UInt32 floorno)
        {
            // Bar width is key width times key count, so width 80 with 8 keys gives 640. When no
            // position is configured, the bar is centred horizontally at the bottom: on an 800 x
            // 480 screen with key height 60 it lands at x 80, y 420.
            Double tmp_w = project.SetUpList.Softkey.Width * project.SetUpList.Softkey.No;
            Double tmp_h = project.SetUpList.Softkey.Height;
            Double soft_x = project.UserConfig.SoftkeyXPos;
            Double soft_y = project.UserConfig.SoftkeyYPos;
            // Double.Equals treats NaN as equal to NaN, unlike ==, so an unset position is
            // detected here.
            if (soft_x.Equals(Double.NaN))
            {
                soft_x = (project.SetUpList.ScreenWidth - tmp_w) / 2;
            }
            if (soft_y.Equals(Double.NaN))
            {
                soft_y = project.SetUpList.ScreenHeight - tmp_h;
            }
            Host = project.CreateLasalUIHost((int)soft_x, (int)soft_y, tmp_w, tmp_h, null);
            SetFloor(picwin, floorno);
        }
        public  Boolean  SetFloor(ILasalPicture picwin, UInt32 floorno)
        {
            if (Host != null)
            {
                // The host is cleared first, so only the chosen floor's keys remain on it.
                Host.Clear();
                if (mem_floor != null)
                {
                    // A floor number out of range falls back to floor 0 instead of failing.
                    if (floorno >= mem_floor.Length)
                    {
                        floorno = 0;
                    }
                    mem_floor[floorno].AddToHost(picwin, Host);
                    ActFloor = floorno;
                    return true;
                }
            }
            return false;
        }
	    public  CSoftkeyFloor  GetFloor(UInt32 floorno)
	    {
		    if((mem_floor != null)&&(floorno < mem_floor.Length))
		    {
			    return mem_floor[floorno];
		    }
		    return null;
	    }
        public Boolean IsEmpty()
        {
            if (mem_floor == null)
            {
                return true;
            }
            return false;
        }
        public  void  OnCreated()
		{
		}
        public  void  OnInitalized()
		{
		}
        private CSoftkeyFloor GetActSoftkeyFloor()
        {
            if ((mem_floor != null) && (ActFloor < mem_floor.Length))
            {
                return mem_floor[ActFloor];
            }
            return null;
        }
        public  void OnChanged()
		{
            CSoftkeyFloor tmp_floor = GetActSoftkeyFloor();
            if (tmp_floor != null)
            {
                tmp_floor.OnChanged();
            }
		}
		public  void  OnEnd()
		{
            CSoftkeyFloor tmp_floor = GetActSoftkeyFloor();
            if (tmp_floor != null)
            {
                tmp_floor.OnEnd();
            }
            project.SoftkeyHostRemove(Host);
            Host = null;
		}
    }
}
