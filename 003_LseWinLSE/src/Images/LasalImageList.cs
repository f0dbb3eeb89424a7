/*
 * Loads an image collection from an LSE file into the base list's element storage and looks images
 * up by index or label. ReadFile opens the file and records its CRC. It then calls Read, which
 * reads a 16-bit flag, the images and the label list. On success the lookup table is built; on
 * failure the list is disposed.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Images
{
    internal class LasalImageList : ArbitraryList, ILasalImageList
    {
        public LasalImageList(ILasalProject main)
            : base(main)
        {
        }

        /// <summary>
        /// Reads a 16-bit count and creates that many images in order; the file's error state
        /// decides the result.
        /// </summary>
        public bool ReadImage(LseFile file)
        {
            if (file.GetState())
            {
                ushort amount;
                if (file.Read16(out amount))
                {
                    this.mem_element = new ILasalImage[amount];
                    for (ushort i = 0; i < amount; i++)
                        this.mem_element[i] = LasalImage.Create(file);
                }
            }
            return (file.GetState());
        }

        /// <summary>
        /// The single-image form is not read: it always marks the file with a syntax error and
        /// fails.
        /// </summary>
        private bool ReadSingleImage(LseFile file)
        {
            file.SetError(LseFile.ErrorState.FileSyntaxError);
            return false;
        }

        public bool Read(LseFile file)
        {
            bool singleimage;
            bool result = false;
            if (file.ReadBool16(out singleimage))
            {
                if (singleimage == false)
                    result = this.ReadImage(file);
                else
                    result = this.ReadSingleImage(file);
                if (result)
                    this.ReadLabelList(file);
            }
            return (file.GetState());
        }

        public bool ReadFile(ref uint filecrc, string dpne)
        {
            LseFile file = new LseFile(this.project);
            file.OpenLse(dpne);
            filecrc = file.LseCrc32;
            bool result = this.Read(file);
            file.Close();
            if (result)
            {
                MakeTable();
                return true;
            }
            Dispose();
            return false;
        }

        /// <summary>
        /// Entries that are not images come back as null.
        /// </summary>
        public ILasalImage Get(uint index)
        {
            ILasalImage image = base.Get(index) as ILasalImage;
            return image;
        }

        public ILasalImage Get(string label)
        {
            ILasalImage image = base.Get(label) as ILasalImage;
            return image;
        }
    }
}
