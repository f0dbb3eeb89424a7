using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Objects;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// One item of a carousel: an object of the project's object list, loaded with an optional
	/// loader variable. The carousel lays the items out one after another along its axis; Room
	/// then holds the item's place on the carousel strip in unscaled pixels.
	/// </summary>
	internal class CPicKaru : CPicBase
	{
		/// <summary>
		/// The object shown by this item (AnyThing of kind PObject).
		/// </summary>
		private IAnyThing anything;

		/// <summary>
		/// The variable the object is overloaded with.
		/// </summary>
		private IVarLabel loader;

		/// <summary>
		/// Scaled place of the item on the strip, set by GetSize.
		/// </summary>
		private int place_x;
		private int place_y;

		/// <summary>
		/// The object copy shown while the item is built.
		/// </summary>
		private ILasalObject lseobj;

		/// <summary>
		/// Record layout: object reference (AnyThing), loader variable (VarLabel).
		/// </summary>
		public CPicKaru(LseFile file, ILasalProject main)
			: base(main)
		{
			anything = AnyThing.Create(file);
			loader = VarLabel.Create(file);
			lseobj = null;
		}

		protected CPicKaru(CPicKaru src)
			: base(src)
		{
			if (src.anything != null) anything = src.anything.DeepCopy();
			if (src.loader != null) loader = src.loader.DeepCopy();
			place_x = src.place_x;
			place_y = src.place_y;
			lseobj = null;
		}

		public override IPicBase DeepCopy()
		{
			return new CPicKaru(this);
		}

		/// <summary>
		/// Places the item at the scaled strip position pos of the owner's axis and advances pos
		/// by the item's scaled length. An item without object takes no room.
		/// </summary>
		public void GetSize(double dx, double dy, ref int pos, CPicCarousel owner)
		{
			int width = 0;
			int height = 0;
			// The item belongs to the picture of its carousel.
			Picture = owner.Picture;
			ILasalObject templ = CPicObject.GetTemplate(Project, anything);
			if (templ != null)
			{
				width = templ.Room.X2 - templ.Room.X1 + 1;
				height = templ.Room.Y2 - templ.Room.Y1 + 1;
			}
			if (owner.Horizontal)
			{
				place_x = pos;
				place_y = 0;
				Room = new LasalRoom((int)(pos / dx), 0, (int)(pos / dx) + width - 1, height - 1);
				pos += (int)(width * dx);
			}
			else
			{
				place_x = 0;
				place_y = pos;
				Room = new LasalRoom(0, (int)(pos / dy), width - 1, (int)(pos / dy) + height - 1);
				pos += (int)(height * dy);
			}
		}

		/// <summary>
		/// Builds a copy of the object at the item's place; the caller adds it to the strip host.
		/// </summary>
		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			lseobj = CPicObject.MakeObject(Project, anything, loader);
			if (lseobj != null)
				return lseobj.ElementStatic(Picture, place_x + xoff, place_y + yoff, dx, dy, parenthost);
			return null;
		}

		public override bool ElementDynamic(bool changed)
		{
			if (lseobj != null)
				lseobj.ElementDynamic();
			return changed;
		}

		public override void ElementEnd()
		{
			if (lseobj != null)
				lseobj.ElementEnd();
			lseobj = null;
		}

		/// <summary>
		/// Overloads the object reference, the loader and the built object; true if one changed.
		/// </summary>
		public override bool Overload(uint loader, uint summary)
		{
			bool result = base.Overload(loader, summary);
			if (anything != null && anything.Overload(loader, Project))
				result = true;
			if (this.loader != null && this.loader.Overload(loader, Project))
				result = true;
			if (lseobj != null && lseobj.Overload(loader, summary))
				result = true;
			return result;
		}

		public override IPicBase GetElement(int posx, int posy)
		{
			if (lseobj != null)
				return lseobj.GetElementOfPicturemask(posx, posy);
			return null;
		}
	}
}
