using WpfHardwareEditor.ViewModels.Base;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using Evnofen.Command;
using Evnofen.Common;
using Evnofen.Project;
using ATL;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// A managed part of the hardware editor as the glue and the other parts reach it: its parent
    /// part, its view model, the IDE's tree data and property container behind it, the commands it
    /// runs and creates (CHwCmdFactory calls CreateCmd through the owner's GCHandle), and the drops
    /// it accepts.
    /// </summary>
    public interface IHwPart
    {
        IHwPart GetParent();

        ElementHWBase GetElementHwBase();

        unsafe CHWTreeData* GetTreeData();

        unsafe IPropertyContainer* GetPropertyContainer();

        unsafe bool ExecuteCmd(ICmd* pCmd);

        unsafe ICmd* CreateCmd(int id);

        /// <summary>Whether the part would accept what is being dragged over it.</summary>
        bool DropLike(ViewModelBase sender, BaseEventArgs e);

        bool Drop(ViewModelBase sender, BaseEventArgs e);
    }

    /// <summary>A part that shows a pin and its connected state.</summary>
    public interface IHwPinPart
    {
        void SetConnected(bool bConnected);

        bool IsConnected();
    }

    /// <summary>A part that watches a channel value (Module1.NotifyWatchChanged / NotifyGetChannel).</summary>
    public interface IHwWatchPart
    {
        unsafe void OnWatchChanged(AtlValue* rstrNewValue, bool bReadOnly);

        unsafe void GetChannel(IChannel** pChannel, SHWObjectInfo** pInfo);
    }

    /// <summary>Type ids of the container parts (GetTypeId), beside the literal ids 100-111 of the other parts.</summary>
    public enum EContainerTypeId : uint
    {
        ModulChild = 101,
        ConnectorChild = 105,
        Group = 106,
    }
}
