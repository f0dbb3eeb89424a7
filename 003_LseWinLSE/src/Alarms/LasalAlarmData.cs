/*
 * Carries one alarm record read-only: every property is assigned once in the constructor, and no
 * other member of the class sets them. The parameter array is kept as the reference passed in.
 */
using System.Windows;
using LseWin.LSE;
using LseWin.LSE.Project;

using LseWin.LSE.Alarms;

namespace LseWin.LSE.Alarms
{
	internal class LasalAlarmData : ILasalAlarmData
	{
	public uint Number { get; private set; }
	public uint Mode { get; private set; }
	public uint LasalDate { get; private set; }
	public uint LasalTime { get; private set; }
	public AlarmDataState State { get; private set; }
	public uint Group { get; private set; }
	public uint LasalId { get; private set; }
	public double[] Parameter { get; private set; }


	public LasalAlarmData(uint no, uint mode, uint date, uint time, AlarmDataState state,
														uint group, uint lasalid, double[] para)
		{
		Number = no;
		Mode = mode;
		LasalDate = date;
		LasalTime = time;
		State = state;
		LasalId = lasalid;
		Group = group;
		Parameter = para;
		}
	}
}
