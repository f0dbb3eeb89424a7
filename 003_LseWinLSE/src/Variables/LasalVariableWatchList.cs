/*
 * Maps each change callback to a watch over one or more variable numbers. Add resolves the label
 * to a variable number, either directly or through a CRC, then extends or creates the callback's
 * watch and runs it at once. Run drives every watch; after the reference-list-deleted flag is set,
 * the next Run suppresses dynamic communication for that one pass. Del removes by callback, by
 * variable across all watches, or by both, and drops a watch when it has no entries left.
 */
using System.Collections;
using System.Collections.Generic;

using LseWin.LSE.Properties;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;

namespace LseWin.LSE.Variables
{
	class LasalVariableWatchList : ILasalVariableWatchList
	{
		/// <summary>
		/// Set by SetRefListDeletetdFlag, then consumed and cleared by the next Run.
		/// </summary>
		private bool reflist_deleted;
		private ILasalProject project;
		/// <summary>
		/// Created on the first successful Add and null until then, which is why Run and every Del
		/// check for null.
		/// </summary>
		private Dictionary<VariableChangeDelegate, ILasalVariableWatch> list;

		public LasalVariableWatchList(ILasalProject main)
		{
			reflist_deleted = false;
			project = main;
			list = null;
		}

		public void SetRefListDeletetdFlag()
		{
			lock (this)
			{
				reflist_deleted = true;
			}
		}

		public void Run()
		{
			if (list != null)
			{
				lock (this)
				{
					bool supresscom = false;
					if (reflist_deleted)
					{
						reflist_deleted = false;
						supresscom = true;
						project.Connection.SuppressDynamic = true;
					}
					// The loop iterates over a copy, so the dictionary can change while watches
					// run without breaking it. The lock is re-entrant, so the same thread can
					// still add or delete during the loop.
					foreach (KeyValuePair<VariableChangeDelegate, ILasalVariableWatch> kvp in new List<KeyValuePair<VariableChangeDelegate, ILasalVariableWatch>>(list))
					{
						var watch = kvp.Value;
						if (watch != null)
						{
							watch.Run();
						}
					}
					if (supresscom)
					{
						project.Connection.SuppressDynamic = false;
					}
				}
			}
		}

		private bool AddSub(VariableChangeDelegate pmeth, IVarLabel vl, bool chk_dependency)
		{
			if (vl != null && pmeth != null)
			{
				// uint.MaxValue marks an unresolved label. Label kinds other than Vno and Crc
				// leave it set, so the add fails. The variable must also exist in the variable
				// list.
				uint varno = uint.MaxValue;
				switch (vl.Ima)
				{
					case VarLabelIma.Vno:
						varno = (uint)vl.Value;
						break;
					case VarLabelIma.Crc:
						varno = project.VariableList.GetVarNoByCrc((int)vl.Value);
						break;
				}
				if (varno != uint.MaxValue && project.VariableList.Get(varno) != null)
				{
					ILasalVariableWatch watch;
					lock (this)
					{
						if (list == null)
						{
							list = new Dictionary<VariableChangeDelegate, ILasalVariableWatch>();
						}
						list.TryGetValue(pmeth, out watch);
						if (watch != null)
						{
							watch.AddVariable(varno, chk_dependency);
						}
						else
						{
							watch = new LasalVariableWatch(project, pmeth, varno, chk_dependency);
							list.Add(pmeth, watch);
						}
						// Running the watch right away lets it act on the current value without
						// waiting for the next Run.
						watch.Run();
					}
					return true;
				}
			}
			return false;
		}
		public bool Add(VariableChangeDelegate pmeth, IVarLabel vl, bool watch_dependency)
		{
			return AddSub(pmeth, vl, watch_dependency);
		}

		public void Del(VariableChangeDelegate pmeth)
		{
			if (pmeth != null && list != null)
			{
				lock (this)
				{
					list.Remove(pmeth);
				}
			}
		}
		public void Del(IVarLabel vl)
		{
			if (vl != null && list != null)
			{
				uint varno = uint.MaxValue;
				switch (vl.Ima)
				{
					case VarLabelIma.Vno:
						varno = (uint)vl.Value;
						break;
					case VarLabelIma.Crc:
						varno = project.VariableList.GetVarNoByCrc((int)vl.Value);
						break;
				}
				if (varno != uint.MaxValue)
				{
					ArrayList dellist = null;
					lock (this)
					{
						// Calling Del(pmeth) inside this foreach would change the dictionary
						// during enumeration. Callbacks whose watch is empty are therefore
						// collected first and removed after the loop.
						foreach (KeyValuePair<VariableChangeDelegate, ILasalVariableWatch> kvp in list)
						{
							var watch = kvp.Value;
							if (watch != null)
							{
								watch.SubVariable(varno);
								if (watch.EntryNo == 0)
								{
									if (dellist == null)
									{
										dellist = new ArrayList();
									}
									dellist.Add(watch.PMeth);
								}
							}
						}
						if (dellist != null)
						{
							for (int i = 0; i < dellist.Count; i++)
							{
								// This nested Del takes the same lock again, which is allowed
								// because the lock is re-entrant.
								Del(dellist[i] as VariableChangeDelegate);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Removes the variable only from this callback's watch, and removes the callback itself
		/// when that was its last variable.
		/// </summary>
		public void Del(VariableChangeDelegate pmeth, IVarLabel vl)
		{
			if (pmeth != null && vl != null && list != null)
			{
				uint varno = uint.MaxValue;
				switch (vl.Ima)
				{
					case VarLabelIma.Vno:
						varno = (uint)vl.Value;
						break;
					case VarLabelIma.Crc:
						varno = project.VariableList.GetVarNoByCrc((int)vl.Value);
						break;
				}
				if (varno != uint.MaxValue)
				{
					ILasalVariableWatch watch;
					lock (this)
					{
						list.TryGetValue(pmeth, out watch);
						if (watch != null)
						{
							watch.SubVariable(varno);
							if (watch.EntryNo == 0)
							{
								Del(pmeth);
								watch = null;
							}
						}
					}
				}
			}
		}
	}
}
