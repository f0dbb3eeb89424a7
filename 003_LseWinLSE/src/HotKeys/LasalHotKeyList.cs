/*
 * Holds a project's hot keys and looks them up by code or by a WPF key press. The list is read
 * from an LSE file as a 16-bit count followed by that many entries; both Create and ReadFile go
 * through Read. A key press is first turned into a code by GetScancode, then the list is scanned
 * in order for an entry whose HotkeyCode matches.
 */
namespace LseWin.LSE.HotKeys
{
   #region Imports

	using System;
	using System.Collections.Generic;

	using System.Windows;
	using System.Windows.Input;

	using LseWin.LSE.Project;
	using LseWin.LSE.FontList;
	using LseWin.LSE.ILasalUI;
	using LseWin.LSE.Miscellaneous;

	#endregion

	class LasalHotKeyList : ILasalHotKeyList
		{
		#region Fields
		private       ILasalProject   project;

		private   List<ILasalHotKey>  list_hotkey;
		#endregion

		#region Constructors
		public LasalHotKeyList(ILasalProject main)
			{
			this.project    = main;
			this.list_hotkey = null;
			}

		/// <summary>
		/// Copy constructor behind DeepCopy: each non-null entry is deep-copied, so the copy shares
		/// no hot key objects with the source. Null entries are dropped, so indexes in the copy can
		/// shift.
		/// </summary>
		protected LasalHotKeyList(LasalHotKeyList src) : this(src.project)
         {
			if(src.list_hotkey != null)
            {
				list_hotkey = new List<ILasalHotKey>(src.list_hotkey.Count);
				for(int i = 0;i < src.list_hotkey.Count;i++)
					{
					ILasalHotKey ilh = src.list_hotkey[i];
					if(ilh != null)
						this.list_hotkey.Add(ilh.DeepCopy()); 
					}
				}
			}

		#endregion

		#region Private Methods
		/// <summary>
		/// If the count cannot be read, the list is left as it was. The result is the file's error
		/// state after all reads, not the count.
		/// </summary>
		private bool Read(LseFile file)
			{
			UInt16 av;
			if(file.Read16(out av))
				{
				list_hotkey = new List<ILasalHotKey>(av);
				for(int i=0;i < av;i++)
					list_hotkey.Add(LasalHotKey.Create(file));
				}

			return file.GetState();
			}
		#endregion

		#region Public Methods
		/// <summary>
		/// Valid only when a list has been read and holds at least one entry.
		/// </summary>
		public bool IsValid()
         {
			if(list_hotkey == null)
				return false;

			if(list_hotkey.Count == 0)
				return false;

			return true;
			}


		/// <summary>
		/// Returns null if the file is already in an error state, if reading fails or if the list
		/// read is empty, so callers get either a usable list or null.
		/// </summary>
		public static LasalHotKeyList Create(ILasalProject main,LseFile file)
         {
			if(file.GetState())
			   {
				LasalHotKeyList list_ifl = new LasalHotKeyList(main);

				if(list_ifl.Read(file) && file.GetState())
				   {
					if(list_ifl.IsValid())
		               return list_ifl;

					return null;
				   }
	         }
			return null;
			}

      /// <summary>
      /// The CRC is copied out before reading, so it is set even when Read fails.
      /// </summary>
      public bool ReadFile(ref uint filecrc,string dpne)
			{
			LseFile lsefile = new LseFile(this.project);
			lsefile.OpenLse(dpne);
			filecrc = lsefile.LseCrc32;

			bool erg = Read(lsefile);

			lsefile.Close();

			return erg;
			}

		public ILasalHotKeyList DeepCopy()
         {
			return new LasalHotKeyList(this);
			}

		public UInt32 GetAmount()
         {
			if(list_hotkey != null)
				return (UInt32)list_hotkey.Count;

			return 0;
			}

		public ILasalHotKey Get(UInt32 index)
         {
			if(index < GetAmount())
				return list_hotkey[(int)index];

			return null;
			}

		/// <summary>
		/// Returns the first match in list order; a later entry with the same code is never found.
		/// </summary>
		public ILasalHotKey GetHotkey(UInt32 hotkeycode)
         {
			UInt32 amount = GetAmount();
			for(UInt32 i = 0;i < amount;i++)
				{
				ILasalHotKey ilh = Get(i);
				if(ilh != null)
					{
					if(ilh.HotkeyCode == hotkeycode)
						return ilh;
					}
		      }
			return null;
         }

			/// <summary>
			/// Maps a key to the code stored in hot key entries; any key not listed gives 0.
			/// </summary>
			private UInt32 GetScancode(Key key)
         {
			switch(key)         
				{
				case Key.F1:     return 0x3B00;
				case Key.F2:     return 0x3C00;
				case Key.F3:     return 0x3D00;
				case Key.F4:     return 0x3E00;
				case Key.F5:     return 0x3F00;
				case Key.F6:     return 0x4000;
				case Key.F7:     return 0x4100;
				case Key.F8:     return 0x4200;
				case Key.F9:     return 0x4300;
				case Key.F10:    return 0x4400;
				case Key.F11:    return 0x5700;
				case Key.F12:    return 0x5800;
				case Key.Escape: return 0x1B;
				case Key.Back:   return 0x08;
				case Key.Enter:  return 0x0D;
				case Key.Prior:  return 0x4900;
				case Key.Next:   return 0x5100;
				case Key.Left:   return 0x4B00;
				case Key.Right:  return 0x4D00;
				case Key.Up:     return 0x4800;
				case Key.Down:   return 0x5000;
				case Key.End:    return 0x4F00;
				case Key.Tab:    return 0x09;
				case Key.Delete: return 0x5300;
				case Key.Insert: return 0x5200;
				case Key.Home:   return 0x4700;
				case Key.Space:  return 0x20;

				case Key.D0: return 0x30;
				case Key.D1: return 0x31;
				case Key.D2: return 0x32;
				case Key.D3: return 0x33;
				case Key.D4: return 0x34;
				case Key.D5: return 0x35;
				case Key.D6: return 0x36;
				case Key.D7: return 0x37;
				case Key.D8: return 0x38;
				case Key.D9: return 0x39;
				}
			return 0;
			}

		/// <summary>
		/// Returns null when nothing was read or the key has no code, because 0 is never looked up.
		/// </summary>
		public ILasalHotKey GetHotkey(KeyEventArgs e)
			{
         if(list_hotkey != null)
				{
				UInt32 sc = GetScancode(e.Key);
				if(sc != 0)
					return GetHotkey(sc);
				}
			return null;
			}
		#endregion
		}
	}
