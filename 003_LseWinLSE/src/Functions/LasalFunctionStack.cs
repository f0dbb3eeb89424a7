/*
 * Queues up to 32 function repeaters in a ring buffer and starts one per Run call. A repeater
 * whose RunFirst returns true then gets RunRepeat on every later Run until another entry replaces
 * it or ClearRepeater is called. Adding a new entry also clears the current repeater.
 */
using LseWin.LSE.Project;

namespace LseWin.LSE.Functions
{
	class LasalFunctionStack : ILasalFunctionStack
	{
		private const uint fifosize = 32;
		private ILasalProject project;
		private ILasalFunctionRepeater repeat;
		private ILasalFunctionRepeater [] stack;
		private uint rdp;
		private uint wrp;

		public LasalFunctionStack(ILasalProject main)
		{
			project = main;
			repeat = null;
			stack = new ILasalFunctionRepeater[fifosize];
			rdp = 0;
			wrp = 0;
		}
		public bool Add(ILasalFunctionRepeater fkt)
		{
			bool ok = false;
			if (fkt != null)
			{
				ClearRepeater();
				lock (this)
				{
					// The unsigned difference of the indices is the fill level. Both indices reset
					// to zero once the queue drains, so they stay small.
					uint fill = wrp - rdp;
					if (fill < fifosize)
					{
						stack[wrp % fifosize] = fkt;
						++wrp;
						ok = true;
					}
				}
			}
			return ok;
		}
		public void Run()
		{
			ILasalFunctionRepeater fkt;
			// This check runs outside the lock; the dequeue itself is done under it.
			if (rdp < wrp)
			{
				fkt = null;
				lock (this)
				{
					uint p = rdp % fifosize;
					fkt = stack[p];
					stack[p] = null;
					rdp++;
					if (rdp == wrp)
					{
						rdp = 0;
						wrp = 0;
					}
				}
				if (fkt != null)
				{
					if (fkt.RunFirst(project))
					{
						repeat = fkt;
					}
					else
					{
						repeat = null;
					}
				}
			}
			fkt = repeat;
			if (fkt != null)
			{
				fkt.RunRepeat(project);
			}
		}

		public void ClearRepeater()
		{
			repeat = null;
		}
	}
}
