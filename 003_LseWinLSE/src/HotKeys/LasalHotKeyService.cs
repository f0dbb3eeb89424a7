/*
 * Thin wrapper that forwards each hotkey query to the HotKeyList of the project given to the
 * constructor; it keeps no state of its own.
 */
using LseWin.LSE.Project;

namespace LseWin.LSE.HotKeys
{
    /// <summary>
    /// Gives access to the project's global hotkey list.
    /// </summary>
    internal class LasalHotKeyService : ILasalHotKeyService
    {
        private ILasalProject project;

        public LasalHotKeyService(ILasalProject main)
        {
            project = main;
        }

        public uint GetAmount()
        {
            return project.HotKeyList.GetAmount();
        }

        public ILasalHotKey Get(uint index)
        {
            return project.HotKeyList.Get(index);
        }

        /// <summary>
        /// Looks up by hotkey code rather than by position; what an unknown code gives is left to
        /// HotKeyList.GetHotkey.
        /// </summary>
        public ILasalHotKey GetHotkey(uint hotkeycode)
        {
            return project.HotKeyList.GetHotkey(hotkeycode);
        }
    }
}
