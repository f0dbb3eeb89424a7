/*
 * Forwards both properties to the project's setup list on every get and set, keeping no copy of
 * its own.
 */
using LseWin.LSE.Project;

namespace LseWin.LSE.SetUp
{
    /// <summary>
    /// Start picture and target notice of the project's setup list.
    /// </summary>
    internal class LasalSetUpService : ILasalSetUpService
    {
        private ILasalProject project;

        public LasalSetUpService(ILasalProject main)
        {
            project = main;
        }

        public uint StartPictureNo
        {
            // The setup list is fetched from the project at each access, not at construction, so a
            // list the project replaces later is still the one used.
            get { return project.SetUpList.StartPictureNo; }
            set { project.SetUpList.StartPictureNo = value; }
        }

        public string TargetNotice
        {
            get { return project.SetUpList.TargetNotice; }
            set { project.SetUpList.TargetNotice = value; }
        }
    }
}
