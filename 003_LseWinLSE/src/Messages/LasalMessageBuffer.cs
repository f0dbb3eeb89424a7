/*
 * Stores project messages (alarms, setpoint changes and free text) in a ring buffer of fixed
 * capacity. OnInitialized creates the buffer once and OnEnd drops it. In between, AddMessage
 * pushes messages and marks the project's variable list as changed. Every add and read path checks
 * for a missing buffer and returns false, null or 0 in that case.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Variables;
using LseWin.LSE.Objects;

namespace LseWin.LSE.Messages 
{
    class LasalMessageBuffer : ILasalMessageBuffer
    {
        private ILasalProject project;
        private IRingBuffer<ILasalMessageBase> buffer;


        // 'IsInitialized' property ///////////////////////////////////////////

        public bool IsInitialized
        {
            get;
            private set;
        } //IsInitialized property



        // Ctor ///////////////////////////////////////////////////////////////

        public LasalMessageBuffer(ILasalProject main)
        {
            this.project = main;
            this.buffer = null;
            this.IsInitialized = false;

        } //Ctor


        // OnInitialized //////////////////////////////////////////////////////

        public void OnInitialized(uint size)
        {
            // A repeated call keeps the existing buffer and its contents. The size only takes
            // effect on the first call after construction or after OnEnd.
            if (this.buffer == null)
            {
                this.buffer = new RingBuffer<ILasalMessageBase>(size);
            }

            this.IsInitialized = true;
        } //OnInitialized()



        // OnEnd //////////////////////////////////////////////////////////////

        public void OnEnd()
        {
            // Dropping the buffer discards every stored message, so a later OnInitialized starts
            // empty.
            this.buffer = null;

            this.IsInitialized = false;
        } //OnEnd()




        // AddMessage /////////////////////////////////////////////////////////

        public bool AddMessage(ILasalMessageBase src)
        {
            if (this.buffer == null)
            {
                return false;
            }

            this.buffer.Push(src);
            // The DataChanged flag is set only after a successful push, never when the buffer is
            // missing.
            project.VariableList.DataChanged = true;
            return true;
        } //AddMessage()



        public bool AddMessage(LasalMessageType typ, string text)
        {
            // Text is wrapped in a miscellaneous message and sent through the main overload, so
            // the same missing-buffer rule applies.
            LasalMessageMiscellaneous xmsg = new LasalMessageMiscellaneous(text, typ);
            return AddMessage(xmsg);
        } //AddMessage()




        // AddMessageSetpoint /////////////////////////////////////////////////

        public bool AddMessageSetpoint(object actdata, object olddata, uint varno)
        {
            string label;
            uint station;
            // A variable number that GetNameAndStation cannot resolve creates no message and
            // returns false.
            if (this.project.VariableService.GetNameAndStation(out label, out station, varno))
            {
                LasalMessageSetpoint xmsg = new LasalMessageSetpoint(label, station, olddata, actdata);
                return this.AddMessage(xmsg);
            }

            return false;
        } //AddMessageSetpoint()




        // GetMessage /////////////////////////////////////////////////////////

        public ILasalMessageBase GetMessage(uint index)
        {
            if (this.buffer != null)
            {
                ILasalMessageBase act = null;
                // An index the ring buffer cannot serve gives null, the same result as a missing
                // buffer.
                if (this.buffer.Get(ref act, index))
                {
                    return act;
                }
            }

            return null;
        } //GetMessage()




        // Get ...... /////////////////////////////////////////////////////////

        public uint GetAmount()
        {
            // GetAmount, GetCapacity and GetCount return the ring buffer's own figures, and all of
            // them return 0 before OnInitialized.
            if (this.buffer != null)
            {
                return this.buffer.GetAmount();
            }
            return 0;
        } //GetAmount()


        public uint GetCapacity()
        {
            if (this.buffer != null)
            {
                return this.buffer.GetCapacity();
            }
            return 0;
        } //GetCapacity()


        public uint GetCount()
        {
            if (this.buffer != null)
            {
                return this.buffer.GetCount();
            }
            return 0;
        } //GetCount()
    }
}
