/*
 * Forwards image lookup, replacement and adding to the project's ImageList. Typed lookups by index
 * or label call the list directly. Label and index conversion, the count, XChange and Add go
 * through its IArbitraryList view, so ImageList has to implement that interface or those casts
 * throw InvalidCastException.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Images
{
    /// <summary>
    /// Gives access to the project's images by index or by label.
    /// </summary>
    internal class LasalImageService : ILasalImageService
    {
        private ILasalProject project;

        public LasalImageService(ILasalProject main)
        {
            project = main;
        }

        public ILasalImage Get(uint index)
        {
            return project.ImageList.Get(index);
        }

        public ILasalImage Get(string label)
        {
            return project.ImageList.Get(label);
        }

        public uint GetIndex(string label)
        {
            return ((IArbitraryList)project.ImageList).GetIndex(label);
        }

        public string GetLabel(uint index)
        {
            return ((IArbitraryList)project.ImageList).GetLabel(index);
        }

        public uint GetAmount()
        {
            return ((IArbitraryList)project.ImageList).GetAmount();
        }

        public bool XChange(uint index, ILasalImage src)
        {
            // A non-null image that is not also an IListMember makes this cast throw
            // InvalidCastException; the label overload and Add cast the same way.
            return ((IArbitraryList)project.ImageList).XChange(index, (IListMember)src);
        }

        public bool XChange(string label, ILasalImage src)
        {
            return ((IArbitraryList)project.ImageList).XChange(label, (IListMember)src);
        }

        public bool Add(ILasalImage src)
        {
            return ((IArbitraryList)project.ImageList).Add((IListMember)src);
        }
    }
}
