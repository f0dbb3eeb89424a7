// Start example: does the IDE's part of opening the hardware editor and no more. It sets up the
// native window block of the IDE (CWpfWrapperWndHwMain, stand-in) holding the stand-in project (a PLC
// root with a few modules and an unplaced module), lets the glue create the editor control and bind
// its view model (Module1.CreateWrapperHandles, BindContainerViewModel, SetInteractionMode,
// FocusElement, ShowSelectionVisible) and the toolbox beside it over the project's device catalogue
// (CreateToolboxHandle, BindToolboxViewModel), shows both, and releases all it made on close.
// The glue keeps pointers and GCHandles as 32-bit ints: it runs only as a 32-bit Windows process.
// Usage: HardwareEditorHost   (Windows, x86)
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Evnofen.HardwareEditor;
using Evnofen.Project;
using WpfHardwareEditor.Controls;

namespace HardwareEditorHost
{
    public static unsafe class Program
    {
        /// <summary>Where the toolbox window keeps its view's handle box (as Module1.CreateToolboxHandle stores it).</summary>
        const int ToolboxHandleOffset = 136;

        [STAThread]
        public static int Main(string[] args)
        {
            if (IntPtr.Size != 4)
            {
                Console.Error.WriteLine("HardwareEditorHost runs only as a 32-bit process (build for x86).");
                return 1;
            }

            Application app = new Application();

            // The IDE's part: its project and its native editor window.
            IProject* project = IProject.CreateSample();
            CWpfWrapperWndHwMain* wnd = (CWpfWrapperWndHwMain*)NativeMemory.AllocZeroed((nuint)sizeof(CWpfWrapperWndHwMain));
            wnd->m_pProject = project;
            wnd->m_iModus = 0;

            Module1.CreateWrapperHandles(wnd);
            Module1.BindContainerViewModel(wnd);
            Module1.SetInteractionMode(wnd, wnd->m_iModus);

            HardwareEditorContainer container = (HardwareEditorContainer)Target(wnd->m_pHardwareEditorContainerView->m_handle);

            // The IDE's toolbox window beside the editor: its view and the catalogue's view model.
            CWpfWrapperWndHwToolbox* toolboxWnd = (CWpfWrapperWndHwToolbox*)NativeMemory.AllocZeroed((nuint)sizeof(CWpfWrapperWndHwToolbox));
            Module1.CreateToolboxHandle(toolboxWnd);
            Module1.BindToolboxViewModel(toolboxWnd, project);
            ToolboxHandle* toolboxHandle = *(ToolboxHandle**)((byte*)toolboxWnd + ToolboxHandleOffset);

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(240) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            if (toolboxHandle != null)
            {
                ToolboxContainer toolbox = (ToolboxContainer)Target(toolboxHandle->m_handle);
                Grid.SetColumn(toolbox, 0);
                grid.Children.Add(toolbox);
            }
            Grid.SetColumn(container, 1);
            grid.Children.Add(container);

            Window window = new Window { Title = "HardwareEditorHost", Width = 1264, Height = 768 };
            window.Content = grid;

            window.Loaded += delegate
            {
                Module1.FocusElement(wnd);
                Module1.ShowSelectionVisible(wnd);
            };
            window.Closed += delegate
            {
                Module1.ReleaseToolboxHandle(toolboxWnd);
                NativeMemory.Free(toolboxWnd);
                Release(wnd);
                IProject.Destroy(project);
            };
            return app.Run(window);
        }

        static object Target(int handle)
        {
            return GCHandle.FromIntPtr(new IntPtr(handle)).Target;
        }

        /// <summary>
        /// What the IDE's window does when it closes: the view model is disposed (its project part,
        /// modules and native parts go with it), then the three handle slots are freed, then the
        /// window block.
        /// </summary>
        static void Release(CWpfWrapperWndHwMain* wnd)
        {
            if (wnd->m_pHardwareEditorContainerViewModel != null)
            {
                ((IDisposable)Target(wnd->m_pHardwareEditorContainerViewModel->m_handle)).Dispose();
                Module1.FreeGCHandle((GCHandleHolder*)wnd->m_pHardwareEditorContainerViewModel);
                Module1.delete(wnd->m_pHardwareEditorContainerViewModel);
                wnd->m_pHardwareEditorContainerViewModel = null;
            }
            if (wnd->m_pWrapperWndHwMain != null)
            {
                Module1.FreeGCHandle((GCHandleHolder*)wnd->m_pWrapperWndHwMain);
                Module1.delete(wnd->m_pWrapperWndHwMain);
                wnd->m_pWrapperWndHwMain = null;
            }
            // m_pWrapperWndView and m_pHardwareEditorContainerView are the same slot.
            if (wnd->m_pWrapperWndView != null)
            {
                Module1.FreeGCHandle((GCHandleHolder*)wnd->m_pWrapperWndView);
                Module1.delete(wnd->m_pWrapperWndView);
                wnd->m_pWrapperWndView = null;
                wnd->m_pHardwareEditorContainerView = null;
            }
            NativeMemory.Free(wnd);
        }
    }
}
