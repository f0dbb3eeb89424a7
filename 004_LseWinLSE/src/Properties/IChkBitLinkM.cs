namespace LseWin.LSE.Properties
{
    /// <summary>
    /// ChkBit as modifiable result for an event.
    /// </summary>
    public interface IChkBitLinkM
    {
        /// <summary>
        /// Deep Copy of object
        /// </summary>
        /// <returns>this</returns>
        IChkBitLinkM DeepCopy();

        /// <summary>
        /// Gets the Varno for processing within Event
        /// Caution: when using returned Varno, ChkBit-Overloading is FORBIDDEN !
        /// </summary>
        /// <returns>Varno</returns>
        uint GetNumber();

        /// <summary>
        /// Tests if the ChkBit is o invert type
        /// </summary>
        bool GetInverter();

        /// <summary>
        /// Call ChkBit for Event. Does not fire  the  "has-changed" event.
        /// </summary>
        /// <param name="has_changed">True = the ChkBit returns a changed value. False = unchanged.
        /// If the value can´t be repaired, has_changed will be false. Check Call-Result-Boolean !
        /// </param>
        /// <param name="main">Instance for project</param>
        /// <returns>True = Successful. False = Could not call ChkBit !</returns>
        bool Call(ref bool has_changed, Project.ILasalProject main);

        /// <summary>
        /// Call ChkBit for Event and fires MsgBoxInformation from Event-Object
        /// </summary>
        /// <param name="main">Instance for project</param>
        /// <returns>True = Successful. False = No Call possible. Inform User!</returns>
        bool Call(Project.ILasalProject main);

        /// <summary>
        /// Set and overload an variable. 
        /// WARNING: BYPASSES THE CHKBIT-PROCEVURES FOR EVENT
        /// </summary>
        /// <param name="loader">n/a</param>
        /// <param name="main">Instance for project</param>
        /// <returns>n/a</returns>
        bool Overload(uint loader, Project.ILasalProject main);

        /// <summary>
        /// Just a style method. Use Call(has_changed...)
        /// </summary>
        /// <returns>use Call(has_changed...)</returns>
        bool Get();
    }
}
