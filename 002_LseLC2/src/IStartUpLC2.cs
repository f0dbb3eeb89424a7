/*
 * Declares the two contracts between a host and an embedded visualization: IConnectionLC2 carries
 * variable lookup, reference-list, raw command, value and string traffic from the host, and
 * IStartUpLC2 is what the host calls to create, initialize, feed, command and end the
 * visualization.
 */
using OnlineEvnofen.Lasal32;

namespace LseLC2
{
    /// <summary>
    /// IConnectionLC2 - Interface provided by LSE/LOP to receive Data from PLC
    /// </summary>
    public interface IConnectionLC2
    {
        uint GetVarInfo(byte[] varname);
        bool AddRefList(uint varno, uint lasalid, uint reftime);
        bool ClearRefList();
        bool StartRefList();
        bool Execute(out byte[] rx, byte[] tx);

        bool ServerRead(out uint value, uint lasalid, bool call_read_method);
        bool ServerWrite(uint value, uint lasalid, out bool modified_write);

        bool StringRead(out string text, uint lasalid);
        bool StringWrite(string text, uint lasalid, bool unicode);
    }

    /// <summary>
    /// IStartUp - Interface to start a LC2 Project
    /// </summary>
    public interface IStartUpLC2
    {
        /// <summary>
        /// Receives the host connection and returns the pixel size the visualization needs through
        /// the two out parameters.
        /// </summary>
        bool OnCreated(out uint pixWidth, out uint pixHeight, string objName, string project_dpne, string resource_dp, string temp_dp, IConnectionLC2 con);
        bool OnInitialized();
        bool OnEnd();
        void RefListCallBack(uint varno, uint value);
        void SetPlcState(CpState state);

        bool CmdInterface(uint cmd, out byte[] result, byte[] data);
    }
}
