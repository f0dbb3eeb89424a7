/*
 * Forwards every lookup, count, exchange and add straight to the host name list of the project it
 * was given. It keeps no state of its own, so each result reflects that list as it is at the time
 * of the call.
 */
using LseWin.LSE.Project;

namespace LseWin.LSE.HostNames
{
    class LasalHostNameService : ILasalHostNameService
    {
        /// <summary>
        /// Source of HostNameList for every call below.
        /// </summary>
        private ILasalProject project;

        public LasalHostNameService(ILasalProject main)
        {
            project = main;
        }
        public string Get(uint index)
        {
            return project.HostNameList.Get(index);
        }
        public uint GetIndex(string host_name)
        {
            return project.HostNameList.GetIndex(host_name);
        }
        public uint GetAmount()
        {
            return project.HostNameList.GetAmount();
        }
        public bool XChange(uint index, string new_hostname)
        {
            return project.HostNameList.XChange(index, new_hostname);
        }
        public int Add(string new_hostname)
        {
            return project.HostNameList.Add(new_hostname);
        }
    }
}
