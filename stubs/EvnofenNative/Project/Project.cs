// Stand-ins for the IDE's native project objects (Evnofen.Project): IProject, IChannel and
// IServerData. The IDE's project is not rebuilt: IProject holds only what the editor asks the host
// for - the hardware tree (a PLC root and the unplaced root with their modules), the command
// processor, the device catalogue (categories with bus types, device types per bus type), and the
// connections and visual groups of the hardware view (HardwareEditor/Connection.cs).
// IProject.CreateSample builds a small project in memory; Project/SampleProject.cs holds its data.

using System.Collections.Generic;
using System.Runtime.InteropServices;
using ATL;
using Evnofen.Command;
using Evnofen.Common;
using Evnofen.HardwareEditor;

namespace Evnofen.Project
{
    /// <summary>The server data of a hardware object (the subject a pin's server observer attaches to).</summary>
    public partial struct IServerData { }

    /// <summary>
    /// A channel (IO point) of a module: its value and its server data; observers attach to the
    /// channel's subject part at +12 (Module1.AttachChannelObserver), which holds no data.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public unsafe partial struct IChannel
    {
        public AtlValue m_strValue;
        public IServerData* m_pServerData;

        public IServerData* GetServerData() { return m_pServerData; }

        /// <summary>Writes a value to the channel (kept as the channel's value; there is no PLC behind the stand-in).</summary>
        public bool WriteValue(string strValue)
        {
            NativeHeap.SetString(&NativeHeap.AddressOf(ref this)->m_strValue.m_pszData, strValue);
            return true;
        }
    }

    public unsafe partial struct IProject
    {
        public CHWTreeData* m_pPlcRoot;
        public CHWTreeData* m_pUnplacedRoot;
        public ICmdProc* m_pCmdProc;

        /// <summary>One catalogue category: its key and the bus types it offers.</summary>
        internal sealed class Category
        {
            public CKey* Key;
            public readonly List<nint> BusTypes = new List<nint>();
        }

        /// <summary>One device type: its bus type, name, channels, description and image.</summary>
        internal sealed class Device
        {
            public string BusType;
            public string Name;
            public int Channels;
            public AtlValue* Description;
            public AtlValue* ImgPath;
        }

        internal sealed class Catalogue
        {
            public readonly List<Category> Categories = new List<Category>();
            public readonly List<Device> Devices = new List<Device>();
            public readonly List<nint> Blocks = new List<nint>();
            // the hardware view beside the tree (HardwareEditor/Connection.cs)
            public readonly List<nint> Connections = new List<nint>();
            public readonly List<nint> Groups = new List<nint>();
        }

        static readonly Dictionary<nint, Catalogue> s_catalogues = new Dictionary<nint, Catalogue>();

        internal static Catalogue CatalogueOf(IProject* project)
        {
            lock (s_catalogues)
            {
                Catalogue catalogue;
                if (!s_catalogues.TryGetValue((nint)project, out catalogue))
                {
                    catalogue = new Catalogue();
                    s_catalogues.Add((nint)project, catalogue);
                }
                return catalogue;
            }
        }

        Catalogue MyCatalogue
        {
            get { return CatalogueOf(NativeHeap.AddressOf(ref this)); }
        }

        // ---- tree and commands ----

        public CHWTreeData* GetPlcRoot() { return m_pPlcRoot; }

        /// <summary>The root of the modules that are in the project but not placed below the PLC.</summary>
        public CHWTreeData* GetUnplacedRoot() { return m_pUnplacedRoot; }

        public ICmdProc* GetCmdProcessor() { return m_pCmdProc; }

        // ---- device catalogue ----

        public int GetCatalogueCategoryCount() { return MyCatalogue.Categories.Count; }

        /// <summary>The key (name) of category idx; null outside the range.</summary>
        public CKey* GetCatalogueCategory(int idx)
        {
            List<Category> categories = MyCatalogue.Categories;
            return (idx < 0 || idx >= categories.Count) ? null : categories[idx].Key;
        }

        public int GetCatalogueBusTypeCount(int category)
        {
            List<Category> categories = MyCatalogue.Categories;
            return (category < 0 || category >= categories.Count) ? 0 : categories[category].BusTypes.Count;
        }

        /// <summary>Bus type key idx of a category; null outside the range.</summary>
        public CKey* GetCatalogueBusType(int category, int idx)
        {
            List<Category> categories = MyCatalogue.Categories;
            if (category < 0 || category >= categories.Count || idx < 0 || idx >= categories[category].BusTypes.Count)
            {
                return null;
            }
            return (CKey*)categories[category].BusTypes[idx];
        }

        /// <summary>Number of device types for the bus type.</summary>
        public int GetDeviceTypeEntryCount(CKey* keyBusType)
        {
            return DevicesOf(keyBusType).Count;
        }

        /// <summary>
        /// A new device type entry (native heap, owned by the caller, freed with
        /// Module1.ClearDeviceTypeEntryList and delete) for device idx of the bus type; null outside
        /// the range. Its name set at +12 holds the device type name.
        /// </summary>
        public SHWDeviceTypeEntry* CreateDeviceTypeEntry(CKey* keyBusType, int idx)
        {
            List<int> devices = DevicesOf(keyBusType);
            if (idx < 0 || idx >= devices.Count)
            {
                return null;
            }
            Device device = MyCatalogue.Devices[devices[idx]];
            SHWDeviceTypeEntry* entry = NativeHeap.Alloc<SHWDeviceTypeEntry>();
            entry->m_nDevice = devices[idx];
            DeviceTypeNames.Init(&entry->m_Names, device.Name);
            return entry;
        }

        /// <summary>Description of the entry's device type; null for an unknown entry.</summary>
        public AtlValue* GetDeviceDescription(SHWDeviceTypeEntry* pEntry)
        {
            Device device = DeviceOf(pEntry);
            return device != null ? device.Description : null;
        }

        /// <summary>Image path of the entry's device type; null for an unknown entry.</summary>
        public AtlValue* GetDeviceImgPath(SHWDeviceTypeEntry* pEntry)
        {
            Device device = DeviceOf(pEntry);
            return device != null ? device.ImgPath : null;
        }

        internal Device DeviceOf(SHWDeviceTypeEntry* pEntry)
        {
            List<Device> devices = MyCatalogue.Devices;
            if (pEntry == null || pEntry->m_nDevice < 0 || pEntry->m_nDevice >= devices.Count)
            {
                return null;
            }
            return devices[pEntry->m_nDevice];
        }

        List<int> DevicesOf(CKey* keyBusType)
        {
            List<int> result = new List<int>();
            if (keyBusType == null)
            {
                return result;
            }
            string busType = NativeHeap.GetString(keyBusType->m_pszData);
            List<Device> devices = MyCatalogue.Devices;
            for (int i = 0; i < devices.Count; i++)
            {
                if (string.Equals(devices[i].BusType, busType, System.StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(i);
                }
            }
            return result;
        }

        // ---- creation ----

        /// <summary>
        /// A project with the sample hardware and catalogue of SampleProject (native heap). Free it
        /// with Destroy.
        /// </summary>
        public static IProject* CreateSample()
        {
            IProject* project = NativeHeap.Alloc<IProject>();
            project->m_pCmdProc = NativeHeap.Alloc<ICmdProc>();
            SampleProject.Build(project);
            return project;
        }

        /// <summary>Frees a project made by CreateSample with its tree, visual data and catalogue.</summary>
        public static void Destroy(IProject* project)
        {
            if (project == null)
            {
                return;
            }
            CHWTreeData.Destroy(project->m_pPlcRoot);
            CHWTreeData.Destroy(project->m_pUnplacedRoot);
            ICmdProc.Destroy(project->m_pCmdProc);
            Catalogue catalogue = CatalogueOf(project);
            foreach (nint block in catalogue.Blocks)
            {
                NativeHeap.Free((void*)block);
            }
            lock (s_catalogues)
            {
                s_catalogues.Remove((nint)project);
            }
            NativeHeap.Free(project);
        }
    }
}
