/*
 * A small notifying view model that describes an image by file name, path, height and width.
 */
using WpfMvvmCore.Mvvm;

namespace WpfHardwareEditor.ViewModels
{
    public class ImageObject : ViewModelBase
    {
        /// <summary>
        /// Height and Width are strings, so no numeric parsing or validation happens here; whatever
        /// text is assigned is stored.
        /// </summary>
        private string _file, _path, _height, _width;
        
        public string File
        {
            get { return _file; }
            set { SetProperty(ref _file, value, "File"); }
        }

        public string Path
        {
            get { return _path; }
            set { SetProperty(ref _path, value, "Path"); }
        }

        public string Height
        {
            get { return _height; }
            set { SetProperty(ref _height, value, "Height"); }
        }

        public string Width
        {
            get { return _width; }
            set { SetProperty(ref _width, value, "Width"); }
        }
    }
}
