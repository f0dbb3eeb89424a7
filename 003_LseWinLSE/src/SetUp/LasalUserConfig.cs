/*
 * Holds the runtime and user settings for one project: window and screen geometry, dashboard and
 * softkey positions, editor window choices, buffer sizes, format and language variable labels, and
 * the workspace and execution directories. The constructor fills in defaults. ApplicationId is
 * resolved on first read, from an explicit value, then the project's unique-id file, then a random
 * nonzero number that is written back to that file. OnInitialized is meant to run once the four
 * format and language labels are set: it converts each one and registers it through the project's
 * static refresh list.
 */
using System;
using System.Windows;
using LseWin.LSE.Properties;

namespace LseWin.LSE.SetUp
{
    internal class LasalUserConfig : ILasalUserConfig
    {
        private LseWin.LSE.Project.ILasalProject project;

        /// <summary>
        /// static application id, if not set filename serial no is used
        /// </summary>
        private uint application_id;

        /// <summary>
        /// workspace directory set before runtime is booted
        /// </summary>
        private string workspace;

        #region IUserConfig

        public System.Windows.Window MainFrame { get; set; }

        public double LocalScreenOffsetX { get; set;}

        public double LocalScreenOffsetY { get; set;}

        public double LocalScreenZoomX { get; set;}

        public double LocalScreenZoomY { get; set; }

        public double SoftkeyXPos { get; set; }

        public double SoftkeyYPos { get; set;}

        public double DashBoardNumber { get; set;}

        public double DashBoardXPos { get; set; }

        public double DashBoardYPos { get; set; }

        public double StartPicture { get; set; }

        public double EditorWindowNumeric { get; set; }

        public double EditorWindowText { get; set; }

        public double EditorWindowDate { get; set; }

        public double EditorWindowTime { get; set; }

        public double EditorWindowIpAddress { get; set; }

        public uint ApplicationId
        {
            get
            {
                // A stored value of zero means no id has been resolved yet, so only zero triggers
                // the file and random lookup below.
                uint id = application_id;
                if (id == 0)
                {
                    string filedpne = project.GetRuntimeFileDPNE("UniqueIdFile");
                    if (filedpne != null)
                    {
                        LseWin.LSE.Miscellaneous.FileLoad file = new Miscellaneous.FileLoad();
                        // If the file opens, its first 32-bit value becomes the id; a missing or
                        // zero value leads on to the random fallback.
                        if (file.Open(filedpne) == true)
                        {
                            file.Read32(out id);
                        }
                        // Close runs even when Open failed.
                        file.Close();
                    }
                    if (id == 0)
                    {
                        Random rand = new Random();
                        // Random.Next returns a value from 0 to int.MaxValue - 1, so the loop
                        // redraws on 0 and the id ends between 1 and 2147483646.
                        while (id == 0)
                        {
                            id = (uint)rand.Next();
                        }
                        if (filedpne != null)
                        {
                            LseWin.LSE.Miscellaneous.FileSave file = new Miscellaneous.FileSave();
                            // The Open result is not checked here; the write and close are
                            // attempted regardless.
                            file.Open(filedpne);
                            file.Write32(id);
                            file.Close();
                        }
                    }
                    // Storing the id through the setter caches it, so later reads return at once
                    // without touching the file.
                    ApplicationId = id;
                }
                return id;
            }
            set
            {
                application_id = value;
            }
        }

        public uint AlarmBufferSize { get; set; }

        public uint MessageBufferSize { get; set; }

        public LseWin.LSE.Properties.IVarLabel AmericanDateFormat { get; set; }

        public LseWin.LSE.Properties.IVarLabel AmericanTimeFormat { get; set; }

        public LseWin.LSE.Properties.IVarLabel CommaSign { get; set; }

        public LseWin.LSE.Properties.IVarLabel Language { get; set; }

        public string WorkspaceDirectory
        {
            get
            {
                return workspace;
            }
            set
            {
                workspace = value;
                // Appends a trailing backslash unless the value is null or already ends with one,
                // so "ws" is stored as "ws\" and "ws\" stays as it is.
                if ((workspace != null) && (workspace.EndsWith(@"\") == false))
                {
                    workspace += (@"\");
                }
            }
        }

        public string ExecutionDirectory { get; set; }

        public double ScreenWidth { get; set; }

        public double ScreenHeight { get; set; }

        public bool WindowStyle { get; set; }

        public bool WindowMoveable { get; set; }

        public bool StaticChkBit { get; set; }
        #endregion

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="main"></param>
        public LasalUserConfig(LseWin.LSE.Project.ILasalProject main)
        {
            project = main;

            MainFrame = null;

            // NaN is the default for softkey position, dashboard number and start picture, while
            // the other positions and offsets default to 0 and the zooms to 1.
            SoftkeyXPos = double.NaN;
            SoftkeyYPos = double.NaN;
            DashBoardNumber = double.NaN;
            DashBoardXPos = 0;
            DashBoardYPos = 0;
            LocalScreenOffsetX = 0;
            LocalScreenOffsetY = 0;
            LocalScreenZoomX = 1;
            LocalScreenZoomY = 1;
            StartPicture = double.NaN;
            EditorWindowNumeric = 0;
            EditorWindowDate = 0;
            EditorWindowTime = 0;
            EditorWindowIpAddress = 0;
            EditorWindowText = 1;
            AmericanDateFormat = null;
            AmericanTimeFormat = null;
            CommaSign = null;
            Language = null;
            // Zero goes through the setter, so the first ApplicationId read runs the file lookup.
            ApplicationId = 0;
            WindowStyle = false;
            WindowMoveable = false;
            StaticChkBit = false;
            // Default buffer sizes are 512 for alarms and 2048 for messages, and the default
            // screen is 1024 by 768.
            AlarmBufferSize = 512;
            MessageBufferSize = 2048;
            ScreenWidth = 1024;
            ScreenHeight = 768;

            workspace = null;
        }

        /// <summary>
        /// Convert if its a string and add var to ref-list
        /// </summary>
        /// <param name="value"></param>
        private void ConvertAndAddToRefList(LseWin.LSE.Properties.IVarLabel value)
        {
            if (value != null)
            {
                // Convert is given the project to resolve the label against. The value read into
                // num is discarded: the GetValue call is made with the flags the inline comment
                // marks as adding the variable statically.
                value.Convert(project);
                Double num;
                project.VariableList.GetValue(out num, value, true, false); // add static
            }
        }

        public void OnInitialized()
        {
            // The static refresh list is switched on only around the four registrations below and
            // off again afterward, so the reads they trigger are the only ones that use it.
            project.VariableList.UseStaticRefreshList = true;
            ConvertAndAddToRefList(AmericanDateFormat);
            ConvertAndAddToRefList(AmericanTimeFormat);
            ConvertAndAddToRefList(CommaSign);
            ConvertAndAddToRefList(Language);
            project.VariableList.UseStaticRefreshList = false;
        }
    }
}
