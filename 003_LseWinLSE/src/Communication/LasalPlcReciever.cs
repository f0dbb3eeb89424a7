using LseWin.LSE.Project;
using LseWin.LSE.Properties;
using LseWin.LSE.Variables;
using OnlineEvnofen;

namespace LseWin.LSE.Communication
{
	/// <summary>
	/// Handles all communication regarding data queue functions for ST5 Controller for only one plc.
	/// </summary>
	public class LasalPlcReciever : LasalDataQueueReceiver, ILasalPlcReciever
	{
		private bool validate;
		private IVarLabel server;
		private uint varno;
		private uint actcount;
		private bool state;
		private bool start_zero;
		private LasalPlcRecieverDelegate dlgmeth;

		/// <summary>
		/// Creates a lasal data queue handler for only one plc.
		/// </summary>
		/// <param name="main">LSE project</param>
		/// <param name="server">Lasal sever variable to detect controller (specified in the lasal dataqueue function block)</param>
		/// <param name="validation">True to automatically validate recieved data</param>
		public LasalPlcReciever(ILasalProject main, IVarLabel server, bool validation, LasalPlcRecieverDelegate dlg)
			: base(main)
		{
			this.validate = validation;
			this.server = server;
			this.varno = uint.MaxValue;
			this.dlgmeth = dlg;
			this.actcount = 0;
			this.state = false;
			this.start_zero = false;
		}

		/// <summary>
		/// Creates a lasal data queue handler for only one plc.
		/// </summary>
		/// <param name="main">LSE project</param>
		/// <param name="server">Lasal sever variable to detect controller (specified in the lasal dataqueue function block)</param>
		/// <param name="validation">True to automatically validate recieved data</param>
		public LasalPlcReciever(ILasalProject main, IVarLabel server, bool validation, LasalPlcRecieverDelegate dlg, bool start_at_zero)
			: this(main, server, validation, dlg)
		{
			start_zero = start_at_zero;
		}

		/// <summary>
		/// Must be called in the projects OnInitialize().
		/// 
		/// Initializes class.
		/// </summary>
		/// <returns>True if controller found</returns>
		public bool OnInitialized()
		{
			if (state == false &&
				project != null &&
				server != null)
			{
				server.Convert(project);

				if (server.Ima == VarLabelIma.VL_SERVER)
				{
					varno = (uint)server.Value;

					project.VariableList.UseStaticRefreshList = true;

					double tmp;

					// The static refresh list is switched on only for this single forced read and
					// then switched off again.
					bool found = project.VariableList.GetValue(out tmp, varno, true, false); //normal labels with forced refres didn't work!

					project.VariableList.UseStaticRefreshList = false;

					if (found)
					{
						ILasalVariable server_info = project.VariableList.Get(varno);

						if (server_info != null)
						{
							string classserver;

							project.VariableList.GetLabel(out classserver, varno);

							if (Open(classserver, server_info.Station, validate, start_zero))
							{
								// Reading resumes from the index the controller reports as
								// validated, or from 0 when start_zero was set.
								actcount = this.ValidationIndex;

								state = true;
							}
						}
					}
				}
			}

			return state;
		}

		/// <summary>
		/// Due to changed server label, read new data.
		/// </summary>
		public void OnChanged()
		{
			double tmp;

			if (state && project.VariableList.GetValue(out tmp, varno, true, false))
			{
				uint added_records = (uint)tmp;

				// The server variable holds the total number of records added. Only the difference
				// is read. Example: total 57 with actcount 50 reads 7 records from index 50.
				if (added_records > actcount)
				{
					uint rec_no = added_records - actcount;

					// actcount moves forward only by what was counted, so records that were not
					// read are asked for again on the next change.
					actcount += ReadLoop(actcount, rec_no);
				}
			}
		}

		/// <summary>
		/// Closes the communication when labels are deinitialized.
		/// </summary>
		public void OnEnd()
		{
			// This only stops further reads and does not send a close command to the controller.
			state = false;
		}

		/// <summary>
		/// must be called after ReadLoop() if the index should be validated
		/// </summary>
		/// <param name="index"></param>
		public void Validation(uint index)
		{
			if ((state == true) && (validate == true))
			{
				Validate(index);
			}
		}

		/// <summary>
		/// Marshalls data from Read(uint, uint) to specific data structure.
		/// </summary>
		/// <param name="data">Record data</param>
		/// <param name="offset">Offset from data to recieve.Data++</param>
		/// <param name="index">Index of Record.</param>
		/// <param name="overflow">True if a buffer overflow happend.</param>
		public override void RecieveSingleRecord(byte[] data, uint offset, uint index, bool overflow)
		{
			if (dlgmeth != null)
			{
				dlgmeth(data, offset, this.EntrySize, index, overflow);
			}
		}

		/// <summary>
		/// Executes a LSE function to the plc on wich was connected (there it is connected).
		/// </summary>
		/// <param name="rx">Result of function</param>
		/// <param name="tx">FC to execute</param>
		/// <returns>True if communication successful</returns>
		public bool ExecuteNewInst(out IRESULT_Stream rx, ICMD_Stream tx)
		{
			if (state)
			{
				ILasalVariable server_info = project.VariableList.Get(varno);

				if (server_info != null)
				{
					// This always targets the station of the server variable, which may differ
					// from the station stored in the base class.
					if (project.Connection.Execute(server_info.Station, out rx, tx))
					{
						return true;
					}
				}
			}

			rx = new IRESULT_Stream();

			return false;
		}
	}
}
