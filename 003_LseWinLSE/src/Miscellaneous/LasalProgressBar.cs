/*
 * Reports the progress of a long operation to the project and logs when it starts and finishes.
 * The constructor sends step 0, Run forwards a step at most once every 50 ms, and Finish sends the
 * final value. The host's boolean reply tells the caller whether to go on.
 */
using LseWin.LSE.Project;

namespace LseWin.LSE.Miscellaneous;

/// <summary>
/// LasalProgressBar
/// </summary>
internal class LasalProgressBar : ILasalProgressBar
{
	private readonly ILasalProject project;
	private readonly double finish;
	private readonly string id;
	private long timex;
	private bool runstate;

	public LasalProgressBar(ILasalProject main, string id, double finish)
	{
		project = main;
		this.id = id;
		this.finish = finish;
		timex = 0;
		runstate = true;
		if (!PerformStep(0))
		{
			runstate = false;
		}
		project.AddLogEntry(LogEntryType.INFO, "ProgressBar.Start " + this.id);
	}

	private bool PerformStep(double step)
	{
		timex = project.TimeMS;
		return project.ProgressBar(id, step, finish);
	}

	public bool Run(double step)
	{
		// Calls within 50 ms of the last reported step return the state recorded at construction
		// and send nothing to the project.
		if (project.TimeDiffMS(timex) < 50)
		{
			return runstate;
		}
		return PerformStep(step);
	}

	public void Finish()
	{
		PerformStep(finish);
		project.AddLogEntry(LogEntryType.INFO, "ProgressBar.Finish " + id);
	}
}
