/*
 * Reads a line-based setup file into a LasalSetUpList. Each line has its spaces removed and is
 * upper-cased outside quoted tokens, and then its leading keyword picks the setup field that gets
 * the rest of the line. STATION lines also depend on the project's connection settings. These
 * decide whether a station gets the written address, a rewritten TCP address or the internal
 * connection.
 */
using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;


namespace LseWin.LSE.SetUp
{
	internal class LasalIpcIni
	{
	ILasalProject project;
	// Constructor
	public LasalIpcIni(ILasalProject main)
		{
		project = main;
		}

	// read from a file
	public bool ReadFile(string dpne, LasalSetUpList setuplst)
		{
		LseFile file = new LseFile(project);
		file.OpenStandard(dpne);
		bool result = this.Read(file, setuplst);
		file.Close();
		return result;
		}


	// read from LseFile
	private bool Read(LseFile file, LasalSetUpList setuplst)
		{
		string s;
		if (file.GetState())
			{
			byte[] txt;
			// Reading stops when ReadCRLF reports no further line, and the result is the file
			// state at that point.
			while (file.ReadCRLF(out txt))
				{
				if (txt != null)
					{
					LasalStringLib.DelSpace(ref txt);
					LasalStringLib.StrUpExcludeTokenInQuotes(txt);
					if (LasalStringLib.StrICmp(txt, "PROJECT", 7))
						{
						LasalStringLib.DelLeft(ref txt, 7);
						LasalStringLib.StrCpy(out s, txt);
						}
					else if (LasalStringLib.StrICmp(txt, "DATA", 4))
						{
						LasalStringLib.DelLeft(ref txt, 4);
						LasalStringLib.StrCpy(out s, txt);
						setuplst.DataDrivePath = s;
						}
					else if (LasalStringLib.StrICmp(txt, "INITPIC", 7))
						{
						LasalStringLib.DelLeft(ref txt, 7);
						LasalStringLib.StrCpy(out s, txt);
						setuplst.InitPicture = s;
						}
					else if (LasalStringLib.StrICmp(txt, "STATION", 7))
						{
						uint i = (uint)LasalStringLib.ToNum(txt, 7);
						// A STATION line is ignored unless it has an '=' after its first
						// character.
						int k = LasalStringLib.StrChr(txt, '=');
						if (k > 0)
							{
							if (project.ExternConnection)
								{
								LasalStringLib.DelLeft(ref txt, (uint)(k+1));
								// Removes the OBSERVE word from the address text and keeps whether
								// it was there as this station's observe flag.
								bool observe = LasalStringLib.DelPart(ref txt, "OBSERVE");
								if (LasalStringLib.StrICmp(txt, "TCPIP", 5))
									{
									if (project.ExternConnectionIpAddress != null)
										{
										txt = null;
										LasalStringLib.StrCpy(out txt, "TCP:");
										LasalStringLib.StrCat(ref txt, project.ExternConnectionIpAddress);
										}
									else
										{
										// Rewrites in place. With the input 'TCPIP:' plus an
										// address, positions 2 to 5 become 'TCP:', and deleting
										// two bytes leaves 'TCP:' plus the address. Whatever sits
										// at position 5 is replaced by the colon.
										txt[2] = (byte)'T';
										txt[3] = (byte)'C';
										txt[4] = (byte)'P';
										txt[5] = (byte)':';
										LasalStringLib.DelLeft(ref txt, 2);
										}
									}
								else if (project.VoV)
									{
									txt = new byte[20];
									txt[0] = (byte)'T';
									txt[1] = (byte)'C';
									txt[2] = (byte)'P';
									txt[3] = (byte)':';
									txt[4] = 0x30;
									txt[5] = (byte)'.';
									txt[6] = 0x30;
									txt[7] = (byte)'.';
									txt[8] = 0x30;
									txt[9] = (byte)'.';
									txt[10] = 0x30;
									txt[11] = 0x00;
									}

								LasalStringLib.StrCpy(out s, txt);
								setuplst.SetConnectionInfo(s, i, observe);
								}
							else
								{
								// Without an external connection, every station line with an '='
								// is set to INTERN and is never observed.
								setuplst.SetConnectionInfo("INTERN", i, false);
								}
							}
						}
					else if (LasalStringLib.StrICmp(txt, "STARTPIC", 8))
						setuplst.StartPictureNo = (uint)LasalStringLib.ToNum(txt, 8);
					else if (LasalStringLib.StrICmp(txt, "STARTWIN", 8))
						setuplst.StartWindowNo = (uint)LasalStringLib.ToNum(txt, 8);
					else if (LasalStringLib.StrICmp(txt, "STARTOBJ", 8))
						setuplst.StartObjectName = LasalStringLib.GetTokenInQuotes(txt, 8);
					else if (LasalStringLib.StrICmp(txt, "LOGINDELAY", 10))
						setuplst.LoginDelay = (uint)LasalStringLib.ToNum(txt, 10);
					}
				}
			return file.GetState();
			}
		return false;
		}
	}
}
