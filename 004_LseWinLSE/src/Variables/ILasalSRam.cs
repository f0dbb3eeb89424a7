using OnlineEvnofen;


namespace LseWin.LSE.Variables
{
    /// <summary>
    /// Receives values pushed for a variable identified by its 64-bit key. Separate overloads take
    /// numeric and text values.
    /// </summary>
    public interface ILasalSRam
    {
        /// <summary>
        /// Called for copy variable value from SRAM (GVARINFO.ptVarList of DIO-task)
        /// or LSEiX-Task.
        /// </summary>
        /// <param name="varcrc64">VarInfo Id communication information</param>
        /// <param name="value">Value from Server</param>
        /// <returns>Standard. Siehe DOC.</returns>
        bool OnChange(ulong varcrc64, double value);

        /// <summary>
        /// Called for copy variable text from SRAM (GVARINFO.ptVarList of DIO-task)
        /// or LSEiX-Task.
        /// </summary>
        /// <param name="varcrc64">VarInfo Id communication information</param>
        /// <param name="text">Text of Server</param>
        /// <returns>Standard. Siehe DOC.</returns>
        bool OnChange(ulong varcrc64, string text);

        /// <summary>
        /// Called, when all SetupServices/components/... are created;
        /// Extern.
        /// </summary>
        void OnInitialized();

        /// <summary>
        /// Called, when variable manager is going to close;
        /// Intern in VarService.
        /// </summary>
        void OnEnd();

        /// <summary>
        /// Void and parameterless. OnInitialized and OnEnd bracket its lifetime.
        /// </summary>
        void Run();
    }
}
