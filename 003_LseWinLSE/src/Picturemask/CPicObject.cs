using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Objects;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Places an object of the project's object list in a picture. The object is shown as a copy
	/// overloaded with the element's loader variable, so the shared template stays unchanged.
	/// </summary>
	internal class CPicObject : CPicBase
	{
		/// <summary>
		/// The placed object (AnyThing of kind PObject).
		/// </summary>
		private IAnyThing anything;

		/// <summary>
		/// The variable the object copy is overloaded with.
		/// </summary>
		private IVarLabel loader;

		/// <summary>
		/// Summary group for filtered overloads; 0 in an overload call means all groups.
		/// </summary>
		protected ushort summary;

		/// <summary>
		/// The object copy while the element is built.
		/// </summary>
		protected ILasalObject lseobj;

		// placement of the last static build, for a rebuild after an object overload
		protected int build_x;
		protected int build_y;
		protected double build_dx;
		protected double build_dy;

		/// <summary>
		/// Record layout: check bit, room, object reference (AnyThing), loader variable (VarLabel),
		/// 16-bit summary.
		/// </summary>
		public CPicObject(LseFile file, ILasalProject main)
			: base(main)
		{
			Chkbit = ChkBitLinkM.Create(file);
			Room = LasalRoom.Create(file);
			anything = AnyThing.Create(file);
			loader = VarLabel.Create(file);
			file.Read16(out summary);
			lseobj = null;
		}

		protected CPicObject(CPicObject src)
			: base(src)
		{
			if (src.anything != null) anything = src.anything.DeepCopy();
			if (src.loader != null) loader = src.loader.DeepCopy();
			summary = src.summary;
			lseobj = null;
		}

		public override IPicBase DeepCopy()
		{
			return new CPicObject(this);
		}

		/// <summary>
		/// The object template of the project's object list that anything names, or null.
		/// </summary>
		internal static ILasalObject GetTemplate(ILasalProject project, IAnyThing anything)
		{
			if (anything != null && anything.Ima == AnyThingIma.PObject && project.ObjectList != null)
				return project.ObjectList.Get(anything.Value) as ILasalObject;
			return null;
		}

		/// <summary>
		/// A fresh copy of the object template overloaded with the loader, or null. The template in
		/// the project list stays unchanged.
		/// </summary>
		internal static ILasalObject MakeObject(ILasalProject project, IAnyThing anything, IVarLabel loader)
		{
			ILasalObject templ = GetTemplate(project, anything);
			if (templ == null)
				return null;
			ILasalObject obj = templ.DeepCopy();
			if (loader != null)
				obj.Overload((uint)loader.Value, 0);
			return obj;
		}

		private ILasalObject MakeObject()
		{
			return MakeObject(Project, anything, loader);
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			build_x = (int)(Room.X1 * dx) + xoff;
			build_y = (int)(Room.Y1 * dy) + yoff;
			build_dx = dx;
			build_dy = dy;
			lseobj = MakeObject();
			if (lseobj != null)
				return lseobj.ElementStatic(Picture, build_x, build_y, dx, dy, parenthost);
			return null;
		}

		/// <summary>
		/// The object host takes no input itself; the object's elements refresh on their own.
		/// </summary>
		public override bool ElementDynamic(bool changed)
		{
			Writeprotected = true;
			if (Visible && lseobj != null)
				lseobj.ElementDynamic();
			return changed;
		}

		public override void ElementEnd()
		{
			if (lseobj != null)
				lseobj.ElementEnd();
			lseobj = null;
		}

		public override bool Overload(uint loader, uint summary)
		{
			if ((summary == 0) || (summary == this.summary))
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
			return false;
		}

		/// <summary>
		/// An object loaded by variable soll is loaded by variable loader from now on; a built
		/// object is rebuilt in place with the new loader. Nested objects are asked as well.
		/// </summary>
		public override bool OverloadObject(uint soll, uint loader)
		{
			bool result = false;
			if (lseobj != null && lseobj.OverloadObject(soll, loader))
				result = true;
			if (this.loader != null)
			{
				uint varno = uint.MaxValue;
				if (this.loader.Ima == VarLabelIma.VarNo) varno = (uint)this.loader.Value;
				else if (this.loader.Ima == VarLabelIma.VarCrc) varno = Project.VariableList.GetVarNoByCrc((int)this.loader.Value);
				if (varno != uint.MaxValue && varno == soll)
				{
					this.loader = new VarLabel(VarLabelIma.VarNo, loader);
					if (Element != null)
					{
						if (lseobj != null)
							lseobj.ElementEnd();
						lseobj = MakeObject();
						ILasalUIHost newhost = null;
						if (lseobj != null)
							newhost = lseobj.ElementStatic(Picture, build_x, build_y, build_dx, build_dy, host);
						ChangeElementInHost(newhost);
					}
					result = true;
				}
			}
			return result;
		}

		public override bool FunctionEdit(uint varno, bool opentoucheditor)
		{
			return lseobj != null && Visible && lseobj.FunctionEdit(varno, opentoucheditor);
		}

		public override bool FunctionEditFirstInput(bool opentoucheditor)
		{
			return lseobj != null && Visible && lseobj.FunctionEditFirstInput(opentoucheditor);
		}

		/// <summary>
		/// Hooks are passed to the object only while it is visible; a hidden object is unhooked.
		/// </summary>
		public override void Hook(bool state)
		{
			if (Project.HookService == null || lseobj == null)
				return;
			lseobj.Hook(state && Visible);
		}

		public override IPicBase GetElement(int posx, int posy)
		{
			if (PositionInElement(posx, posy))
			{
				if (lseobj != null)
					return lseobj.GetElementOfPicturemask(posx, posy);
				return this;
			}
			return null;
		}
	}
}
