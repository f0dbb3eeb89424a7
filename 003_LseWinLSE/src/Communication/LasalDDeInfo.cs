using LseWin.LSE.Project;
using OnlineEvnofen.Lasal32;

namespace LseWin.LSE.Communication
{
    /// <summary>
    /// One entry of a directory search on the controller. The controller packs date and time in
    /// one 32-bit value, the date in the high and the time in the low 16 bits; they are split raw.
    /// </summary>
    internal class LasalDDeInfo : ILasalDDeInfo
    {
        public string Name { get; private set; }
        public uint TimeCreate { get; private set; }
        public uint DateCreate { get; private set; }
        public uint TimeModified { get; private set; }
        public uint DateModified { get; private set; }
        public uint Size { get; private set; }
        public DDeAttribute Attribute { get; private set; }

        public LasalDDeInfo(string name, uint create_datetime, uint modif_datetime, uint size, DDeAttribute attribute, ILasalProject main)
        {
            Name = name;
            DateCreate = create_datetime >> 16;
            TimeCreate = create_datetime & 0xFFFF;
            DateModified = modif_datetime >> 16;
            TimeModified = modif_datetime & 0xFFFF;
            Size = size;
            Attribute = attribute;
        }
    }
}
