/*
 * Wraps one change record as a byte buffer with a fixed layout. The 32-bit header at offset 0
 * holds the total record length in its low 24 bits, a 32-bit data CRC sits at 4, a 64-bit
 * variable-name CRC at 8, and the payload starts at 16. Properties read and write these fields in
 * place. The payload setters recompute DataCrc so that Load's comparison with MakeCrc holds when
 * the record is read back.
 */
namespace LseWin.LSE.Variables
{
   #region Imports

	using System;
	using LseWin.LSE.Miscellaneous;

	#endregion

   class ChangeEntry
		{
		#region Constants
		const int off_id    = 0;
		const int off_datcrc = 4;
		const int off_varcrc = 8;
		const int off_data   = 16;
		#endregion

		#region Fields
		byte[] data;
		#endregion

		#region Properties
		/// <summary>
		/// Treats the first 8 payload bytes as a double; a buffer too short for it reads as 0 and
		/// ignores writes.
		/// </summary>
		public unsafe double Value
			{
			get
			   {
				double val = 0;
				if(data != null && data.Length >= ChangeEntry.off_data + sizeof(double))
				   {
					fixed(byte* b = &this.data[ChangeEntry.off_data])
						val = *((double*)b);
				   }
				return val;
				}
			set
			   {
				if(data != null && data.Length >= ChangeEntry.off_data + sizeof(double))
				   {
					fixed(byte* b = &this.data[ChangeEntry.off_data])
						*((double*)b) = value;
					DataCrc = MakeCrc(); 
				   }
				}
			}

		/// <summary>
		/// Decodes the payload as 16-bit units, low byte first, ignoring an odd trailing byte. The
		/// string length is the number of non-zero units, and that many units are taken from the
		/// start of the payload.
		/// </summary>
		public String Text
			{
			get
				{
				if(data != null)
					{
               if(data.Length > off_data)
						{
						int len = (data.Length - off_data) / 2;
						ushort[] us = new ushort[len]; 

						us[0] = 0;
						UInt32 stlen =  0;
						UInt32 bi = ChangeEntry.off_data;
						for(int i = 0;i < len;i++)
							{
							ushort lb,hb,u2;
							lb = this.data[bi++];
							hb = this.data[bi++];
							u2 = (ushort)((uint)lb | ((uint)hb << 8));
							if(u2 != 0)
								++stlen;
							us[i] = u2;
							}

						char[] c2 = new char[stlen];
						for(int i = 0;i < stlen;i++)
							c2[i] = (char)us[i];

						return new String(c2);
						}
					}
				return null;
				}
			// Writes each character as two bytes, low byte first, cuts the text at the payload's
			// capacity and zero-fills the rest. For example, "AB" in a 6-byte payload gives 41 00
			// 42 00 00 00.
			set
			   {
				if(data != null)
					{
					int len = (data.Length - ChangeEntry.off_data) / 2;
					UInt32 bi = ChangeEntry.off_data;

					int  vallen = 0;
					if(value != null)
						vallen = value.Length;

					for(int i = 0;i < len;i++)
					   {
						if(i < vallen)
					      {
					      uint u2 = (uint) value[i];
					      this.data[bi++] = (byte)(u2);
					      this.data[bi++] = (byte)(u2 >> 8);
					      }
					   else
					      {
					      this.data[bi++] = 0;
					      this.data[bi++] = 00;
					      }
				      }
					DataCrc = MakeCrc(); 
				   }
				}
			}

		public unsafe UInt64 VarCrc64
			{
			get
			   {
				UInt64 val = 0;

				if(data != null)
					{
	            fixed(byte* b = &data[off_varcrc])
						val = (UInt64)(*((Int64*)b));
					}
				return val;
				}
			set
			   {
				if(data != null)
					{
	            fixed(byte* b = &this.data[off_varcrc])
						*((Int64*)b) = (Int64)value; 
					}
				}
			}

		public unsafe UInt32 Id
			{
			get
			   {
				UInt32 elemid = 0;

				if(data != null)
				   {
					fixed(byte* b = &data[off_id])
						elemid = *((UInt32*)b);
				   }
				return elemid;
				}
			set
			   {
				if(data != null)
				   {
					fixed(byte* b = &data[off_id])
						*((Int32*)b) = (Int32)value;
				   }
				}
			}

		public unsafe UInt32 DataCrc
			{
			get
			   {
				UInt32 ldatacrc = 0;
				if(data != null)
					{
					fixed(byte* b = &data[off_datcrc])
						ldatacrc = (UInt32)(*((Int32*)b));
					}
				return ldatacrc;
				}
			set
			   {
				if(data != null)
					{
					fixed(byte* b = &data[off_datcrc])
						*((Int32*)b) = (Int32)value;
					}
				}
			}
		#endregion

		#region Public Methods
		/// <summary>
		/// A length under 16 cannot hold the fixed fields and is rejected. After the rest of the
		/// record is read, the header word is written back into bytes 0–3, low byte first. The
		/// record is kept only if its stored CRC matches MakeCrc; on any failure the buffer is
		/// cleared.
		/// </summary>
		public bool Load(FileLoad file)
			{
			uint hd;
			if(file.Read32(out hd))
				{
				uint datalen = hd & 0xffffff;
				if(datalen < off_data)
					{
					data = null;
					return false;
					}
				data = new byte[datalen];
				if(file.Read(data,4,datalen - 4))
					{
					this.data[0] = (byte)( hd & 0xff);
					this.data[1] = (byte)((hd >> 8) & 0xff);
					this.data[2] = (byte)((hd >> 16) & 0xff);
					this.data[3] = (byte)((hd >> 24) & 0xff);

					if(DataCrc == MakeCrc())
						return true;
					}
				}

			data = null;
			return false;
			}

		public bool Save(FileSave file)
			{
			return file.Write(data);
			}

		/// <summary>
		/// For each byte, shifts the checksum left one bit, carries the old top bit into bit 0,
		/// then XORs in the byte. Bytes 4–7 are skipped because they hold the CRC itself. For
		/// example, bytes 01 02 give 1 after the first byte, then (1&lt;&lt;1)^2 = 0.
		/// </summary>
		public UInt32 MakeCrc()
         {
			UInt32 crc = 0;
			if(data != null)
				{
				for(int i = 0;i < data.Length;i++)
				   {
					if(i == 4)
					   i += 4;

				   if((crc & 0x80000000) != 0)
			         crc = ((crc << 1) | 1) ^ (UInt32)(data[i]);
			      else
			         crc = (crc << 1) ^ (UInt32)(data[i]);
					}
				}
			return crc;
			}

		#endregion

		#region Constructors
		public ChangeEntry()
         {
			this.data  = null;
         }

		/// <summary>
		/// Allocates the payload plus the 16-byte fixed part and stores that total as the header,
		/// with the top bit set for string records.
		/// </summary>
		public ChangeEntry(bool is_string,UInt32 datalen,UInt64 varnamecrc64)
			{
			this.data = new byte[datalen + off_data];

			VarCrc64 = varnamecrc64;
			datalen += off_data;

			if(is_string)
				datalen |= 0x80000000;

			this.Id = datalen;
			}

		#endregion
		}
	}
