/*
 * Loads a screen mask from an LSE file and drives its elements through the UI lifecycle. Read
 * pulls typed element pools in a fixed file order. A draw-order table of type and index pairs then
 * picks pool entries into the single list mem_element, which the other methods walk. Display runs
 * in three steps: ElementStatic creates a host and places the elements, ElementDynamic starts them
 * and turns hooks on, and ElementEnd unhooks and tears them down. Hit tests search the list from
 * last to first, edit requests from first to last, and copies duplicate the elements and hotkeys
 * but share the room.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Input;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.FontList;

namespace LseWin.LSE.Picturemask
{
    class LasalPictureMask : ILasalPictureMask
    {
        /// <summary>
        /// Elements in draw order, built by the table at the end of Read and null until then;
        /// AddXYOffset expects it to be set, while the other walkers check for null.
        /// </summary>
        private List<IPicBase> mem_element;
        /// <summary>
        /// Host created by ElementStatic and released and set back to null by ElementEnd; a copy
        /// starts without one.
        /// </summary>
        private ILasalUIHost host;
        private HotKeys.ILasalHotKeyList hotkeylist;
        private Project.ILasalProject project;
        /// <summary>
        /// Starts as an empty LasalRoom, is replaced by Read and is shared by copies; its X1..Y2
        /// bounds size the host in ElementStatic.
        /// </summary>
        public ILasalRoom Room { get; private set; }
        public LasalPictureMask(Project.ILasalProject main)
        {
            project = main;
            Room = new LasalRoom();
            mem_element = null;
        }
        /// <summary>
        /// Chains to the public constructor, then swaps its fresh room for the source's room
        /// object. Null elements are skipped, so the copied list can be shorter than the source
        /// list.
        /// </summary>
        protected LasalPictureMask(LasalPictureMask src) : this(src.project)
        {
            Room = src.Room;
            if (src.mem_element != null)
            {
                mem_element = new List<IPicBase>(src.mem_element.Count);
                for (int i = 0; i < src.mem_element.Count; i++)
                {
                    if (src.mem_element[i] != null) mem_element.Add(src.mem_element[i].DeepCopy());
                }
            }
            if (src.hotkeylist != null) hotkeylist = src.hotkeylist.DeepCopy();
        }
        public ILasalPictureMask DeepCopy()
        {
            return new LasalPictureMask(this);
        }
        /// <summary>
        /// Shifts each element by the same amount and expects the list built by Read.
        /// </summary>
        public void AddXYOffset(int dx, int dy)
        {
            for (int i = 0; i < mem_element.Count; i++)
                mem_element[i].AddXYOffset(dx, dy);
        }
        /// <summary>
        /// Returns false for a null pool, an index past its end or a null slot; Read ignores the
        /// result, so such table entries are simply left out. An entry referenced twice is added
        /// twice as the same object.
        /// </summary>
        private bool AddElement(uint index, IPicBase[] mem_obj)
        {
            if (mem_obj != null && index < mem_obj.Length && mem_obj[index] != null)
            {
                mem_element.Add(mem_obj[index]);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Reads nothing when the stream already has an error. Every step below consumes bytes in
        /// file order, so reordering, adding or dropping a read shifts everything after it.
        /// </summary>
        protected bool Read(Miscellaneous.LseFile file)
        {
            if (file.GetState())
            {
                CPicRectangle[] read_rect_element = null;
                CPicPolygon[] read_polygon_element = null;
                CPicCircle[] read_circle_element = null;
                CPicText[] read_text_element = null;
                CPicObject[] read_object_element = null;
                CPicImage[] read_image_element = null;
                CPicBase[] read_io_element = null;
                CPicBase[] read_view_element = null;
                CPicMotion[] read_motion_element = null;
                CPicRectangle[] read_rectv_element = null;
                CPicPolygon[] read_polygonv_element = null;
                CPicCircle[] read_circlev_element = null;
                CPicText[] read_textv_element = null;
                CPicCarousel[] read_carousel_element = null;
                CPicButton[] read_button_element = null;

                // The ChkBitLinkM record and the local text list are consumed without being kept,
                // only to reach the room data that follows.
                Properties.ChkBitLinkM.Create(file);
                file.SkipLocalTextList();
                Room = LasalRoom.Create(file);
                ushort numberelement;
                // Each pool is a 16-bit count followed by that many records. A count of zero
                // leaves the array null, which AddElement treats as having no entries.
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_rect_element = new CPicRectangle[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_rect_element[i] = new CPicRectangle(file, false, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_polygon_element = new CPicPolygon[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_polygon_element[i] = new CPicPolygon(file, false, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_circle_element = new CPicCircle[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_circle_element[i] = new CPicCircle(file, false, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_text_element = new CPicText[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_text_element[i] = new CPicText(file, false, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_object_element = new CPicObject[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_object_element[i] = new CPicObject(file, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_image_element = new CPicImage[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_image_element[i] = new CPicImage(file, project);
                }
                // One factory serves both IO pools; the io pool passes true and the view pool
                // passes false.
                LseRawData CreateInstance = new LseRawData();
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_io_element = new CPicBase[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_io_element[i] = CreateInstance.CreateIOInstance(file, true, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_view_element = new CPicBase[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_view_element[i] = CreateInstance.CreateIOInstance(file, false, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_motion_element = new CPicMotion[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_motion_element[i] = new CPicMotion(file, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_rectv_element = new CPicRectangle[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_rectv_element[i] = new CPicRectangle(file, true, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_polygonv_element = new CPicPolygon[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_polygonv_element[i] = new CPicPolygon(file, true, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_circlev_element = new CPicCircle[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_circlev_element[i] = new CPicCircle(file, true, project);
                }
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_textv_element = new CPicText[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_textv_element[i] = new CPicText(file, true, project);
                }
                //read_carousel_element
                if (file.CompilerVersion >= 55)
                {
                    file.Read16(out numberelement);
                    if (numberelement > 0)
                    {
                        read_carousel_element = new CPicCarousel[numberelement];
                        for (ushort i = 0; i < numberelement; i++) read_carousel_element[i] = new CPicCarousel(file, project);
                    }
                }
                // The hotkey list lies between the carousel and button pools in the stream.
                hotkeylist = HotKeys.LasalHotKeyList.Create(project, file);
                file.Read16(out numberelement);
                if (numberelement > 0)
                {
                    read_button_element = new CPicButton[numberelement];
                    for (ushort i = 0; i < numberelement; i++) read_button_element[i] = new CPicButton(file, project);
                }
                byte virtual_io_name_ident;
                file.Read08(out virtual_io_name_ident);
                // The marker must be 1; any other value sets FileSyntaxError, which makes Read
                // return false through the final state check.
                if (virtual_io_name_ident == 1)
                {
                    uint max_io_name;
                    // Layout: a 32-bit name count, 4 skipped bytes, then that many ASCII strings.
                    file.Read32(out max_io_name);
                    file.Skip(4);
                    if (max_io_name > 0)
                    {
                        string[] virtual_io_name = new string[max_io_name];
                        for (int i = 0; i < max_io_name; i++)
                        {
                            file.ReadASCII(out virtual_io_name[i]);
                        }
                        // The whole name array goes to every CIoMyIoIntern in the view and io
                        // pools; other element types in those pools get nothing.
                        if (read_view_element != null)
                        {
                            for (int i = 0; i < read_view_element.Length; i++)
                            {
                                CIoMyIoIntern io_element = read_view_element[i] as CIoMyIoIntern;
                                if (io_element != null)
                                    io_element.InjectVirtualName(virtual_io_name);
                            }
                        }
                        if (read_io_element != null)
                        {
                            for (int i = 0; i < read_io_element.Length; i++)
                            {
                                CIoMyIoIntern io_element = read_io_element[i] as CIoMyIoIntern;
                                if (io_element != null)
                                    io_element.InjectVirtualName(virtual_io_name);
                            }
                        }
                    }
                }
                else file.SetError(Miscellaneous.LseFile.ErrorState.FileSyntaxError);
                // Draw-order table: a 16-bit count, then per entry a type byte and a 16-bit index
                // into that type's pool. For example, type 3 with index 2 selects
                // read_circle_element[2]. Codes 6, 12, 13 and any unlisted code add nothing, and
                // if the count can't be read the list stays null.
                if (file.Read16(out numberelement))
                {
                    // The count only sets the capacity; skipped entries leave the list shorter.
                    mem_element = new List<IPicBase>(numberelement);
                    for (int i = 0; i < numberelement; i++)
                    {
                        byte element_type;
                        ushort element_index;
                        // An entry whose type or index can't be read is skipped, and the loop
                        // moves on.
                        if (file.Read08(out element_type) && file.Read16(out element_index))
                        {
                            switch (element_type)
                            {
                                case 1: AddElement(element_index, read_rect_element); break;
                                case 2: AddElement(element_index, read_text_element); break;
                                case 3: AddElement(element_index, read_circle_element); break;
                                case 4: AddElement(element_index, read_polygon_element); break;
                                case 5: AddElement(element_index, read_image_element); break;
                                case 7: AddElement(element_index, read_object_element); break;
                                case 8: AddElement(element_index, read_io_element); break;
                                case 9: AddElement(element_index, read_view_element); break;
                                case 10: AddElement(element_index, read_motion_element); break;
                                case 11: AddElement(element_index, read_button_element); break;
                                case 14: AddElement(element_index, read_rectv_element); break;
                                case 15: AddElement(element_index, read_textv_element); break;
                                case 16: AddElement(element_index, read_circlev_element); break;
                                case 17: AddElement(element_index, read_polygonv_element); break;
                                case 18: AddElement(element_index, read_carousel_element); break;
                            }
                        }
                    }
                }
            }
            // Success is the stream's error state at the end, so an error set by any earlier step
            // fails the whole read.
            return file.GetState();
        }
        /// <summary>
        /// Returns null rather than a partly read mask when Read or the stream reports an error.
        /// </summary>
        public static LasalPictureMask Create(Miscellaneous.LseFile file, Project.ILasalProject main)
        {
            LasalPictureMask obj = new LasalPictureMask(main);
            if (obj.Read(file) && file.GetState()) return obj;
            return null;
        }
        /// <summary>
        /// Every element is called, even after one returns true; the result is true if any element
        /// reported a change.
        /// </summary>
        public bool Overload(uint loader, uint summary)
        {
            bool result = false;
            if (mem_element != null)
            {
                for (int i = 0; i < mem_element.Count; i++)
                    if (mem_element[i].Overload(loader, summary))
                        result = true;
            }
            return result;
        }
        /// <summary>
        /// Same pattern as Overload: all elements are visited and the results are combined with a
        /// logical or.
        /// </summary>
        public bool OverloadObject(uint soll, uint loader)
        {
            bool result = false;
            if (mem_element != null)
            {
                for (int i = 0; i < mem_element.Count; i++)
                    if (mem_element[i].OverloadObject(soll, loader))
                        result = true;
            }
            return result;
        }
        /// <summary>
        /// Must be paired with ElementEnd, because the new host replaces whatever host the field
        /// held before. Each element gets the picture and is laid out at 0,0 inside the host, which
        /// itself sits at offx, offy in the parent.
        /// </summary>
        public ILasalUIHost ElementStatic(Picture.ILasalPicture picwin, int offx, int offy, double dx, double dy, ILasalUIHost parenthost)
        {
            if (mem_element != null)
            {
                // The room spans X1..X2 inclusive, hence the +1; the int casts truncate. For
                // example, X1 = 10, X2 = 19 and dx = 1.25 give 12.5, which becomes 12.
                double widthPhys = (Room.X2 - Room.X1 + 1) * dx;
                double heightPhys = (Room.Y2 - Room.Y1 + 1) * dy;
                widthPhys = (int)widthPhys;
                heightPhys = (int)heightPhys;
                host = project.CreateLasalUIHost(offx, offy, widthPhys, heightPhys, parenthost);
                foreach (IPicBase element in mem_element)
                {
                    if (element != null)
                    {
                        element.Picture = picwin;
                        element.BaseElementStatic(0, 0, dx, dy, host);
                    }
                }
                return host;
            }
            // With no elements, any host left from earlier is torn down before null is returned.
            ElementEnd();
            return null;
        }
        /// <summary>
        /// Hooks go off first. Element teardown then runs between the host's LockRemoveTillClear
        /// and Clear calls, and the field is set to null so a second call does not touch the old
        /// host.
        /// </summary>
        public void ElementEnd()
        {
            Hook(false);
            if (host != null)
                host.LockRemoveTillClear();
            if (mem_element != null)
            {
                foreach (IPicBase element in mem_element)
                {
                    if (element != null)
                        element.BaseElementEnd();
                }
            }
            if (host != null)
                host.Clear();
            host = null;
        }
        /// <summary>
        /// Elements start their dynamic phase before hooks are turned on, the reverse of the order
        /// in ElementEnd.
        /// </summary>
        public void ElementDynamic()
        {
            if (mem_element != null)
            {
                foreach (IPicBase element in mem_element)
                {
                    if (element != null)
                        element.BaseElementDynamic();
                }
            }
            Hook(true);
        }
        /// <summary>
        /// Does nothing when the project has no HookService or the list is null.
        /// </summary>
        public void Hook(bool state)
        {
            if (project.HookService != null && mem_element != null) foreach (IPicBase element in mem_element) if (element != null) element.Hook(state);
        }
        /// <summary>
        /// Asks elements in draw order and stops at the first one that takes the variable number;
        /// returns false if none does.
        /// </summary>
        public bool FunctionEdit(uint varno, bool opentoucheditor)
        {
            if (mem_element != null)
            {
                foreach (IPicBase element in mem_element)
                {
                    if (element != null)
                    {
                        if (element.FunctionEdit(varno, opentoucheditor))
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// The first element in draw order that accepts wins, so the earliest input in the list
        /// gets the editor.
        /// </summary>
        public bool FunctionEditFirstInput(bool opentoucheditor)
        {
            if (mem_element != null)
            {
                foreach (IPicBase element in mem_element)
                {
                    if (element != null)
                    {
                        if (element.FunctionEditFirstInput(opentoucheditor))
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Replaces only the first input element (not OnlyOutput) of numeric, date, time or string
        /// type with a deep copy of act_io. The copy takes on that element's properties through
        /// Merge.
        /// </summary>
        public bool FunctionXChangeFirstInput(IIoBase act_io)
        {
            if (mem_element != null)
            {
                for (int i = 0; i < mem_element.Count; i++)
                {
                    IIoBase element = mem_element[i] as IIoBase;
                    if (element != null && !element.OnlyOutput)
                    {
                        if (element is CIoNumeric || element is CIoDate || element is CIoTime || element is CIoString)
                        {
                            IIoBase newelement = (act_io as IPicBase).DeepCopy() as IIoBase;
                            if (newelement != null)
                            {
                                // The copy's Server is saved before Merge and put back afterwards,
                                // so the new element keeps act_io's server even if Merge changes
                                // it.
                                Properties.IVarLabel label = newelement.Server;
                                newelement.Merge(element);
                                newelement.Server = label;
                                mem_element[i] = (IPicBase)newelement;
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Walks from the last element to the first, so the element drawn last, which is on top,
        /// wins the hit. The result may be a nested element returned by GetElement.
        /// </summary>
        public IPicBase GetElementOfPicturemask(int posx, int posy)
        {
            if (mem_element != null)
            {
                int i = mem_element.Count;
                while (i > 0)
                {
                    --i;
                    IPicBase element = mem_element[i];
                    if (element != null)
                    {
                        IPicBase hit = element.GetElement(posx, posy);
                        if (hit != null)
                            return hit;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Returns null when the file had no hotkey list.
        /// </summary>
        public HotKeys.ILasalHotKey GetHotkey(KeyEventArgs e)
        {
            if (hotkeylist != null)
                return hotkeylist.GetHotkey(e);
            return null;
        }
    }
}
