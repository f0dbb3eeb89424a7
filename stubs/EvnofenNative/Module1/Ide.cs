// Stand-ins for the IDE's native functions Module1 calls as its own members (the IDE is not
// rebuilt; these are plain stand-ins over the stand-in types of stubs/EvnofenNative):
// point/rect copies (CopyDoublePoint, CopyDoubleRect, InitDoubleRect); releases (ReleasePropertyContainer, DestroyBackupAndRestoreModifiedFlags, DestroyChannelInfo, DestroyLinkInfo); observers (AttachObserver
// attach, DetachObserver detach, GetObservedServerData/GetObservedChannel/GetObservedTreeData/GetObservedVisualConfig the attached subject, ece); the view-active query IsViewActive; the
// IDE's tooltip control CExToolTipCtrl (ConstructToolTipCtrl ctor, CreateToolTipCtrl Create, SetToolTipCtrlAutoPosition/SetToolTipCtrlBalloon/SetToolTipCtrlTopMost settings, ShowToolTipCtrl show,
// HideToolTipCtrl hide, MoveToolTipCtrl move - it keeps text, position and state, it draws no window); routing builders
// (BuildRoutingNetwork, BuildRoutingConnectionSide); the options dialog bodies (LoadDialogOptions, StoreDialogOptions); the visual config of tree data (GetTreeDataVisualConfig); the
// project native part (AttachProjectNativePart attaches it to its node, whose tree notices then reach the glue's
// ForwardTreeDataDeleted and ForwardSelectTreeData; SetProjectNativePartProject; DetachProjectNativePart detaches it); and the tree commands
// (GetOwnerTree, ExecuteOnTree, QueryOnTree, IsTreeDataHidden, IsTreeDataInactive).

using System.Runtime.InteropServices;
using ATL;
using Evnofen.Common;
using Evnofen.GUI;
using Evnofen.HardwareEditor;
using Evnofen.Project;

internal partial class Module1
{
    // ---- points and rectangles ----

    internal static unsafe CDoublePoint* CopyDoublePoint(CDoublePoint* target, CDoublePoint* source)
    {
        *target = *source;
        return target;
    }

    internal static unsafe CDoubleRect* CopyDoubleRect(CDoubleRect* target, CDoubleRect* source)
    {
        *target = *source;
        return target;
    }

    internal static unsafe CDoubleRect* InitDoubleRect(CDoubleRect* rect, double left, double top, double right, double bottom)
    {
        rect->left = left;
        rect->top = top;
        rect->right = right;
        rect->bottom = bottom;
        return rect;
    }

    // ---- releases ----

    /// <summary>Releases a property container reference (the container belongs to the host; the reference is cleared).</summary>
    internal static unsafe void ReleasePropertyContainer(CPropertyContainerBase* container)
    {
        *(nint*)container = 0;
    }

    /// <summary>~CBackupAndRestoreModifiedFlags: the command's backup of the project's modified flags is dropped.</summary>
    internal static unsafe void DestroyBackupAndRestoreModifiedFlags(Evnofen.Command.CBackupAndRestoreModifiedFlags* flags)
    {
        *(int*)flags = 0;
    }

    /// <summary>~SChannelInfo (20 bytes).</summary>
    internal static unsafe void DestroyChannelInfo(Evnofen.ProjectHelper.SChannelInfo* info)
    {
        NativeMemory.Clear(info, 20);
    }

    /// <summary>~SHWLinkInfo: the stand-in record owns nothing.</summary>
    internal static unsafe void DestroyLinkInfo(SHWLinkInfo* info)
    {
    }

    // ---- observers: the subject is kept at +4 of the observer ----

    internal static unsafe void AttachObserver(IObserverImpl* observer, ISubject* subject, bool bNotify)
    {
        observer->m_pSubject = subject;
    }

    internal static unsafe void DetachObserver(IObserverImpl* observer)
    {
        observer->m_pSubject = null;
    }

    /// <summary>The server data a pin's server observer is attached to.</summary>
    internal static unsafe IServerData* GetObservedServerData(ServerDataObserver* observer)
    {
        return (IServerData*)observer->m_pSubject;
    }

    /// <summary>The channel a pin's channel observer is attached to (the subject part sits at +12 of the channel).</summary>
    internal static unsafe IChannel* GetObservedChannel(ChannelObserver* observer)
    {
        return observer->m_pSubject == null ? null : (IChannel*)((byte*)observer->m_pSubject - 12);
    }

    /// <summary>The tree data a module's tree observer is attached to.</summary>
    internal static unsafe CHWTreeData* GetObservedTreeData(IObserverImpl* observer)
    {
        return (CHWTreeData*)observer->m_pSubject;
    }

    /// <summary>The visual config a module's view mode observer is attached to (its subject part is at +0).</summary>
    internal static unsafe IHwVisualConfig* GetObservedVisualConfig(IObserverImpl* observer)
    {
        return (IHwVisualConfig*)observer->m_pSubject;
    }

    /// <summary>Prepares a module's native part for new tree data; the stand-in part needs no preparation.</summary>
    internal static unsafe void ece(CHwModuleNativePart* part)
    {
    }

    /// <summary>Whether the IDE shows the view; the stand-in host shows both the editor and the property view.</summary>
    internal static bool IsViewActive(IHardwareEditorView.eHardwareEditorView view)
    {
        return true;
    }

    // ---- the IDE's tooltip control ----

    internal static unsafe CExToolTipCtrl* ConstructToolTipCtrl(CExToolTipCtrl* control)
    {
        NativeMemory.Clear(control, (nuint)sizeof(CExToolTipCtrl));
        return control;
    }

    internal static unsafe int CreateToolTipCtrl(CExToolTipCtrl* control, CWnd* parent, int mode)
    {
        control->m_bCreated = 1;
        control->m_nMode = mode;
        return 1;
    }

    internal static unsafe void SetToolTipCtrlAutoPosition(CExToolTipCtrl* control, bool bAutoPosition)
    {
        control->m_bAutoPosition = bAutoPosition ? 1 : 0;
    }

    internal static unsafe void SetToolTipCtrlBalloon(CExToolTipCtrl* control, bool bBalloon)
    {
        control->m_bBalloon = bBalloon ? 1 : 0;
    }

    internal static unsafe void SetToolTipCtrlTopMost(CExToolTipCtrl* control, bool bTopMost)
    {
        control->m_bTopMost = bTopMost ? 1 : 0;
    }

    /// <summary>Shows the text; at pt when given, else where the control places itself.</summary>
    internal static unsafe void ShowToolTipCtrl(CExToolTipCtrl* control, AtlValue* strText, CPoint* pt, bool bUsePosition, bool bKeep)
    {
        if (control->m_pszText != null)
        {
            NativeMemory.Free(control->m_pszText);
        }
        control->m_pszText = strText != null ? DuplicateChars(strText->m_pszData) : null;
        if (bUsePosition && pt != null)
        {
            control->m_ptPosition = *pt;
        }
        control->m_bVisible = 1;
    }

    internal static unsafe void HideToolTipCtrl(CExToolTipCtrl* control)
    {
        control->m_bVisible = 0;
    }

    internal static unsafe void MoveToolTipCtrl(CExToolTipCtrl* control, CPoint* pt)
    {
        if (pt != null)
        {
            control->m_ptPosition = *pt;
        }
    }

    // ---- routing: the IDE's autorouter is not part of the stand-in, so no pins or segments are built ----

    internal static unsafe void BuildRoutingNetwork(CHwRoutingNetwork* network)
    {
    }

    internal static unsafe void BuildRoutingConnectionSide(CHwRoutingConnection* connection, bool bStart)
    {
    }

    // ---- the options dialog's bodies: the stand-in dialog has no options to load or store ----

    internal static unsafe void LoadDialogOptions(CDlgHWManagedItfOptions* dialog)
    {
    }

    internal static unsafe void StoreDialogOptions(CDlgHWManagedItfOptions* dialog)
    {
    }

    // ---- tree data ----

    /// <summary>The visual config of the tree data's normal view.</summary>
    internal static unsafe IHwVisualConfig* GetTreeDataVisualConfig(CHWTreeData* pTreeData)
    {
        return pTreeData->get_VisualCfgFromTreeData(EVisualViewTypeId.eVIEWTYPE_NORMAL);
    }

    /// <summary>The project native part observes the tree data: a deletion reaches ForwardTreeDataDeleted, a change ForwardSelectTreeData.</summary>
    internal static unsafe void AttachProjectNativePart(CHwProjectNativePart* part, CHWTreeData* pTreeData)
    {
        part->m_TreeDataObserver.m_pSubject = (ISubject*)pTreeData;
        nint pPart = (nint)part;
        pTreeData->Attach(&part->m_TreeDataObserver, delegate (CHWTreeData* pDeleted)
        {
            if (pDeleted != null)
            {
                ForwardTreeDataDeleted((CHwProjectNativePart*)pPart, pDeleted);
            }
            else
            {
                ForwardSelectTreeData((CHwProjectNativePart*)pPart);
            }
        });
    }

    /// <summary>The project native part takes the project its managed part reports.</summary>
    internal static unsafe void SetProjectNativePartProject(CHwProjectNativePart* part, IProject* pProject)
    {
        part->m_pProject = pProject;
    }

    /// <summary>The project native part lets go of tree data and project.</summary>
    internal static unsafe void DetachProjectNativePart(CHwProjectNativePart* part)
    {
        CHWTreeData* pTreeData = (CHWTreeData*)part->m_TreeDataObserver.m_pSubject;
        if (pTreeData != null)
        {
            pTreeData->Detach(&part->m_TreeDataObserver);
        }
        part->m_TreeDataObserver.m_pSubject = null;
        part->m_pProject = null;
    }

    /// <summary>The project whose tree holds the tree data.</summary>
    internal static unsafe IProject* GetOwnerTree(CHWTreeData* pTreeData)
    {
        return pTreeData != null ? pTreeData->GetProject() : null;
    }

    /// <summary>Runs the IDE command id on the tree data through the project's command processor: 0 when it ran, else 1.</summary>
    internal static unsafe int ExecuteOnTree(IProject* pProject, CHWTreeData* pTreeData, uint command, int parameter)
    {
        if (pProject == null || pTreeData == null || pProject->GetCmdProcessor() == null)
        {
            return 1;
        }
        return pProject->GetCmdProcessor()->Execute(pTreeData->CreateCmd((int)command)) ? 0 : 1;
    }

    /// <summary>Whether the IDE command id applies to the tree data: 1 for a node that is not being removed, else 0.</summary>
    internal static unsafe int QueryOnTree(IProject* pProject, CHWTreeData* pTreeData, uint command, int parameter)
    {
        return (pProject != null && pTreeData != null && !pTreeData->get_DoRemove()) ? 1 : 0;
    }

    internal static unsafe bool IsTreeDataHidden(CHWTreeData* pTreeData)
    {
        return pTreeData->get_IsHidden();
    }

    internal static unsafe bool IsTreeDataInactive(CHWTreeData* pTreeData)
    {
        return pTreeData->get_IsInactive();
    }
}
