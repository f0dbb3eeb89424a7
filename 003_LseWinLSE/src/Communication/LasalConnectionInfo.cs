/*
 * Holds one station's connection string and observe flag, set once in the constructor, and derives
 * from the string whether the connection is external.
 */
using System;

namespace LseWin.LSE.Communication
{
    class LasalConnectionInfo : ILasalConnectionInfo
    {
        public uint Station { get; private set; }
        public string ConnectionString { get; private set; }
        public bool Observe { get; private set; }
        public bool IsExternConnection { get; private set; }

        public LasalConnectionInfo(uint station, string connect, bool observe)
        {
            Station = station;
            ConnectionString = connect;
            Observe = observe;
            IsExternConnection = false;
            if (connect != null)
            {
                // Only the exact, case-sensitive string INTERN counts as internal; any other
                // non-null string, such as intern, is external, while null leaves the flag false.
                IsExternConnection = (connect.Equals("INTERN") ? false : true);
            }
        }
    }
}
