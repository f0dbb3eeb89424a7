using System;
using System.Windows;
using System.Windows.Controls;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Picture;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask
{
	/// <summary>
	/// Common base of every picture element. It keeps placement, check bit, state scheme and the
	/// built UI control, and wraps the element's own ElementStatic, ElementDynamic and ElementEnd
	/// so that the control is placed in and removed from its host, and visibility, write
	/// protection and keyboard focus are applied to the control after every dynamic pass.
	/// </summary>
	internal abstract class CPicBase : IPicBase
	{
		/// <summary>
		/// The host the element's control was placed in by BaseElementStatic.
		/// </summary>
		protected ILasalUIHost host;

		// placement of the last static build, used for absolute positions
		private int static_xoff;
		private int static_yoff;
		private double static_dx;
		private double static_dy;
		// the first dynamic pass after a static build always reports a change
		private bool first_dynamic;
		// set by ElementReady once the control sits in its host; only then do dynamic passes
		// change its visibility and keyboard focus
		private bool ready;
		// visibility and write protection from check bit and state scheme of this pass
		private bool base_visible;
		private bool base_writeprotected;
		// last access result of DoAccess, to report a change only when it flips
		private bool act_access;

		public ILasalRoom Room { get; set; }
		public ILseAttribute Attrib { get; set; }
		public IChkBitLinkM Chkbit { get; set; }
		public IStateSchemeLinkM Statescheme { get; set; }
		public ILasalPicture Picture { get; set; }
		public ILasalProject Project { get; set; }
		public ILasalUIControl Element { get; protected set; }
		public bool Writeprotected { get; set; }
		public bool Visible { get; set; }

		public CPicBase()
		{
			Room = new LasalRoom();
			Attrib = null;
			Chkbit = null;
			Statescheme = null;
			Picture = null;
			Project = null;
			Element = null;
			host = null;
			Writeprotected = false;
			Visible = true;
			base_visible = true;
			base_writeprotected = false;
			act_access = true;
		}

		public CPicBase(ILasalProject main) : this()
		{
			Project = main;
		}

		/// <summary>
		/// Copy for DeepCopy: links are copied deep, the copy has no control and no host yet.
		/// </summary>
		protected CPicBase(CPicBase src) : this(src.Project)
		{
			if (src.Room != null) Room = src.Room.DeepCopy();
			if (src.Attrib != null) Attrib = src.Attrib.DeepCopy();
			if (src.Chkbit != null) Chkbit = src.Chkbit.DeepCopy();
			if (src.Statescheme != null) Statescheme = src.Statescheme.DeepCopy();
			Picture = src.Picture;
			Writeprotected = src.Writeprotected;
			Visible = src.Visible;
		}

		#region element specific part
		public abstract IPicBase DeepCopy();
		public abstract ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost);
		public abstract bool ElementDynamic(bool changed);
		public abstract void ElementEnd();

		/// <summary>
		/// Called when the control was built, before it is placed in its host; the next dynamic
		/// pass then reports a change, so the new control gets all its data.
		/// </summary>
		public virtual void ElementStart()
		{
			first_dynamic = true;
		}

		/// <summary>
		/// Called when the control was placed in its host, before the first dynamic pass.
		/// </summary>
		public virtual void ElementReady()
		{
			ready = true;
		}

		/// <summary>
		/// Tells whether the element is a keyboard stop; preselect is the answer of the base
		/// (visible and writable).
		/// </summary>
		public virtual bool IsFocusableWithKeyboard(bool preselect)
		{
			return preselect;
		}
		#endregion

		#region IPicBase
		/// <summary>
		/// Takes place, attributes, check bit and state scheme of another element over.
		/// </summary>
		public void Merge(IPicBase src)
		{
			if (src != null)
			{
				Room = src.Room;
				Attrib = src.Attrib;
				Chkbit = src.Chkbit;
				Statescheme = src.Statescheme;
				Picture = src.Picture;
			}
		}

		/// <summary>
		/// Overloads check bit and state scheme; the summary is filtered by the elements
		/// themselves. True if one of them changed.
		/// </summary>
		public virtual bool Overload(uint loader, uint summary)
		{
			bool result = false;
			if ((Chkbit != null) && Chkbit.Overload(loader, Project)) result = true;
			if ((Statescheme != null) && Statescheme.Overload(loader, Project)) result = true;
			return result;
		}

		/// <summary>
		/// Only object elements answer an object overload.
		/// </summary>
		public virtual bool OverloadObject(uint soll, uint loader)
		{
			return false;
		}

		/// <summary>
		/// Builds the control, starts the element, places the control in the parent host and
		/// makes the element ready. Returns false when the element builds no control.
		/// </summary>
		public bool BaseElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			host = parenthost;
			static_xoff = xoff;
			static_yoff = yoff;
			static_dx = dx;
			static_dy = dy;
			ready = false;
			Element = ElementStatic(xoff, yoff, dx, dy, parenthost);
			if (Element == null)
				return false;
			ElementStart();
			if (host != null)
				host.Add(Element);
			ElementReady();
			return true;
		}

		/// <summary>
		/// Evaluates check bit and state scheme, runs the element's dynamic part and applies
		/// visibility and keyboard focus to the control. True if anything shown changed.
		/// </summary>
		public bool BaseElementDynamic()
		{
			bool changed = first_dynamic;
			first_dynamic = false;

			base_visible = true;
			base_writeprotected = false;
			if (Chkbit != null)
				base_visible = Chkbit.Call(ref changed, Project);
			if (Statescheme != null)
			{
				// State scheme values: 1 (OnTrue) = inactive, 2 (OnFalse) = invisible.
				StateSchemeResult state = Statescheme.Call(ref changed, Project);
				if (state == StateSchemeResult.OnTrue)
					base_writeprotected = true;
				else if (state == StateSchemeResult.OnFalse)
					base_visible = false;
			}
			Visible = base_visible;
			Writeprotected = base_writeprotected;

			changed = ElementDynamic(changed);

			if (Element != null && ready)
			{
				Visibility vis = Visible ? Visibility.Visible : Visibility.Hidden;
				if (Element.Visibility != vis)
				{
					Element.Visibility = vis;
					changed = true;
				}
				bool focusable = IsFocusableWithKeyboard(Visible && !Writeprotected);
				if (Element.Focusable != focusable)
					Element.Focusable = focusable;
			}
			return changed;
		}

		/// <summary>
		/// Ends the element and takes its control out of the host (ignored while the host is
		/// locked for a full clear).
		/// </summary>
		public void BaseElementEnd()
		{
			ElementEnd();
			if (Element != null)
			{
				KillToolTip(Element as DependencyObject);
				if (host != null)
					host.Remove(Element);
			}
			Element = null;
			host = null;
			ready = false;
		}

		public virtual void AddXYOffset(int dx, int dy)
		{
			if (Room != null)
			{
				Room.X1 += dx;
				Room.X2 += dx;
				Room.Y1 += dy;
				Room.Y2 += dy;
			}
		}

		public virtual bool FunctionEdit(uint varno, bool opentoucheditor)
		{
			return false;
		}

		public virtual bool FunctionEditFirstInput(bool opentoucheditor)
		{
			return false;
		}

		/// <summary>
		/// Plain elements own no hotkey area; buttons and hosted sub-pictures override this.
		/// </summary>
		public virtual void Hook(bool state)
		{
			if (!state)
				KillToolTip(Element as DependencyObject);
		}

		/// <summary>
		/// Inclusive test against the room in picture coordinates.
		/// </summary>
		public bool PositionInElement(int posx, int posy)
		{
			return (Room != null) && (posx >= Room.X1) && (posx <= Room.X2) && (posy >= Room.Y1) && (posy <= Room.Y2);
		}

		public virtual IPicBase GetElement(int posx, int posy)
		{
			if (PositionInElement(posx, posy))
				return this;
			return null;
		}

		/// <summary>
		/// Shows the bubble text, or without one the first server text of the variable, as tooltip
		/// of o. Nothing is shown when there is no text.
		/// </summary>
		public void MakeToolTip(DependencyObject o, IVarLabel server, IAnyPara pany)
		{
			if (o == null || Project == null)
				return;
			string text = null;
			if (pany != null)
			{
				text = Project.TextPool.Get(pany);
			}
			else if (server != null)
			{
				Variables.ILasalVariable var = Project.VariableList.Get(server);
				if (var != null)
					text = var.GetServerText(1);
			}
			if (string.IsNullOrEmpty(text))
				ToolTipService.SetToolTip(o, null);
			else
				ToolTipService.SetToolTip(o, text);
		}

		public void KillToolTip(DependencyObject o)
		{
			if (o != null)
				o.ClearValue(ToolTipService.ToolTipProperty);
		}
		#endregion

		#region helpers for the elements
		/// <summary>
		/// Narrows visibility and write protection of this pass by the state of the server
		/// variable; without a server the element stays as check bit and state scheme left it.
		/// </summary>
		protected void DoVisualAndWriteprotectedFlags(IVarLabel server)
		{
			bool visible = true;
			bool writeprotected = false;
			if (server != null)
				server.GetStateFlags(out visible, out writeprotected, Project);
			Visible = base_visible && visible;
			Writeprotected = base_writeprotected || writeprotected;
		}

		/// <summary>
		/// Write-protects the element when the access level is not granted; changed is set when
		/// the access result flips.
		/// </summary>
		protected void DoAccess(ref bool changed, ushort access)
		{
			AccessWhoAmI who = (this is IPicButton) ? AccessWhoAmI.Button : AccessWhoAmI.UIControl;
			bool granted = Project.IsAccess(access, who, -1);
			if (granted != act_access)
			{
				act_access = granted;
				changed = true;
			}
			if (!granted)
				Writeprotected = true;
		}

		/// <summary>
		/// Top left of the element's control in coordinates of the outermost host.
		/// </summary>
		protected Point GetAbsolutOffset()
		{
			Point pt = new Point(0, 0);
			if (host != null)
				host.GetAbsolutOffset(ref pt);
			if (Room != null)
			{
				pt.X += (int)(Room.X1 * static_dx) + static_xoff;
				pt.Y += (int)(Room.Y1 * static_dy) + static_yoff;
			}
			return pt;
		}

		/// <summary>
		/// Replaces the element's control in its host by newelement, at the same position in the
		/// host's child order, and makes it the element's control.
		/// </summary>
		protected void ChangeElementInHost(ILasalUIHost newelement)
		{
			if (host != null)
			{
				int index = (Element != null) ? host.IndexOf(Element) : -1;
				if (index >= 0)
				{
					host.RemoveAt(index);
					if (newelement != null)
						host.Insert(index, newelement);
				}
				else if (newelement != null)
				{
					host.Add(newelement);
				}
			}
			Element = newelement;
		}
		#endregion
	}
}
