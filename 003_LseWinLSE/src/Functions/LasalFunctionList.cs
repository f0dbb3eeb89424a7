/*
 * Loads a list of functions from an LSE file. ReadFile opens the file at the given path, passes
 * its CRC back through the ref parameter and then calls Read. Read fills the inherited element
 * array from a 32-bit count, then that many functions, then a label list. MakeTable runs only
 * after a successful read; a failed read disposes the list instead.
 */
namespace LseWin.LSE.Functions
{
   #region Imports

	using LseWin.LSE.Project;
	using LseWin.LSE.Miscellaneous;
	using LseWin.LSE.Variables;
   using System.Windows;

	#endregion

   class LasalFunctionList : ArbitraryList, ILasalFunctionList
		{
		#region Properties
		public ILasalUserCall UserCall { get; set; }
		#endregion

		#region Constructors
		public LasalFunctionList(ILasalProject main) : base(main)
         {
			UserCall =  new LasalUserCall(main);
         }
			
		#endregion

		#region Private Methods

		private bool Read(LseFile file)
			{
			uint av;
			if(file.Read32(out av))
				{
				mem_element = new ILasalFunction[av];
				for(uint i = 0;i < av;i++)
				   {
					LasalFunction ilf = new LasalFunction();
               ilf.Read(file,project.ScreenService);
					mem_element[i] = ilf;
				   }
               ReadLabelList(file);
				}
			return file.GetState();
			}
		#endregion
      #region Public Methods
		public bool ReadFile(ref uint filecrc,string dpne)
			{
		   LseFile lsefile = new LseFile(this.project);
		   lsefile.OpenLse(dpne);
			filecrc = lsefile.LseCrc32;

			bool erg = Read(lsefile);
			lsefile.Close();

			if(erg)
		      MakeTable();
			else
				Dispose();
		      
			return erg;
			}
		#endregion
		}
	}
