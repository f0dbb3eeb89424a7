/*
 * Holds one floor of softkeys for a picture. Create reads a given number of CSoftkeySingle entries
 * from an LSE file, and DeepCopy duplicates them one by one. AddToHost places each softkey into a
 * UI host and binds it to the picture. OnChanged and OnEnd pass lifecycle events to every softkey,
 * while OnCreated and OnInitialized do nothing.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picture;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
    class CSoftkeyFloor
    {

        /// <summary>
        /// Null until Read runs; AddToHost, OnChanged and OnEnd all skip a null array.
        /// </summary>
        private CSoftkeySingle[] mem_softkey;

        public CSoftkeySingle[] MemSoftkey
        {
            get { return this.mem_softkey; }
        }


        // Ctor ///////////////////////////////////////////////////////////////

        public CSoftkeyFloor()
        {
            this.mem_softkey = null;
        } // Ctor



        // Copy ctor //////////////////////////////////////////////////////////

        protected CSoftkeyFloor(CSoftkeyFloor src) : this()
        {
            // Requires src.mem_softkey to be set. Each softkey is deep-copied, so the copy and the
            // source share no softkey objects.
            this.mem_softkey = new CSoftkeySingle[src.mem_softkey.Length];
            for (int count = 0; count < this.mem_softkey.Length; count++)
            {
                this.mem_softkey[count] = src.mem_softkey[count].DeepCopy();
            }
        } // copy Ctor



        // Read ///////////////////////////////////////////////////////////////

        private bool Read(LseFile file, uint no, uint floorno, uint picno, ILasalProject main)
        {
            if (file.GetState())
            {
                // Each softkey is created with its position, the floor number and the picture
                // number. If the file is already in an error state, the array stays null.
                this.mem_softkey = new CSoftkeySingle[no];
                for (uint count = 0; count < no; count++)
                {
                    this.mem_softkey[count] = CSoftkeySingle.Create(count, floorno, picno, file, main);
                }
            }
            return file.GetState();
        } // Read



        // DeepCopy ///////////////////////////////////////////////////////////

        public CSoftkeyFloor DeepCopy()
        {
            return new CSoftkeyFloor(this);
        } // DeepCopy



        // Create /////////////////////////////////////////////////////////////

        public static CSoftkeyFloor Create(LseFile file, uint no, uint floorno, uint picno, ILasalProject main)
        {
            CSoftkeyFloor floor = new CSoftkeyFloor();
            // The floor is returned only when the file is still good after all softkeys are read.
            if (floor.Read(file, no, floorno, picno, main) && file.GetState())
            {
                return floor;
            }
            return null;
        } // Create



        // AddToHost //////////////////////////////////////////////////////////

        public void AddToHost(ILasalPicture picwin, ILasalUIHost parenthost)
        {
            if (this.mem_softkey != null)
            {
                for (int count = 0; count < this.mem_softkey.Length; count++)
                {
                    // Offset 0,0 and scale 1.0 place each softkey at its own coordinates without
                    // scaling.
                    this.mem_softkey[count].BaseElementStatic(0, 0, 1.0, 1.0, parenthost);
                    this.mem_softkey[count].Picture = picwin;
                }
            }
        } // AddToHost



        // OnCreated //////////////////////////////////////////////////////////

        public void OnCreated()
        {
        }



        // OnInitialized //////////////////////////////////////////////////////

        public void OnInitialized()
        {
        }



        // OnChanged //////////////////////////////////////////////////////////

        public void OnChanged()
        {
            if (this.mem_softkey != null)
            {
                foreach (CSoftkeySingle softkey in this.mem_softkey)
                {
                    // Null entries are skipped here.
                    if (softkey != null)
                    {
                        softkey.OnChanged();
                    }
                }
            }
        } // OnChanged



        // OnEnd //////////////////////////////////////////////////////////////

        public void OnEnd()
        {
            if (this.mem_softkey != null)
            {
                for (int count = 0; count < this.mem_softkey.Length; count++)
                {
                    // Softkeys are ended in array order.
                    this.mem_softkey[count].OnEnd();
                }
            }
        } // OnEnd

    } // class CSoftkeyFloor
} // namespace
