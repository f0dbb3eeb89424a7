/*
 * Exposes a project's PLC communication operations, addressed by station number, behind
 * ILasalCommunicationService: going online and offline, running command streams, file and
 * directory work on the PLC, searches, timeouts and status queries. Each method forwards its
 * arguments, including out parameters and progress callbacks, to project.Connection and returns
 * that result unchanged; only GetConnectionInfo reads project.SetUpList instead. The service
 * checks no argument and keeps no state besides the project reference, so connection state, open
 * searches and timeouts all live in the objects it forwards to.
 */
using OnlineEvnofen;
using OnlineEvnofen.Lasal32;


namespace LseWin.LSE.Communication
{
    using Miscellaneous;
    using Project;

    /************************************************************
     * LasalCommunicationService
     * *********************************************************/
    public class LasalCommunicationService : ILasalCommunicationService
    {
        /// <summary>
        /// Read on every call, so each call reaches the connection and setup list the project holds
        /// at that moment.
        /// </summary>
        private ILasalProject project;

        /********************************************************/
        public LasalCommunicationService(ILasalProject main)
        {
            project = main;
        }

        /********************************************************/
        public bool Online(uint station)
        {
            return project.Connection.Online(station);
        }

        /********************************************************/
        public uint Online(string connection)
        {
            // Unlike the station overload, this one takes a connection string and passes back a
            // number, not a success flag.
            return project.Connection.Online(connection);
        }

        /********************************************************/
        public bool Offline(uint station)
        {
            return project.Connection.Offline(station);
        }

        /********************************************************/
        public bool Execute(uint station, out IRESULT_Stream rx, ICMD_Stream tx)
        {
            // The reply stream arrives through rx exactly as project.Connection fills it; tx is
            // passed on unchanged.
            return project.Connection.Execute(station, out rx, tx);
        }

        /********************************************************/
        public uint GetPlcCrc(uint station)
        {
            return project.Connection.GetPlcCrc(station);
        }

        /********************************************************/
        public bool SendFileToPlc(uint stationnumber, string dpne, byte[] src, DDeAttribute attrib, ProgressInPercentDelegate progress)
        {
            // The bytes, attribute and progress callback go to the connection unchanged; whatever
            // progress reporting takes place is done there.
            return project.Connection.SendFileToPlc(stationnumber, dpne, src, attrib, progress);
        }

        /********************************************************/
        public byte[] LoadFileFromPlc(uint stationnumber, string dpne, ProgressInPercentDelegate progress)
        {
            return project.Connection.LoadFileFromPlc(stationnumber, dpne, progress);
        }
        /********************************************************/
        public byte[] LoadFilePartFromPlc(uint station, string dpne, uint offset, uint length, ProgressInPercentDelegate progress)
        {
            // offset and length are handed on without any range check against the file's size.
            return project.Connection.LoadFilePartFromPlc(station, dpne, offset, length, progress);
        }

        /********************************************************/
        public bool GetFileInfoFromPlc(uint stationnumber, string dpne, out uint length, out uint date, out uint time, out DDeAttribute attribute)
        {
            return project.Connection.GetFileInfoFromPlc(stationnumber, dpne, out length, out date, out time, out attribute);
        }

        /********************************************************/
        public int GetAliveTimeOut(uint station)
        {
            return project.Connection.GetAliveTimeOut(station);
        }

        /********************************************************/
        public bool SetAliveTimeOut(uint station, int timeout_second)
        {
            // No range check on the timeout here; the value, which the parameter name gives in
            // seconds, goes straight to the connection.
            return project.Connection.SetAliveTimeOut(station, timeout_second);
        }

        /********************************************************/
        public CpState GetPlcState(uint station)
        {
            return project.Connection.GetPlcState(station);
        }

        /********************************************************/
        public IBuffer<uint>[] GetStationNumberCollection()
        {
            return project.Connection.GetStationNumberCollection();
        }

        /********************************************************/
        public uint[] GetLocalStationNumberCollection()
        {
            return project.Connection.GetLocalStationNumberCollection();
        }

        /********************************************************/
        public ILasalConnectionInfo GetConnectionInfo(uint station)
        {
            // The only member not served by project.Connection: the information comes from the
            // project's SetUpList.
            return project.SetUpList.GetConnectionInfo(station);
        }

        /********************************************************/
        public bool AddPlcReceiver(ILasalPlcReciever receiver)
        {
            return project.Connection.AddPlcReceiver(receiver);
        }

        /********************************************************/
        public bool FindFirst(uint station, string namePattern, DDeAttribute include_mask, DDeAttribute exclude_mask, out ILasalDDeInfo info)
        {
            // FindNext and FindClose receive only the station, so whatever FindFirst sets up,
            // including the pattern and masks, has to be kept per station by project.Connection;
            // this service holds none of it.
            return project.Connection.FindFirst(station, namePattern, include_mask, exclude_mask, out info);
        }

        /********************************************************/
        public bool FindNext(uint station, out ILasalDDeInfo info)
        {
            // Each search result arrives through info as the connection supplies it.
            return project.Connection.FindNext(station, out info);
        }

        /********************************************************/
        public bool FindClose(uint station)
        {
            return project.Connection.FindClose(station);
        }

        /********************************************************/
        public bool GetDriveList(uint station, out char[] list)
        {
            return project.Connection.GetDriveList(station, out list);
        }

        /********************************************************/
        public bool DeleteFile(uint station, string dpne, ProgressInPercentDelegate progress)
        {
            return project.Connection.DeleteFile(station, dpne, progress);
        }

        /********************************************************/
        public bool DeleteDirectory(uint station, string dp, ProgressInPercentDelegate progress)
        {
            return project.Connection.DeleteDirectory(station, dp, progress);
        }

        /********************************************************/
        public bool MakeDirectory(uint station, string dp)
        {
            return project.Connection.MakeDirectory(station, dp);
        }

        /********************************************************/
        public bool CopyFile(uint station, string dpne_src, string dpne_dst, ProgressInPercentDelegate progress)
        {
            return project.Connection.CopyFile(station, dpne_src, dpne_dst, progress);
        }

        /********************************************************/
        public bool CopyDirectory(uint station, string dp_src, string dp_dst, ProgressInPercentDelegate progress)
        {
            return project.Connection.CopyDirectory(station, dp_src, dp_dst, progress);
        }

        /********************************************************/
        public bool GetDiskSpace(uint station, string drive, out ulong disc_space, out ulong free_space)
        {
            return project.Connection.GetDiskSpace(station, drive, out disc_space, out free_space);
        }

        /********************************************************/
        public bool RenameFileOrDirectory(uint station, string dpne_src, string dpne_dst)
        {
            return project.Connection.RenameFileOrDirectory(station, dpne_src, dpne_dst);
        }

        /********************************************************/
        public uint[] GetDataListSpecial(uint station, uint[] pAddr, uint[] pLen, uint dwCount)
        {
            // pAddr, pLen and dwCount go on unchanged; this method does not check that the arrays
            // hold dwCount entries.
            return project.Connection.GetDataListSpecial(station, pAddr, pLen, dwCount);
        }
    }
}
