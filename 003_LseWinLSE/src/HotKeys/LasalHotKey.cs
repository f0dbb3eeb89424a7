/*
 * Represents a hotkey loaded from an LSE file: a key code, a trigger type and an optional function
 * that Call runs. Create reads the fields in a fixed order and returns null if the file state is
 * bad before or after reading. DeepCopy clones through the protected copy constructor,
 * deep-copying the function too.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;
using LseWin.LSE.Project;
using LseWin.LSE.Picture;

namespace LseWin.LSE.HotKeys
{
    public class LasalHotKey : ILasalHotKey
    {
        public ILseFunctPosNeg Gfunct { get; set; }
        public ETriggerType TriggerType { get; set; }
        public uint HotkeyCode { get; set; }

        public LasalHotKey()
        {
            this.Gfunct = null;
            this.TriggerType = 0;
            this.HotkeyCode = 0;
        }

        protected LasalHotKey(LasalHotKey src)
            : this()
        {
            this.TriggerType = src.TriggerType;
            this.HotkeyCode = src.HotkeyCode;
            if (src.Gfunct != null)
            {
                this.Gfunct = src.Gfunct.DeepCopy();
            }
        }

        public ILasalHotKey DeepCopy()
        {
            return new LasalHotKey(this);
        }

        private bool Read(LseFile file)
        {
            ushort tastencode;
            file.Read16(out tastencode);
            this.HotkeyCode = tastencode;
            // The enum is read as 16 bits but narrowed to a byte before the cast, so only its low
            // 8 bits reach TriggerType.
            this.TriggerType = (ETriggerType)((byte)file.ReadEnum16());

            this.Gfunct = LseFunctPosNeg.Create(file);
            // The created object is not kept; the call is made only for its effect on the file.
            ChkBitLinkM.Create(file);
            return file.GetState();
        }

        public static LasalHotKey Create(LseFile file)
        {
            if (file.GetState())
            {
                LasalHotKey key = new LasalHotKey();
                if (key.Read(file) && file.GetState())
                {
                    return key;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        public bool Call(bool edge, ILasalProject main, ILasalPicture picture)
        {
            if (this.Gfunct != null)
            {
                // Returns true only when a function is set and its own Call reports true; the edge
                // flag, project and picture are passed on unchanged.
                if (this.Gfunct.Call(edge, main, picture))
                {
                    return true;
                }
            }
            return false;
        }
    } //class LasalHotKey
} //namespace LseWin.LSE.HotKeys
