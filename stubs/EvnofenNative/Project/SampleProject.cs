// Data of the stand-in host's sample project (not a host type): a PLC root with three modules
// (CPU, digital input, digital output), one unplaced analog module, each with a visual config
// (the module drawing 006 ships, position, a name text, a RUN LED, one column with a connector -
// its drawing - and its pins, without an image, on the module's channels) and IO entries; and a
// catalogue with one category, one bus type and three device types; and one connection (a DI16 pin
// to a DO16 pin) and one group framing DI16 and DO16 (SampleProject.Layout.cs). The command
// processor adds a module of a device type through InsertDevice and places a moved one through
// PlaceAfterLast. Every block it allocates is recorded with the project and freed by IProject.Destroy.

using System;
using System.Collections.Generic;
using System.IO;
using ATL;
using Evnofen.Common;
using Evnofen.HardwareEditor;
using std;

namespace Evnofen.Project
{
    internal static unsafe partial class SampleProject
    {
        const string BusType = "EBUS";

        /// <summary>The sample's modules stand this far apart in mm (x 20, 60, 100; the drawing is 30 mm wide).</summary>
        const int ModuleStep = 40;

        // The drawings of 006 (src/VisualComponents), which the build copies beside the host's
        // executable; the IDE hands the editor absolute image paths.
        static readonly string ModuleDrawing = Path.Combine(AppContext.BaseDirectory, "VisualComponents", "Base_Module.xaml");
        static readonly string ConnectorDrawing = Path.Combine(AppContext.BaseDirectory, "VisualComponents", "Connectors", "Connector_3pin.xaml");

        internal static void Build(IProject* project)
        {
            List<nint> blocks = IProject.CatalogueOf(project).Blocks;
            Builder b = new Builder(project, blocks);

            CHWTreeData* plc = CHWTreeData.Create(project, null, "PLC", "PLC", true);
            project->m_pPlcRoot = plc;
            b.AddModule(plc, "CPU", 20, 20, 0);
            b.AddModule(plc, "DI16", 60, 20, 4);
            b.AddModule(plc, "DO16", 100, 20, 4);

            CHWTreeData* unplaced = CHWTreeData.Create(project, null, "Unplaced", "UNPLACED", false);
            project->m_pUnplacedRoot = unplaced;
            b.AddModule(unplaced, "AI4", 20, 20, 2);
            b.AddConnection(plc->GetChild(1), plc->GetChild(2), "PLC.DI16.X1.1", "PLC.DO16.X1.1");
            b.AddGroup("Group1", "DI16 and DO16", 55, 10, 80, 100, "DI16", "DO16");

            IProject.Catalogue catalogue = IProject.CatalogueOf(project);
            IProject.Category category = new IProject.Category();
            category.Key = b.Key("I/O modules");
            category.BusTypes.Add((nint)b.Key(BusType));
            catalogue.Categories.Add(category);
            b.AddDevice(catalogue, "DI16", "Digital input, 16 channels", 4);
            b.AddDevice(catalogue, "DO16", "Digital output, 16 channels", 4);
            b.AddDevice(catalogue, "AI4", "Analog input, 4 channels", 2);
        }

        /// <summary>
        /// The module the IDE's insert command adds below parent for the device type entry: named
        /// after the type (numbered until the project holds no node of that name), with a visual
        /// config as the sample's modules have, placed after the parent's last module.
        /// </summary>
        internal static void InsertDevice(CHWTreeData* parent, SHWDeviceTypeEntry* pEntry)
        {
            IProject* project = parent->GetProject();
            IProject.Device device = project->DeviceOf(pEntry);
            string name = device.Name;
            for (int n = 1; HoldsName(project->GetPlcRoot(), name) || HoldsName(project->GetUnplacedRoot(), name); n++)
            {
                name = device.Name + "_" + n;
            }
            CPoint pt = NextPosition(parent);
            new Builder(project, IProject.CatalogueOf(project).Blocks).AddModule(parent, name, pt.x, pt.y, device.Channels);
        }

        /// <summary>Moves the node's module (its normal view) to where a module added below parent goes.</summary>
        internal static void PlaceAfterLast(CHWTreeData* parent, CHWTreeData* node)
        {
            IHwVisualConfig* config = node->get_VisualCfgFromTreeData(EVisualViewTypeId.eVIEWTYPE_NORMAL);
            if (config != null)
            {
                config->m_ptPosition = NextPosition(parent);
            }
        }

        /// <summary>ModuleStep right of the parent's last module, or where the sample's first module stands.</summary>
        static CPoint NextPosition(CHWTreeData* parent)
        {
            CPoint pt = new CPoint { x = 20, y = 20 };
            CHWTreeData* last = parent->GetChild(parent->GetChildCount() - 1);
            IHwVisualConfig* config = last != null ? last->get_VisualCfgFromTreeData(EVisualViewTypeId.eVIEWTYPE_NORMAL) : null;
            if (config != null)
            {
                pt.x = config->m_ptPosition.x + ModuleStep;
                pt.y = config->m_ptPosition.y;
            }
            return pt;
        }

        static bool HoldsName(CHWTreeData* node, string name)
        {
            if (string.Equals(node->get_ComName4Project(), name, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            for (int i = 0; i < node->GetChildCount(); i++)
            {
                if (HoldsName(node->GetChild(i), name))
                {
                    return true;
                }
            }
            return false;
        }

        sealed partial class Builder
        {
            readonly IProject* m_project;
            readonly List<nint> m_blocks;

            public Builder(IProject* project, List<nint> blocks)
            {
                m_project = project;
                m_blocks = blocks;
            }

            T* New<T>() where T : unmanaged
            {
                T* p = NativeHeap.Alloc<T>();
                m_blocks.Add((nint)p);
                return p;
            }

            void Set(AtlValue* str, string value)
            {
                NativeHeap.SetString(&str->m_pszData, value);
                m_blocks.Add((nint)str->m_pszData);
            }

            public CKey* Key(string value)
            {
                CKey* key = New<CKey>();
                NativeHeap.SetString(&key->m_pszData, value);
                m_blocks.Add((nint)key->m_pszData);
                return key;
            }

            public void AddDevice(IProject.Catalogue catalogue, string name, string description, int nChannels)
            {
                IProject.Device device = new IProject.Device();
                device.BusType = BusType;
                device.Name = name;
                device.Channels = nChannels;
                device.Description = New<AtlValue>();
                Set(device.Description, description);
                device.ImgPath = New<AtlValue>();
                Set(device.ImgPath, ModuleDrawing);
                catalogue.Devices.Add(device);
            }

            /// <summary>A module below parent with its visual config and nChannels channels (pins and IO entries).</summary>
            public void AddModule(CHWTreeData* parent, string name, int x, int y, int nChannels)
            {
                CHWTreeData* node = CHWTreeData.Create(m_project, parent, name, parent->GetKey() + "." + name, false);

                IHwVisualConfig* config = New<IHwVisualConfig>();
                Set(&config->m_strImgPath, ModuleDrawing);
                config->m_ptPosition.x = x;
                config->m_ptPosition.y = y;

                CHwVisualText* text = New<CHwVisualText>();
                Set(&text->m_strKey, node->GetKey() + ".Name");
                Set(&text->m_strText, name);
                text->m_ptPosition.x = 4;
                text->m_ptPosition.y = 4;
                SetOne(&config->m_vTexts._Myfirst, &config->m_vTexts._Mylast, &config->m_vTexts._Myend, text);

                CHwVisualLed* led = New<CHwVisualLed>();
                Set(&led->m_strKey, node->GetKey() + ".RUN");
                Set(&led->m_strDescription, "RUN");
                led->m_nColor = 0xFF00FF00;
                led->m_nInactiveColor = 0xFF404040;
                led->m_nInterval = 500;
                led->m_ptPosition.x = 4;
                led->m_ptPosition.y = 24;
                SetOne(&config->m_vLeds._Myfirst, &config->m_vLeds._Mylast, &config->m_vLeds._Myend, led);

                IServerData* server = New<IServerData>();

                if (nChannels > 0)
                {
                    CHwVisualConnector* connector = New<CHwVisualConnector>();
                    Set(&connector->m_strKey, node->GetKey() + ".X1");
                    Set(&connector->m_strImgPath, ConnectorDrawing);
                    Set(&connector->m_strDescription, "X1");
                    connector->m_ptPosition.x = 4;
                    connector->m_ptPosition.y = 44;

                    IHwConnectorPin** pins = (IHwConnectorPin**)New(nChannels * sizeof(void*));
                    for (int i = 0; i < nChannels; i++)
                    {
                        string channelName = name + ".CH" + (i + 1);
                        IChannel* channel = New<IChannel>();
                        channel->m_pServerData = server;

                        SHWObjectInfo* info = New<SHWObjectInfo>();

                        SHWIOSEntry* entry = New<SHWIOSEntry>();
                        Set(&entry->m_strName, channelName);
                        entry->m_pChannel = channel;
                        entry->m_pObjectInfo = info;
                        node->AddIOSEntry(entry);

                        IHwConnectorPin* pin = New<IHwConnectorPin>();
                        Set((AtlValue*)&pin->m_key, node->GetKey() + ".X1." + (i + 1));
                        Set(&pin->m_strDescription, channelName);
                        Set(&pin->m_strBusType, BusType);
                        pin->m_ptPosition.x = 0;
                        pin->m_ptPosition.y = 12 * i;
                        pin->m_pChannel = channel;
                        pin->m_pObjectInfo = info;
                        pin->m_pIOSEntry = entry;
                        pins[i] = pin;
                    }
                    connector->m_vPins._Myfirst = pins;
                    connector->m_vPins._Mylast = pins + nChannels;
                    connector->m_vPins._Myend = pins + nChannels;

                    // one column with this connector (a vector of CHwVisualConnector* at +4/+8/+12)
                    VisualConnectorVector* column = (VisualConnectorVector*)New(4 + 3 * sizeof(void*));
                    CHwVisualConnector** slot = (CHwVisualConnector**)New(sizeof(void*));
                    *slot = connector;
                    *(CHwVisualConnector***)((byte*)column + 4) = slot;
                    *(CHwVisualConnector***)((byte*)column + 8) = slot + 1;
                    *(CHwVisualConnector***)((byte*)column + 12) = slot + 1;
                    config->m_pColumns = column;
                    config->m_nColumnCount = 1;
                }

                node->SetVisualConfig(EVisualViewTypeId.eVIEWTYPE_NORMAL, config);
            }

            void* New(int size)
            {
                void* p = System.Runtime.InteropServices.NativeMemory.AllocZeroed((nuint)size);
                m_blocks.Add((nint)p);
                return p;
            }

            void SetOne<T>(T*** first, T*** last, T*** end, T* element) where T : unmanaged
            {
                T** slot = (T**)New(sizeof(void*));
                *slot = element;
                *first = slot;
                *last = slot + 1;
                *end = slot + 1;
            }
        }
    }

    /// <summary>
    /// Builds the name map of a device type entry (std::map of CKey to int, 32-bit layout): a head
    /// node whose parent link is the root, and one node per name (links at +0/+4/+8, key at +12,
    /// value at +16, colour at +20, nil flag at +21). Module1 erases it (DestroyDeviceTypeNameMap).
    /// </summary>
    internal static unsafe class DeviceTypeNames
    {
        const int NodeSize = 24;

        internal static void Init(DeviceTypeNameBuffer* names, string name)
        {
            byte* head = (byte*)System.Runtime.InteropServices.NativeMemory.AllocZeroed(NodeSize);
            head[21] = 1;
            byte* node = (byte*)System.Runtime.InteropServices.NativeMemory.AllocZeroed(NodeSize);
            NativeHeap.SetString((sbyte**)(node + 12), name);
            node[20] = 1;
            *(byte**)(node + 0) = head;
            *(byte**)(node + 4) = head;
            *(byte**)(node + 8) = head;
            *(byte**)(head + 0) = node;
            *(byte**)(head + 4) = node;
            *(byte**)(head + 8) = node;
            *(byte**)((byte*)names + 4) = head;
            if (sizeof(void*) == 4)
            {
                // the size at +8 (in a 64-bit process the head pointer reaches into it)
                *(int*)((byte*)names + 8) = 1;
            }
        }
    }
}
