/*
 * Wraps decoded image data as a named project member and exposes it to WPF as an ImageSource;
 * Create reads the data from an LseFile and marks the file with a syntax error when decoding
 * yields nothing.
 */
using System.Windows.Media;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Images
{
    public class LasalImage : ILasalImage
    {
        // DECLARATIONS -------------------------------------------------------
        private string label;
        private LasalImageData img;

        // LASAL_IMAGE --------------------------------------------------------
        public ImageSource Source
        {
            get
            {
                // With no data, as after the parameterless constructor, the source is null.
                if (img != null)
                {
                    return img.GetImageSource();
                }
                return null;
            }
        }

        // LASAL_MEMBER -------------------------------------------------------
        public int GetCrcOfMember()
        {
            // Needs a label set through SetLabelOfMember first, because GetHashCode is called on
            // it directly.
            return label.GetHashCode();
        }

        public string GetLabelOfMember()
        {
            return label;
        }

        public void SetLabelOfMember(string name)
        {
            label = name;
        }

        public void Dispose() { }

        public LasalImage()
        {
            label = null;
            img = null;
        }

        public LasalImage(LasalImageData src) : this()
        {
            img = src;
        }

        public static LasalImage Create(LseFile file)
        {
            // A file that is already in an error state yields null, and the file is not touched
            // further.
            if (file.GetState())
            {
                LasalImageData png = LasalImageData.Create(file);

                if (png != null)
                {
                    return new LasalImage(png);
                }
                else
                {
                    file.SetError(LseFile.ErrorState.FileSyntaxError);
                }
            }

            return null;
        }
    }
}
