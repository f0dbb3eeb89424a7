// Start example: does the IDE's part of hosting a runtime control and no more. It creates a window,
// asks the manager for a control in it, initialises it, passes resizes on and ends it on close.
// Usage: LseHost <project file> [object name] [resource folder] [temp folder]   (Windows only)
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Evnofen.VisualObjView;

namespace LseHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: LseHost <project file> [object name] [resource folder] [temp folder]");
                return 1;
            }
            string project = Path.GetFullPath(args[0]);
            string objName = args.Length > 1 ? args[1] : Path.GetFileNameWithoutExtension(project);
            string resources = args.Length > 2 ? args[2] : Path.GetDirectoryName(project);
            string temp = args.Length > 3 ? args[3] : Path.GetTempPath();

            Application app = new Application();
            Window window = new Window { Title = "LseHost - " + objName, Width = 1024, Height = 768 };
            uint id = uint.MaxValue;

            window.SourceInitialized += delegate
            {
                id = CreateInstance(new WindowInteropHelper(window).Handle, objName, project, resources, temp);
                Globals.s_VOVManager.CallOnInitialized(id);
            };
            window.SizeChanged += delegate (object sender, SizeChangedEventArgs e)
            {
                Globals.s_VOVManager.ChangeClientSize(id, (uint)e.NewSize.Width, (uint)e.NewSize.Height);
            };
            window.Closed += delegate
            {
                Globals.s_VOVManager.CallOnEnd(id);
                Globals.s_VOVManager.RemoveInstance(id);
            };
            return app.Run(window);
        }

        static unsafe uint CreateInstance(IntPtr parent, string objName, string project, string resources, string temp)
        {
            IntPtr[] texts = { Marshal.StringToHGlobalUni(objName), Marshal.StringToHGlobalUni(project), Marshal.StringToHGlobalUni(resources), Marshal.StringToHGlobalUni(temp) };
            try
            {
                ATL.g name = new ATL.g { m_pszData = (char*)texts[0] };
                ATL.g lse = new ATL.g { m_pszData = (char*)texts[1] };
                ATL.g res = new ATL.g { m_pszData = (char*)texts[2] };
                ATL.g tmp = new ATL.g { m_pszData = (char*)texts[3] };
                uint id, width, height;
                // No callback object: the runtime then talks to the PLC through its own connection.
                Globals.s_VOVManager.CreateNewInstance((HWND__*)parent, &name, &lse, &res, &tmp, null, &id, &width, &height);
                return id;
            }
            finally
            {
                foreach (IntPtr text in texts)
                    Marshal.FreeHGlobal(text);
            }
        }
    }
}
