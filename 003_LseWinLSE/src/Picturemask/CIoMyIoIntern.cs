/*
 * Hosts a virtual object whose drawing is handed to an IMyIoViewModel looked up by
 * VirtualObjectName. The view model is resolved lazily in ElementStatic or ElementDynamic. It
 * receives OnControlCreated and OnControlInitialized from the start and ready stages, and
 * OnVariableChanged whenever the polled value or the TheUrge checksum moves. It receives
 * OnControlEnd when the element ends or its name is overloaded. Clearing MyIoViewModel after an
 * overload makes the next cycle look it up again under the new name.
 */
using System;
using LseWin.LSE.ILasalUI;
namespace LseWin.LSE.Picturemask
{
	internal class CIoMyIoIntern : CIoBase, IIoMyIoIntern
	{
		ushort virtnameno;
		double act_val;
		ulong crc;

		public ITheUrge TheUrge
		{
			get;
			set;
		}

		public string VirtualObjectName
		{
			get;
			set;
		}

		public IMyIoViewModel MyIoViewModel
		{
			get;
			private set;
		}

		public MyIoGetValueDelegate GetValueDelegate
		{
			get;
			set;
		}

		public CIoMyIoIntern(LseRawData rawdata, LseWin.LSE.Project.ILasalProject main, bool writeprotect)
			: base(rawdata, main, writeprotect)
		{
			virtnameno = rawdata.virtnameno;
			TheUrge = rawdata.theurge;
			VirtualObjectName = null;
			crc = 0;

			GetValueDelegate = null;
		}

		protected CIoMyIoIntern(CIoMyIoIntern src)
			: base(src)
		{
			VirtualObjectName = src.VirtualObjectName;
			virtnameno = src.virtnameno;
			TheUrge = src.TheUrge;
			if (src.TheUrge != null)
				TheUrge = src.TheUrge.DeepCopy();
			// TheUrge is deep-copied, but the view model instance is shared with the source.
			MyIoViewModel = src.MyIoViewModel;
			crc = src.crc;
			GetValueDelegate = src.GetValueDelegate;
		}

		public override IPicBase DeepCopy()
		{
			return new CIoMyIoIntern(this);
		}

		public override bool Overload(uint loader, uint summary)
		{
			if (LockOverload)
				return false;

			// A summary of 0 passes this check for any object; otherwise Summary must match.
			if ((summary == 0) || (summary == Summary))
			{
				bool ret = base.Overload(loader, summary);
				if (TheUrge != null)
				{
					if (TheUrge.Overload(loader, this.Project))
						ret = true;
				}
				string obj_name = VirtualObjectName;
				if (this.Project.VariableList.Overload(ref obj_name, loader))
				{
					VirtualObjectName = obj_name;

					if (MyIoViewModel != null)
						MyIoViewModel.OnControlEnd(this);
					MyIoViewModel = null;
					ret = true;
				}
				return ret;
			}

			return false;
		}

		public override void ElementStart()
		{
			base.ElementStart();

			if (MyIoViewModel != null)
				MyIoViewModel.OnControlCreated(this);
		}

		public override void ElementReady()
		{
			base.ElementReady();

			if (MyIoViewModel != null)
				MyIoViewModel.OnControlInitialized(this);
		}

		public override ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, ILasalUIHost parenthost)
		{
			if (MyIoViewModel == null)
				MyIoViewModel = this.Project.GetMyIoInstance(VirtualObjectName);

			if (MyIoViewModel != null)
				return MyIoViewModel.CreateUIControl(this, xoff, yoff, dx, dy);
			return null;
		}

		private double GetMyIoValue(ref bool changed)
		{
			double v = 0;
			if (GetValueDelegate != null)
			{
				// A set delegate replaces the variable read, and a true result from it forces a
				// redraw even when the value is unchanged.
				if (GetValueDelegate(ref v, this))
					changed = true;
			}
			else if (!this.Project.VariableList.GetValue(out v, Server, true, true))
			{
				v = 0;
			}

			return v;
		}

		public override bool ElementDynamic(bool changed)
		{
			if (MyIoViewModel == null)
			{
				MyIoViewModel = this.Project.GetMyIoInstance(VirtualObjectName);
				// When the view model is resolved here instead of in ElementStatic, both start
				// hooks are sent in the same order that ElementStart and ElementReady use.
				if (MyIoViewModel != null)
				{
					MyIoViewModel.OnControlCreated(this);
					MyIoViewModel.OnControlInitialized(this);
				}
			}

			if (MyIoViewModel != null)
			{
				changed = base.ElementDynamic(changed);

				double v = GetMyIoValue(ref changed);
				if (v != act_val)
				{
					act_val = v;
					changed = true;
				}

				if (TheUrge != null)
				{
					// TheUrge adds a checksum, so changes outside the numeric value also trigger
					// OnVariableChanged.
					var v_crc = TheUrge.MakeCrc(this.Project);
					if (v_crc != crc)
					{
						crc = v_crc;
						changed = true;
					}
				}

				if (changed)
				{
					MyIoViewModel.OnVariableChanged(this);
				}
			}

			return changed;
		}

		public override void ElementEnd()
		{
			if (MyIoViewModel != null)
				MyIoViewModel.OnControlEnd(this);
		}

		public void InjectVirtualName(String[] names)
		{
			// An index beyond the array leaves the current name untouched.
			if ((names != null) && (virtnameno < names.Length))
				VirtualObjectName = (String)names[virtnameno].Clone();
		}

	}

}
