/*
 * Maps picture numbers to their softkey layouts after LoadKmInfo has read every visu picture in
 * the project list, and then resolves which picture a softkey or function leads to. Results are
 * packed as picture number in the low 16 bits and softkey floor in the high 16 bits, and
 * uint.MaxValue means no target. Resolution can follow chains of pictures, so each project entry's
 * Recursion flag is cleared before a public lookup and set on each visit to stop cycles. Before
 * LoadKmInfo runs, lookups return uint.MaxValue, null or the given default image.
 */
using System.Collections;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Picture;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Picturemask.Softkey;

/// <summary>
/// LasalSoftkeyService
/// </summary>
internal class LasalSoftkeyService : ILasalSoftkeyService
{
	private readonly ILasalProject project;

	/// <summary>
	/// Keyed by picture number and stays null until LoadKmInfo runs.
	/// </summary>
	private Hashtable? list;

	public bool IsKmMode { get; private set; }

	public LasalSoftkeyService(ILasalProject main)
	{
		project = main;
		list = null;
		IsKmMode = false;
	}

	private uint GetNextPicNo(uint picno, uint softkey_floor, uint softkey_no)
	{
		// Picture numbers of 65535 and above mean no picture. An accessible picture is returned at
		// once: picno 12 on floor 2 gives 12 | (2 << 16) = 131084.
		if (picno < 65535)
		{
			ILasalProjectEntry pe = project.ProjectList.Get(new AnyThing(AnyThingIma.LIST_ENTRY_VISU_PIC, (uint)picno)!);
			if (pe != null && !pe.Recursion)
			{
				// Marks the entry before any recursion, so a chain that returns to this picture
				// ends with uint.MaxValue.
				pe.Recursion = true;
				if (pe.IsAccessChkBit(project))
				{
					return picno | (softkey_floor << 16);
				}
				if (list != null)
				{
					if (list[picno] is KMSoftkeyPic kp)
					{
						KMSoftkeyFloor ksf = kp.Get(softkey_floor)!;
						if (ksf != null)
						{
							// For a picture that fails its access check, a screen softkey index
							// overrides the requested key. A valid NextNo redirects to that
							// picture on floor 0, and otherwise the softkey's function supplies
							// the next target.
							if (ksf.ScreenSoftkeyIndex != uint.MaxValue)
							{
								softkey_no = ksf.ScreenSoftkeyIndex;
							}
							if (pe.NextNo < 65535)
							{
								return GetNextPicNo(pe.NextNo, 0, 0);
							}
							KMSoftkeySingle kss = ksf.Get(softkey_no)!;
							if (kss != null && kss.IsAccessChkBitStateScheme(project))
							{
								uint funct = GetNextPicNo(kss.Gfunct!);
								if (funct != uint.MaxValue)
								{
									return GetNextPicNo(funct & 65535, (funct >> 16) & 65535, softkey_no);
								}
							}
						}
					}
				}
			}
		}
		return uint.MaxValue;
	}

	private uint GetNextPicNo(ILseFunctPosNeg gfunct)
	{
		if (gfunct != null)
		{
			ILseFunct? fp = gfunct.Get(true)!;
			if (fp != null)
			{
				return fp.CallForPictureNo(project);
			}
		}
		return uint.MaxValue;
	}

	/// <summary>
	/// If the progress bar reports an abort, this returns false with the table only partly filled
	/// and IsKmMode still false.
	/// </summary>
	public bool LoadKmInfo(bool run_progressbar)
	{
		int amount = project.ProjectList.GetAmount();
		ILasalProgressBar? pr = null;
		if (run_progressbar)
		{
			pr = new LasalProgressBar(project, "ScanAllSoftkeys", amount);
		}
		list = new Hashtable();
		for (int idx = 0; idx < amount; idx++)
		{
			ILasalProjectEntry entry = project.ProjectList.Get(idx);
			if (entry != null && entry.Ima.Ima == AnyThingIma.LIST_ENTRY_VISU_PIC)
			{
				string dpne = project.ProjectPath + entry.FileName;
				LasalPicture pic = new LasalPicture(project);
				if (pic.ReadPictureSoftkeys(dpne, entry.Ima.Value))
				{
					// Hashtable.Add throws if two entries share the same picture value.
					list.Add(entry.Ima.Value, new KMSoftkeyPic((object)pic.Softkey! as CSoftkey));
				}
			}
			if (pr != null && !pr.Run(idx))
			{
				return false;
			}
		}
		if (pr != null)
		{
			pr.Finish();
		}
		IsKmMode = true;
		return true;
	}

	public uint GetNextPictureNumber(ref bool picture_softkey, ILseFunct funktion)
	{
		if (funktion != null)
		{
			uint rump = funktion.CallForPictureNo(project);
			if (rump != uint.MaxValue)
			{
				picture_softkey = true;
				// Sends the unpacked picture and floor, with softkey uint.MaxValue, through the
				// access and fallback chain.
				return GetNextPictureNumber(rump & 65535, (rump >> 16) & 65535, uint.MaxValue);
			}
		}
		return uint.MaxValue;
	}

	public uint GetNextPictureNumber(ref bool picture_softkey, ILseFunctPosNeg gfunct, bool edge)
	{
		if (gfunct != null)
		{
			ILseFunct? fp = gfunct.Get(edge)!;
			if (fp != null)
			{
				return GetNextPictureNumber(ref picture_softkey, fp);
			}
		}
		return uint.MaxValue;
	}

	public uint GetNextPictureNumber(uint picno, uint softkey_floor, uint softkey_no)
	{
		// Clears every Recursion flag so that each lookup starts fresh.
		project.ProjectList.SetRecursion(false);
		return GetNextPicNo(picno, softkey_floor, softkey_no);
	}

	public uint[] GetNextPictureNumbers(uint picno, uint softkey_floor)
	{
		if (list != null)
		{
			if (list[picno] is KMSoftkeyPic ks)
			{
				ILasalProjectEntry pe = project.ProjectList.Get(new AnyThing(AnyThingIma.LIST_ENTRY_VISU_PIC, (uint)picno)!);
				if (pe.IsAccessChkBit(project))
				{
					KMSoftkeyFloor kf = ks.Get(softkey_floor)!;
					if (kf != null && kf.Length > 0)
					{
						// Keys without data stay uint.MaxValue. The array is null when the picture
						// is unknown or not accessible, or when the floor is missing or empty.
						uint[] result = new uint[kf.Length];
						for (uint i = 0; i < kf.Length; i++)
						{
							result[i] = uint.MaxValue;
							KMSoftkeySingle kk = kf.Get(i)!;
							if (kk != null)
							{
								bool us = false;
								result[i] = GetNextPictureNumber(ref us, kk.Gfunct!, true);
							}
						}
						return result;
					}
				}
			}
		}
		return null!;
	}

	private uint GetImage(uint softyimage, uint picno)
	{
		// A uint.MaxValue image index falls back to the picture entry's own image.
		if (softyimage == uint.MaxValue)
		{
			ILasalProjectEntry pe = project.ProjectList.Get(new AnyThing(AnyThingIma.LIST_ENTRY_VISU_PIC, (uint)picno)!);
			if (pe != null) softyimage = pe.IndexImage;
		}
		return softyimage;
	}

	public uint GetDescribingImageNumber(uint picno, uint softkey_floor, uint softkey_no, uint default_image_index)
	{
		if (list != null)
		{
			if (list[picno] is KMSoftkeyPic ks)
			{
				KMSoftkeyFloor kf = ks.Get(softkey_floor)!;
				if (kf != null)
				{
					KMSoftkeySingle ke = kf.Get(softkey_no)!;
					if (ke != null && ke.IsAccessChkBitStateScheme(project))
					{
						// A screen softkey uses its own image or its picture's image. Otherwise,
						// the target picture's image is used. If the function gave no picture, the
						// default is returned, and if it gave one that could not be resolved,
						// uint.MaxValue is returned.
						if (ke.IsScreenSoftkey)
						{
							return GetImage(ke.IndexImage, picno);
						}
						bool us = false;
						uint op = GetNextPictureNumber(ref us, ke.Gfunct!, true);
						if (op != uint.MaxValue)
						{
							return GetImage(ke.IndexImage, op & 65535);
						}
						if (!us)
						{
							return default_image_index;
						}
					}
				}
				return uint.MaxValue;
			}
		}
		return default_image_index;
	}
}
