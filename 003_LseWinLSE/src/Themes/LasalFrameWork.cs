using LseWin.LSE.Images;

namespace LseWin.LSE.Themes;

public class LasalFrameWork : ILasalFrameWork
{
	/// <summary>
	/// Top left image
	/// </summary>
	public ILasalImageData? Img_tl { get; set; }

	/// <summary>
	/// Top right image
	/// </summary>
	public ILasalImageData? Img_tr { get; set; }

	/// <summary>
	/// Bottom left image
	/// </summary>
	public ILasalImageData? Img_bl { get; set; }

	/// <summary>
	/// Bottom right image
	/// </summary>
	public ILasalImageData? Img_br { get; set; }

	/// <summary>
	/// Left side image, border
	/// </summary>
	public ILasalImageData? Img_l { get; set; }

	/// <summary>
	/// Right side image, border
	/// </summary>
	public ILasalImageData? Img_r { get; set; }

	/// <summary>
	/// Top side image, border
	/// </summary>
	public ILasalImageData? Img_t { get; set; }

	/// <summary>
	/// Bottom side image, border
	/// </summary>
	public ILasalImageData? Img_b { get; set; }

	/// <summary>
	/// Background picture, f.e. gradient images
	/// </summary>
	public ILasalImageData? Img_c { get; set; }

	public ILasalImageData? Img_cx { get; set; }

	public LasalFrameWork()
	{
		Img_tl = null;
		Img_tr = null;
		Img_bl = null;
		Img_br = null;
		Img_l = null;
		Img_r = null;
		Img_t = null;
		Img_b = null;
		Img_c = null;
		Img_cx = null;
	}

	/// <summary>
	/// Returns the larger of the image width and the current value. No image leaves the value
	/// unchanged.
	/// </summary>
	private uint DoX(ILasalImageData? img, uint xx)
	{
		if (img != null && img.Width > xx)
		{
			return (uint)img.Width;
		}
		return xx;
	}

	private uint DoY(ILasalImageData? img, uint yy)
	{
		if (img != null && img.Height > yy)
		{
			return (uint)img.Height;
		}
		return yy;
	}

	/// <summary>
	/// Calc minwidth und minheight for subviewer
	/// </summary>
	public void GetMinWidthHeight(out uint xx, out uint yy)
	{
		uint i1 = DoX(Img_tl, 1);
		i1 = DoX(Img_l, i1);
		i1 = DoX(Img_bl, i1);
		uint i2 = DoX(Img_tr, 0);
		i2 = DoX(Img_r, i2);
		i2 = DoX(Img_br, i2);
		uint i3 = DoY(Img_tl, 1);
		i3 = DoY(Img_t, i3);
		i3 = DoY(Img_tr, i3);
		uint i4 = DoY(Img_bl, 0);
		i4 = DoY(Img_b, i4);
		i4 = DoY(Img_br, i4);
		xx = i1 + i2;
		yy = i3 + i4;
	}
}
