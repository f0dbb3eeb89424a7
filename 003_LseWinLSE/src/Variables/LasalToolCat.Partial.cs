namespace LseWin.LSE.Variables
{
    public partial class LasalToolCat
    {
        /// <summary>
        /// Commands the LC2 host sends through LseLC2Control.CmdInterface (cast to uint there).
        /// SET_SIZE is 88, the code the visual-object controller sends with the packed size; 98
        /// and 99 are taken by the host's own literal cases.
        /// </summary>
        public enum LC2ToolCatCommands : uint
        {
            LSE_VISTOOLS_CMD_CLOSE = 86,
            LSE_VISTOOLS_CMD_OPEN = 87,
            LSE_VISTOOLS_CMD_SET_SIZE = 88,
            LSE_VISTOOLS_CMD_SET_POS = 89,
            LSE_VISTOOLS_CMD_SET_FOCUS = 90,
            LSE_VISTOOLS_CMD_SAVE_TOOLCAT = 91,
            LSE_VISTOOLS_CMD_LOAD_TOOLCAT = 92,
        }
    }
}
