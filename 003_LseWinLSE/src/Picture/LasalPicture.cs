/*
 * Loads one Las@l picture, window or global picture from an LSE file, sizes it, builds its UI
 * hosts and passes lifecycle, editing and key events on to its masks and softkeys. The public
 * Read*File methods open the file and call private readers; each reader first reads the shared
 * softkey header through ReadSoftkey and then one or two picture masks. picturemask holds the
 * picture's own mask and globalmask an optional global one, and most later calls check both,
 * picturemask first. The usual order is reading, then one of the Make*Host methods, then
 * OnCreated, OnInitialized and OnChanged, with OnEnd last.
 */
#define LASALSHAREDLIB

using System;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Picturemask;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picture {
    /// <summary>
    /// Definition eines Pictures in Las@l
    /// </summary>
    internal class LasalPicture : ILasalPicture {

        #region variables

        private ILasalPictureMask picturemask;
        
        private ILasalPictureMask globalmask;
        
        /// <summary>
        /// Position of the element that gets focus in OnInitialized; coordinates of 32000 or more
        /// count as unset and are not shifted in ReadWindow.
        /// </summary>
        private ILasalDot first_input;
        
        /// <summary>
        /// When true, OnKeyUpDown also looks up keys in the project-wide hotkey list.
        /// </summary>
        private bool global_hotkeys;
        
        private bool shadow;
        
        /// <summary>
        /// Function read from the file and called at the end of OnInitialized; funct_end is called
        /// at the end of OnEnd.
        /// </summary>
        private ILseFunct funct_start;
        
        private ILseFunct funct_end;
        
        private Project.ILasalProject project;

        #endregion

        #region properties

        public double Width {
            // einheitslose breite
            get; set;
        }

        public double Height {
            // einheitslose hoehe
            get; set;
        }

        public int XPos {
            get; set;
        }

        public int YPos {
            get; set;
        }
        
        public Picturemask.ISoftkey Softkey {
            get; set;
        }
        
        public ILasalUIHost Host {
            get; private set;
        }

        public string Name {
            get; private set;
        }
        
        public IAnyThing Ima {
            get; set;
        }
        
        public bool GlobalPicture {
            get; set;
        }
        
        public bool DisableTouchEditor {
            get; set;
        }
        
        #endregion
        
        #region konstruktor
        public LasalPicture(Project.ILasalProject main) {
            project = main;
            DisableTouchEditor = false;
            funct_start = null;
            funct_end = null;
            picturemask = null;
            globalmask = null;
            // Starting at 0,0 means OnInitialized focuses nothing until a file sets first_input,
            // because it needs both coordinates above 0.
            first_input = new LasalDot();
            first_input.X = 0;
            first_input.Y = 0;
            shadow = false;
            global_hotkeys = false;
        }
        #endregion

        #region functions

        /// <summary>
        /// Opens the file, reads only the softkey header and softkeys for picture picno, and closes
        /// the file whatever the result.
        /// </summary>
        public bool ReadPictureSoftkeys(string dpne, UInt32 picno) {
            LseFile file = new LseFile(project);
            
            file.OpenLse(dpne);
            bool ret = ReadSoftkey(file, picno);
            file.Close();
            
            return ret;
        }
        

        /// <summary>
        /// Name is taken from the file before Close; the result is false when the header, the mask
        /// count or the final stream state fails.
        /// </summary>
        public bool ReadPictureFile(string dpne, UInt32 picno, bool inclusive_globalmask) {
            LseFile file = new LseFile(project);
            
            file.OpenLse(dpne);
            bool ret = ReadPicture(file, picno, inclusive_globalmask);
            Name = file.Name;
            file.Close();

            return ret;
        }
        

        public bool ReadWindowFile(string dpne) {
            LseFile file = new LseFile(project);
            
            file.OpenLse(dpne);
            bool ret = ReadWindow(file);
            Name = file.Name;
            file.Close();
            
            return ret;
        }
        
        
        /// <summary>
        /// filecrc is set from the opened file before reading, so the caller gets the checksum even
        /// when reading fails.
        /// </summary>
        public bool ReadGlobalPictureFile(ref UInt32 filecrc, string dpne, bool gs0000_file) {
            LseFile file = new LseFile(project);

            file.OpenLse(dpne);
            filecrc = file.LseCrc32;
            bool success = ReadGlobalPicture(file, gs0000_file);
            Name = file.Name;
            file.Close();

            return success;
        }


        private bool ReadSoftkey(LseFile file, UInt32 picno)
        {
            // The reads below follow the file layout in order; removing or reordering one shifts
            // every later field.
            if (file.GetState()) {
                // first_input
                file.ReadSDot(out first_input);

                // disable_touch_editor
                bool tmp1;
                file.ReadBool16(out tmp1);
                
                // modal
                bool tmp2;
                file.ReadBool16(out tmp2);

                // shadow
                file.ReadBool16(out shadow);

                // funct_start
                funct_start = LseFunct.Create(file);
                
                // funct_end
                funct_end = LseFunct.Create(file);
                    
                // global_hotkeys
                file.ReadBool16(out global_hotkeys);
                       
                // DisableTouchEditor is false only when both flags read true; for example tmp1
                // true and tmp2 false gives true.
                DisableTouchEditor = (tmp1 && tmp2 != false) ? false : true;
                
                // Windows and global pictures pass UInt32.MaxValue as picno here, in place of a
                // real picture number.
                Softkey = CSoftkey.Create(file, picno, project);
            }
            return file.GetState();
        }


        private bool ReadWindow(LseFile file)
        {
            UInt16 picmaskcnt;
            // A window must hold exactly one mask; any other count returns false before a mask is
            // read.
            if (ReadSoftkey(file, UInt32.MaxValue) && file.Read16(out picmaskcnt) && picmaskcnt == 1) {
                // 1st picture mask
                picturemask = LasalPictureMask.Create(file, project);
                
                // adapt to room
                ILasalRoom room = picturemask.Room;
                // Moves the mask elements so the room's top-left corner becomes 0,0; first_input
                // is moved by the same amount so it still points at the same element.
                picturemask.AddXYOffset(-room.X1, -room.Y1);
                if (first_input.X < 32000) {
                    first_input.X -= room.X1;
                }
                if (first_input.Y < 32000) {
                    first_input.Y -= room.Y1;
                }

                // finally
                GlobalPicture = false;
                // Width and height include both edges: a room from X1=100 to X2=399 gives Width
                // 300, while XPos keeps 100 so the window can still be placed at its original
                // corner.
                Width = room.X2 - room.X1 + 1;
                Height = room.Y2 - room.Y1 + 1;
                XPos = room.X1;
                YPos = room.Y1; 

                return file.GetState();
            }           
            return false;
        }
        
        
        public void DoSize() {
            // Needs picturemask to be set, because its Room is read at once.
            if (project.VoV) {  // only for VoV target 
                ILasalRoom room = picturemask.Room;
                
                // faktor bei picturemask/globalmask includieren
                if (globalmask != null) {
                    ILasalRoom grRoom = globalmask.Room;
                    // Only a non-empty global room is merged, so the combined room becomes the
                    // smallest box that covers both rooms; for example a picture room 10..200 and
                    // a global room 0..300 give 0..300.
                    if (grRoom.X1 < grRoom.X2 && grRoom.Y1 < grRoom.Y2) {
                        if (grRoom.X1 < room.X1) {
                            room.X1 = grRoom.X1;
                        }
                        if (grRoom.Y1 < room.Y1) {
                            room.Y1 = grRoom.Y1;
                        }
                        if (grRoom.X2 > room.X2) {
                            room.X2 = grRoom.X2;
                        }
                        if (grRoom.Y2 > room.Y2) {
                            room.Y2 = grRoom.Y2;
                        }
                        // Global elements and bounds are moved by the combined corner so they line
                        // up with the picture mask after its own shift below.
                        globalmask.AddXYOffset(-room.X1, -room.Y1);
                        // Subtracting the corner moves the room bounds the same way
                        // AddXYOffset has moved the elements.
                        globalmask.Room.X2 -= room.X1;
                        globalmask.Room.X1 -= room.X1;
                        globalmask.Room.Y1 -= room.Y1;
                        globalmask.Room.Y2 -= room.Y1;
                    }
                }
                // For example a combined room from X1=10 to X2=209 gives w=200.
                int w = room.X2 - room.X1 + 1; // Die Breiten sind hier mit+1 richtig gerechnet, bisher wurde einigemale die +1 vergessen
                int h = room.Y2 - room.Y1 + 1;

                // Variablen an den Zeichesnbereich anpassen
                if (room.X1 > 0 || room.Y1 > 0) {
                    picturemask.AddXYOffset(-room.X1, -room.Y1);
                    // Anpasseung fuer Picturemask_Room
                    picturemask.Room.X2 -= room.X1;
                    picturemask.Room.X1 -= room.X1;
                    picturemask.Room.Y2 -= room.Y1;
                    picturemask.Room.Y1 -= room.Y1;
                }

                // The simulator window uses these values
                project.SetMainHostSize(w, h);
            }
            
            // Outside the VoV branch as well, the picture always takes the full screen minus the
            // dashboard, placed at 0,0.
            Width = project.SetUpList.ScreenWidth;
            Height = project.SetUpList.ScreenHeight - project.GetDashBoardHeight();
            XPos = 0;
            YPos = 0;           
        }


        public void NormalizeSize() {
            // Moves the room to the origin while keeping its size, e.g. 50..249 becomes 0..199,
            // and then resizes through DoSize.
            picturemask.Room.X2 -= picturemask.Room.X1;
            picturemask.Room.Y2 -= picturemask.Room.Y1;
            picturemask.Room.X1 = 0;
            picturemask.Room.Y1 = 0;
            DoSize();
        }
        
        
        private bool ReadPicture(LseFile file, UInt32 picno, bool inclusive_globalmask)
        {
            UInt16 picmaskcnt;
            if (ReadSoftkey(file, picno) && file.Read16(out picmaskcnt)) {
                GlobalPicture = false;
                globalmask = null;
                // read picture
                picturemask = LasalPictureMask.Create(file, project);
                // A second mask is read as the global mask only when asked for; otherwise it is
                // left unread and the picture is only flagged as GlobalPicture.
                if (picmaskcnt > 1) {
                    // optionales globales mask
                    if (inclusive_globalmask) {
                        globalmask = LasalPictureMask.Create(file, project);
                    } else {
                        GlobalPicture = true;
                    }
                }
                
                // DoSize needs picturemask, which has just been read.
                DoSize();
                return file.GetState();
            }           
            return false;
        }
        
        
        private bool ReadGlobalPicture(LseFile file, bool gs0000_file)
        {
            if (ReadSoftkey(file, UInt32.MaxValue)) {
                // Softkeys are still read by ReadSoftkey so that the stream reaches the mask
                // count, then dropped.
                Softkey = null; // no softkeys for a global picture
                UInt16 picmaskcnt;
                if (file.Read16(out picmaskcnt)) {
                    // In a gs0000 file the global mask comes first; in other files the picture's
                    // own mask comes first and must be read to reach the second one.
                    if (!gs0000_file) {
                        // read mask
                        if (picmaskcnt < 2) {
                            return false;
                        }
                        picturemask = LasalPictureMask.Create(file, project);
                    }
                    globalmask = LasalPictureMask.Create(file, project);
                    // no picturemask

                    // finally
                    picturemask = null;         // das globale Mask wird als globalmask gespeichert und nicht als picturemask
                    Width = project.SetUpList.ScreenWidth;
                    Height = project.SetUpList.ScreenHeight - project.GetDashBoardHeight();
                    XPos = 0;
                    YPos = 0;
                    // A global picture gets a constant byte 0 as its Ima.
                    Ima = new AnyThing(AnyThingIma.BYTE_CONST, 0);

                    return file.GetState();
                }
            }
            return false;
        }
        
        
        public void MakeGlobalPictureHost() {
            if (globalmask != null) {
                // The static refresh list is on only while the static elements are built and is
                // switched off right after.
                project.VariableList.UseStaticRefreshList = true;
                // Any earlier Host is passed in as parent; when no global mask exists or no host
                // comes back, an empty full-size host is created below.
                ILasalUIHost host = globalmask.ElementStatic(this, 0, 0, 1, 1, Host);
                project.VariableList.UseStaticRefreshList = false;
                if (host != null) {
                    host.Width = Width;
                    host.Height = Height;
                    host.Name = "globalpicture";
                    Host = host;
                }
            }
            if (Host == null) {
                Host = project.CreateLasalUIHost(0, 0, Width, Height, null);
            }
        }
        

        public void MakeDashBoardHost(int xoff, int yoff) {
            // Without a picture mask the dashboard is 512 high; with one, the height is the mask
            // room height including both edges.
            double dashboardheight = 512.0;
            
            if (picturemask != null) {
                dashboardheight = picturemask.Room.Y2 - picturemask.Room.Y1 + 1;
            }
            
            Host = project.CreateLasalUIHost(xoff, yoff, Width, dashboardheight, null);
            // ggf. alle enthaltenen VarListen anzeigen ...
            if (picturemask != null) {
                project.VariableList.UseStaticRefreshList = true;
                ILasalUIHost innerhost = picturemask.ElementStatic(this, 0, 0, 1, 1, Host);
                project.VariableList.UseStaticRefreshList = false;
                if (innerhost != null) {
                    innerhost.Width = Width;
                    // The inner host is always 512 high, whatever height the outer host was given.
                    innerhost.Height = 512;
                    innerhost.Name = "dashboard";
                    // Verpacken im Host
                    Host.Add(innerhost);
                }
            }
        }


        public void MakeScreenHost(ILasalUIHost targethost, UInt32 softfloorno) {
            // here are no static ELD's
            Host = project.CreateLasalUIHost(0, 0, Width, Height, null);
            
            // Dynamic updates are held back while the hosts are built and switched on again at the
            // end of this method.
            project.Connection.SuppressDynamic = true;
            
            if (globalmask != null) {
                // The global mask is drawn 1:1 with no offset, while the picture mask below uses
                // the user's local screen offset and zoom.
                ILasalUIHost innerhost = globalmask.ElementStatic(this, 0, 0, 1, 1, Host);
                if (innerhost != null) {
                    innerhost.Width = Width;
                    innerhost.Height = Height;
                    innerhost.Name = "globalmask";
                    Host.Add(innerhost); // Verpacken im Host
                }
            }
            
            if (picturemask != null) {
                int offsetx = (int) project.UserConfig.LocalScreenOffsetX;
                int offsety = (int) project.UserConfig.LocalScreenOffsetY;
                double zoomx = project.UserConfig.LocalScreenZoomX;
                double zoomy = project.UserConfig.LocalScreenZoomY;
                ILasalUIHost innerhost = picturemask.ElementStatic(this, offsetx, offsety, zoomx, zoomy, Host);
                if (innerhost != null) {
                    innerhost.Width = Width;
                    innerhost.Height = Height;
                    innerhost.Name = "picturemask";
                    Host.Add(innerhost); // Verpacken im Host
                }
            }

            // Host ist fertig
            if (targethost != null) {   // Verpacken im Controller (zur Sicherheit)
                // Host is added to the target only after both masks are in it; a null target
                // leaves Host standalone.
                targethost.Add(Host);
            }

            if (Softkey != null) {
                // Softkeys get their own host, which is handed to the project separately and not
                // added to Host.
                Softkey.MakeHost(this, softfloorno);
                if (Softkey.Host != null) {
                    project.SoftkeyHostAdd(Softkey.Host);
                }
            }

            project.Connection.SuppressDynamic = false;
        }
        
        
        public void MakeWindowHost(UInt32 softfloorno) {
            // Unlike MakeScreenHost, a window host holds no global mask and does not hold back
            // dynamic updates.
            Host = project.CreateLasalUIHost(0, 0, Width, Height, null);
            
            if (picturemask != null) {
                ILasalUIHost innerhost = picturemask.ElementStatic(this, 0, 0, 1, 1, Host);
                if (innerhost != null) {
                    innerhost.Width = Width;
                    innerhost.Height = Height;
                    innerhost.Name = "picturemask";
                    Host.Add(innerhost);    // Verpacken im Host
                }
            }
            
            if (Softkey != null) {
                Softkey.MakeHost(this, softfloorno);
                if (Softkey.Host != null) {
                    project.SoftkeyHostAdd(Softkey.Host);
                }
            }
        }


        public UInt32 GetSoftkeyFloor() {
            if (Softkey != null) {
                return Softkey.ActFloor;
            }
            // 0 is returned when the picture has no softkeys.
            return 0;
        }


        public bool SetSoftkeyFloor(UInt32 floorno) {
            // Returns false without a call when there are no softkeys.
            return Softkey != null && Softkey.SetFloor(this, floorno);
        }


        public void OnCreated() {
            project.FireOnPictureCreated(this);
        }
        
        
        public void OnInitialized() {
            // first_input focus
            if (first_input.X > 0 && first_input.Y > 0 && first_input.X < 32000 && first_input.Y < 32000) {
                IPicBase any = GetElementOfPicturemask(first_input.X, first_input.Y);
                if (any != null && any.Element != null) {
                    any.Element.Focus();
                }
            }
            
            // funct_start
            if (funct_start != null) {
                // The start function runs after focus is set and before the project is told that
                // the picture is initialized.
                funct_start.Call(project, this);
            }

            project.FireOnPictureInitialized(this);
        }
        
        
        public void OnChanged(bool is_visible) {
            // Only the visible picture switches on dynamic element handling; a hidden one has both
            // masks unhooked instead.
            if (is_visible) {   // only the current picture gets the events and the "static" ELD display
                 // all static ELD's will be shown for all controlls ...
                if (picturemask != null) {
                    picturemask.ElementDynamic();
                }
                if (globalmask != null) {
                    globalmask.ElementDynamic();
                }
                if (Softkey != null) {
                    Softkey.OnChanged();
                }
                project.FireOnPictureChanged(this);
            } else {
                if (picturemask != null) {
                    picturemask.Hook(false);
                }
                if (globalmask != null) {
                    globalmask.Hook(false);
                }
            }
        }
        
        
        public void OnEnd() {
            if (picturemask != null) {
                picturemask.ElementEnd();
            }
            if (globalmask != null) {
                globalmask.ElementEnd();
            }
            if (Softkey != null) {
                Softkey.OnEnd();    // bevor host gezapft wird ...
            }
            if (Host != null) {
                // Host is cleared and dropped so that a new Make*Host call builds a fresh one.
                Host.Clear();
            }
            Host = null;

            // The end event fires before funct_end runs.
            project.FireOnPictureEnd(this);
            if (funct_end != null) {
                funct_end.Call(project, this);
            }
        }
        
        
        public bool Overload(UInt32 loader, UInt32 summary) {
            bool ret = false;
            // Both masks are always tried, even when the first succeeds, and DataChanged is set
            // once if either changed.
            if (picturemask != null && picturemask.Overload(loader, summary)) {
                ret = true;
            }
            if (globalmask != null && globalmask.Overload(loader, summary)) {
                ret = true;
            }
            if (ret) {
                project.VariableList.DataChanged = true;
            }
            return ret;
        }
        
        
        public bool OverloadObject(UInt32 soll, UInt32 loader) {
            bool success = false;
            if (picturemask != null && picturemask.OverloadObject(soll, loader)) {
                success = true;
            }
            if (globalmask != null && globalmask.OverloadObject(soll, loader)) {
                success = true;
            }
            if (success) {
                project.VariableList.DataChanged = true;
            }        
            return success;
        }
        
        
        public bool FunctionEdit(UInt32 varno, bool opentoucheditor) {
            // The picture mask has priority; the global mask is asked only when the picture mask
            // does not handle the edit.
            if (picturemask != null && picturemask.FunctionEdit(varno, opentoucheditor)) {
                return true;
            }
            if (globalmask != null && globalmask.FunctionEdit(varno, opentoucheditor)) {
                return true;
            }       
            return false;
        }
        
        
        public bool FunctionXChangeFirstInput(IIoBase act_input) {
            // Only the picture mask is asked; the global mask takes no part in this call.
            if (picturemask != null && picturemask.FunctionXChangeFirstInput(act_input)) {
                return true;
            }
            return false;
        }
        
        
        public bool FunctionEditFirstInput(bool opentoucheditor) {
            if (picturemask != null && picturemask.FunctionEditFirstInput(opentoucheditor)) {
                return true;
            }
            if (globalmask != null && globalmask.FunctionEditFirstInput(opentoucheditor)) {
                return true;
            }
            return false;
        }
        
        
        /// <summary>
        /// Picture mask elements win over global mask elements at the same position; null when
        /// neither has an element there.
        /// </summary>
        public IPicBase GetElementOfPicturemask(int posx, int posy) {
            if (picturemask != null) {
                IPicBase ret = picturemask.GetElementOfPicturemask(posx, posy);
                if (ret != null) {          // found in picturemask
                    return ret;
                }
            }
            if (globalmask != null) {
                IPicBase ret = globalmask.GetElementOfPicturemask(posx, posy);
                if (ret != null) {          // found in globalmask
                    return ret;
                }
            }
            return null;
        }


        public bool MakePictureFromObject(UInt32 objno) {
            // An object that is not a LasalPictureMask gives false and leaves the picture
            // unchanged.
            LasalPictureMask mask = project.ObjectList.Get(objno) as LasalPictureMask;
            if (mask != null) {
                picturemask = mask;
                DoSize();
                return true;
            }
            return false;
        }
        
        
        public bool OnKeyUpDown(KeyEventArgs e, bool press) {
            // Lookup order is picture mask, then global mask, then the project list when
            // global_hotkeys is set; the first match handles the key.
            HotKeys.ILasalHotKey hotkey = null;
            if (picturemask != null) {
                hotkey = picturemask.GetHotkey(e);
            }
            if (hotkey == null && globalmask != null) {
                hotkey = globalmask.GetHotkey(e);
            }
            if (hotkey == null && global_hotkeys) {
                hotkey = project.HotKeyList.GetHotkey(e);
            }
            if (hotkey != null) {                   // wenn eine anwendbare taste gefunden wurde
                hotkey.Call(press, project, this);
                return true;
            }
            return false;
        }
        
        #endregion
    }
}
