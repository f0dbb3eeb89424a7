/*
 * Loads a list of alarm configurations from a binary file, looks them up by alarm number, and
 * prepares them for the given stations. ReadFile opens the file, hands back its CRC, reads the
 * entries and builds the table on success, or disposes the list on failure. PrepaireData works in
 * two passes. The first pass covers the loaded entries and shows a progress bar. The second runs
 * after the receiver is asked for unregistered alarms and covers only entries that appear beyond
 * the original count.
 */
using System.Collections.Generic;

using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;
using LseWin.LSE.Communication;

namespace LseWin.LSE.Alarms
{
	class LasalAlarmConfigList : ArbitraryList, ILasalAlarmConfigList
	{
		public LasalAlarmConfigList(ILasalProject main) : base(main)
		{
		}

		/// <summary>
		/// Reads a 16-bit count, then that many alarm configs, then the label list. The result is
		/// the file's error state, so a failure in any element read shows up here.
		/// </summary>
		private bool Read(LseFile file)
		{
			ushort dim;
			file.Read16(out dim);
			mem_element = new ILasalAlarmConfig[dim];
			for (ushort i = 0; i < dim; i++)
			{
				var lel = new LasalAlarmConfig(project);
				lel.Read(file);
				mem_element[i] = lel;
			}
			ReadLabelList(file);
			return file.GetState();
		}

		internal bool ReadFile(ref uint filecrc, string dpne)
		{
			var lse = new LseFile(project);
			lse.OpenLse(dpne);
			// The CRC is handed back even when the read below fails.
			filecrc = lse.LseCrc32;
			bool ok = Read(lse);
			lse.Close();
			if (ok)
			{
				MakeTable();
				return true;
			}
			Dispose();
			return false;
		}

		public bool AddUnregisteredAlarm(uint varno)
		{
			if (mem_element != null)
			{
				var adm = new LasalAlarmConfig(project);
				// The label is "@unreg" plus the current element count: with 5 entries the new one
				// is "@unreg5".
				adm.Label = "@unreg" + mem_element.Length.ToString();
				adm.Link = new VarLabel(VarLabelIma.Vno, varno);
				return base.Add(adm);
			}
			return false;
		}

		public List<ILasalAlarmConfig> PrepaireData(ILasalDataQueueReceiver reciever, uint [] mem_station)
		{
			if (mem_element != null && reciever != null && mem_station != null)
			{
				ILasalAlarmConfig cfg;
				var cfgs = new List<ILasalAlarmConfig>();
				if(mem_element.Length > 0)
				{
					string topic = "ConfigAlarm: Station ";
					for (uint st = 0; st < mem_station.Length; st++)
					{
						if (st != 0)
						{
							topic += ", ";
						}
						topic += mem_station[st].ToString();
					}
					var progress = new LasalProgressBar(project, topic, mem_element.Length);
					for (uint run = 0; run < mem_element.Length; run++)
					{
						cfg = mem_element[run] as ILasalAlarmConfig;
						if (cfg != null && cfg.PrepaireData(reciever, mem_station, false))
						{
							cfgs.Add(cfg);
						}
						// When the progress bar's Run returns false the first pass stops, and the
						// remaining entries are not prepared.
						if (false == progress.Run(run))
						{
							break;
						}
					}
					progress.Finish();
				}
				// The count is taken before the receiver call, so the second pass covers only
				// entries added after it. Those entries get true as the last argument.
				int num_cfgs = mem_element.Length;
				reciever.GetUnregisteredAlarms(mem_station);
				if (num_cfgs < mem_element.Length)
				{
					for (int run = num_cfgs; run < mem_element.Length; run++)
					{
						cfg = mem_element[run] as ILasalAlarmConfig;
						if (cfg != null && cfg.PrepaireData(reciever, mem_station, true))
						{
							cfgs.Add(cfg);
						}
					}
				}
				return cfgs;
			}
			return null;
		}

		/// <summary>
		/// Linear search returning the first match. Returns null when nothing matches or no list is
		/// loaded.
		/// </summary>
		public ILasalAlarmConfig GetByAlaNo(uint alano)
		{
			if (mem_element != null)
			{
				foreach (var element in mem_element)
				{
					var cfg = element as ILasalAlarmConfig;
					if (cfg != null && cfg.Alano == alano)
					{
						return cfg;
					}
				}
			}
			return null;
		}
	}
}
