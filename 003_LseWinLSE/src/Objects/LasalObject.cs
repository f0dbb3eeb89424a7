/*
 * Holds a picture mask plus a text label so it can sit in a list of members, with its hash taken
 * from the label. Create runs the inherited Read and returns null when the file reports an error.
 * DeepCopy keeps the label alongside the copied elements.
 */
using System.Collections.Generic;

namespace LseWin.LSE.Objects
{
    class LasalObject : Picturemask.LasalPictureMask, ILasalObject
    {
        string label;
        Project.ILasalProject project;
        #region List member
        /// <summary>
        /// Hashes the label, so the label must be set first; the public constructor leaves it null.
        /// </summary>
        public int GetCrcOfMember()
        {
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
        public void Dispose()
        {
        }
        #endregion
        
        public LasalObject(Project.ILasalProject main) : base(main)
        {
            project = main;
            label = null;
        }
        LasalObject(LasalObject src) : base(src)
        {
            label = src.label;
        }
        /// <summary>
        /// Hides the base DeepCopy rather than overriding it, so a call through a LasalPictureMask
        /// reference builds a plain mask without the label.
        /// </summary>
        new public ILasalObject DeepCopy()
        {
            return new LasalObject(this);
        }
        public static LasalObject Create(Miscellaneous.LseFile file, Project.ILasalProject main)
        {
            LasalObject obj = new LasalObject(main);
            if (obj.Read(file) && file.GetState()) return obj;
            return null;
        }
        new public bool Overload(uint loader, uint summary)
        {
            return base.Overload(loader, summary);
        }
    }
}
