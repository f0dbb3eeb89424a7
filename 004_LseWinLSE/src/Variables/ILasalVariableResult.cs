namespace LseWin.LSE.Variables
{
    /// <summary>
    /// A return interface object for queues and server-task-Results on variable data type server-tool-objects.
    /// </summary>
    public interface ILasalVariableResult
    {
        /// <summary>
        /// Get-only uint count.
        /// </summary>
        uint Xcount { get; }
        /// <summary>
        /// Setter for numeric result.
        /// </summary>
        /// <param name="val">numeric value</param>
        void SetValue(double val);

        /// <summary>
        /// Getter for numeric result.
        /// </summary>
        /// <returns>numeric result</returns>
        double GetValue();

        /// <summary>
        /// Setter for string result
        /// </summary>
        /// <param name="str">string value</param>
        void SetString(string str);

        /// <summary>
        /// Getter for string result
        /// </summary>
        /// <returns>non-copy string value</returns>
        string GetString();

        /// <summary>
        /// Marks the result as bool Valid
        /// </summary>
        uint IsValid();

        /// <summary>
        /// Marks the result as bool Invalid
        /// </summary>
        void SetInvalid();
    }
}
