// Stand-ins for the IDE's Evnofen.ProjectHelper records: a server connection entry (20 bytes in
// the server lists Module1 tears down) and the channel info it starts with.

using System.Runtime.InteropServices;

namespace Evnofen.ProjectHelper
{
    [StructLayout(LayoutKind.Sequential, Size = 20)]
    public partial struct SServerConnectionInfo { }

    [StructLayout(LayoutKind.Sequential, Size = 20)]
    public partial struct SChannelInfo { }
}
