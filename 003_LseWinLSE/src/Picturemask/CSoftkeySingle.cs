/*
 * A softkey button: Create reads its settings from a project file, and ElementStatic places it in
 * the softkey row according to its number. When SoftkeyService.IsKmMode is set, the button's
 * describing image index and its press action come from that service instead of the stored
 * settings. A softkey whose valid flag was read as false produces no control. DeepCopy duplicates
 * the numbers and the valid flag on top of the base class copy.
 */
namespace LseWin.LSE.Picturemask
{
  internal class CSoftkeySingle : CPicButton
  {
    /// <summary>
    /// Read from the file; while it is false, ElementStatic returns null.
    /// </summary>
    private bool valid;
    private uint softkeynumber;
    private uint floornumber;
    private uint picturenumber;

    public CSoftkeySingle(uint softno, uint floorno, uint picno, LseWin.LSE.Project.ILasalProject main) 
      :base(main)
    {
      this.valid = false;
      this.softkeynumber = softno;
      this.floornumber = floorno;
      this.picturenumber = picno;
    }

    private CSoftkeySingle(CSoftkeySingle src)
      : base(src)
    {
      this.valid = src.valid;
      this.softkeynumber = src.softkeynumber;
      this.floornumber = src.floornumber;
      this.picturenumber = src.picturenumber;
    }

    public CSoftkeySingle DeepCopy()
    {
      return new CSoftkeySingle(this);
    }

    /// <summary>
    /// Returns null when reading fails or leaves the file in an error state, so a caller gets
    /// either a fully read softkey or nothing.
    /// </summary>
    public static CSoftkeySingle Create(uint softno, uint floorno, uint picno, LseWin.LSE.Miscellaneous.LseFile file, LseWin.LSE.Project.ILasalProject main)
    {
      CSoftkeySingle cSoftkeySingle = new CSoftkeySingle(softno, floorno, picno, main);
      if (cSoftkeySingle.Read(file) && file.GetState()) {
        return cSoftkeySingle;
      }
      return null;
    }

    /// <summary>
    /// Fields are read strictly in the file's order, so moving, adding or dropping a read shifts
    /// every later field. The five colour schemes get their RGB parts and their scheme links in two
    /// different orders, and each order must stay as it is.
    /// </summary>
    private bool Read(LseWin.LSE.Miscellaneous.LseFile file)
    {
      if (file.GetState())
      {
        LseWin.LSE.Properties.ColorSchemeLinkM scheme1 = new LseWin.LSE.Properties.ColorSchemeLinkM();
        LseWin.LSE.Properties.ColorSchemeLinkM background = new LseWin.LSE.Properties.ColorSchemeLinkM();
        LseWin.LSE.Properties.ColorSchemeLinkM scheme3 = new LseWin.LSE.Properties.ColorSchemeLinkM();
        LseWin.LSE.Properties.ColorSchemeLinkM scheme4 = new LseWin.LSE.Properties.ColorSchemeLinkM();
        LseWin.LSE.Properties.ColorSchemeLinkM scheme5 = new LseWin.LSE.Properties.ColorSchemeLinkM();
        this.Attrib = LseWin.LSE.Properties.LseAttribute.Create(file);
        background.ReadRGB(file);
        scheme3.ReadRGB(file);
        scheme5.ReadRGB(file);
        scheme4.ReadRGB(file);
        scheme1.ReadRGB(file);
        // These two bytes are skipped, and the first VarLabel below is read and discarded, only to
        // keep the file position in step.
        file.Skip(2U);
        this.trigger_type = (LseWin.LSE.HotKeys.ETriggerType) file.ReadEnum16();
        this.TextReleased = LseWin.LSE.Properties.AnyPara.Create(file);
        // TextPressed starts as a DeepCopy of TextReleased and stays unset when no released text
        // was read.
        if (this.TextReleased != null)
          this.TextPressed = this.TextReleased.DeepCopy();
        this.Chkbit = LseWin.LSE.Properties.ChkBitLinkM.Create(file);
        ushort access;
        file.Read16(out access);
        this.Access = access;
        byte fontscheme;
        file.Read08(out fontscheme);
        this.IndexFontscheme = fontscheme;
        this.Gfunct = LseWin.LSE.Properties.LseFunctPosNeg.Create(file);
        byte frametype;
        file.Read08(out frametype);
        this.FrameType = frametype;
        LseWin.LSE.Properties.ButtonImages buttonImages = LseWin.LSE.Properties.ButtonImages.Create(file);
        LseWin.LSE.Properties.VarLabel.Create(file);
        this.server = LseWin.LSE.Properties.VarLabel.Create(file);
        this.Statescheme = LseWin.LSE.Properties.StateSchemeLinkM.Create(file);
        file.ReadBool08(out this.valid);
        scheme3.ReadSchemeLink(file);
        background.ReadSchemeLink(file);
        scheme4.ReadSchemeLink(file);
        scheme5.ReadSchemeLink(file);
        scheme1.ReadSchemeLink(file);
        this.ColorText = scheme1;
        this.ColorBackground = background;
        this.ColorHatch = scheme3;
        this.ColorFrameTopLeft = scheme4;
        this.ColorFrameBottomRight = scheme5;
        byte alignment;
        file.Read08(out alignment);
        if (buttonImages != null)
          buttonImages.SetAlignment(alignment);
        // From compiler version 55 the file carries the momentary/stationary settings, and from 57
        // the bubble text; older files leave these members untouched.
        if (file.CompilerVersion >= 55U)
        {
          bool momentary;
          double setvalue;
          double resetvalue;
          file.ReadMomentaryStationary(out momentary, out setvalue, out resetvalue);
          this.ActMomentary = momentary;
          this.SetValue = setvalue;
          this.ResetValue = resetvalue;
        }
        if (file.CompilerVersion >= 57U)
          this.NewBubbleText = LseWin.LSE.Properties.AnyPara.Create(file);
        this.Images = buttonImages;
        return file.GetState();
      }
      return false;
    }

    public override LseWin.LSE.ILasalUI.ILasalUIControl ElementStatic(int xoff, int yoff, double dx, double dy, LseWin.LSE.ILasalUI.ILasalUIHost parenthost)
    {
      if (!this.valid)
        return null;
      // The softkey takes one cell of the softkey row: with a width of 80, softkey 2 spans X
      // 160-239, and Y runs from 0 to height-1.
      this.Room.X1 = (int) this.softkeynumber * this.Project.SetUpList.Softkey.Width;
      this.Room.X2 = this.Room.X1 + (this.Project.SetUpList.Softkey.Width - 1);
      this.Room.Y1 = 0;
      this.Room.Y2 = this.Project.SetUpList.Softkey.Height - 1;
      // The service maps picture, floor, softkey and the current index to a describing image
      // index, which replaces the stored one before the base class builds the control.
      if (this.Project.SoftkeyService.IsKmMode && this.Images != null)
      {
        ILasalSoftkeyService softkeyService = this.Project.SoftkeyService;
        uint picno = this.picturenumber;
        uint floorno = this.floornumber;
        uint softkeynumber = this.softkeynumber;
        ushort indexImageDescribe = this.Images.IndexImageDescribe;
        uint describingImageNumber = softkeyService.GetDescribingImageNumber(picno, floorno, softkeynumber, (uint) indexImageDescribe);
        this.Images.IndexImageDescribe = (ushort) describingImageNumber;
      }
      LseWin.LSE.ILasalUI.ILasalUIControl lasalUiControl = base.ElementStatic(xoff, yoff, dx, dy, parenthost);
      if (this.button != null)
        this.button.InvisibleWhenInactive = true;
      return lasalUiControl;
    }

    public override bool ElementDynamic(bool changed)
    {
      return base.ElementDynamic(changed);
    }

    public override void PerformFunctionButton(bool press, LseWin.LSE.HotKeys.ETriggerType trigger)
    {
      // On a press in this mode the service picks the next picture; unless it answers
      // uint.MaxValue, a ChangePicture line is queued on the function stack and the base handling
      // is skipped.
      if (this.Project.SoftkeyService.IsKmMode && press)
      {
        bool direction = false;
        uint nextPictureNumber = this.Project.SoftkeyService.GetNextPictureNumber(ref direction, this.Gfunct, press);
        if (nextPictureNumber != uint.MaxValue)
        {
          LseWin.LSE.Functions.LasalFunction function = new LseWin.LSE.Functions.LasalFunction();
          // The picture number is split into its low and high 16 bits as the two operands, so
          // 0x00030005 gives 5 and 3.
          LseWin.LSE.Functions.LasalFunctionLine line = new LseWin.LSE.Functions.LasalFunctionLine(LseWin.LSE.Functions.Command.ChangePicture, (double) (nextPictureNumber & ushort.MaxValue), (double) (nextPictureNumber >> 16 & ushort.MaxValue));
          function.Add(line);
          LseWin.LSE.Functions.LasalFunctionRepeater functionRepeater = new LseWin.LSE.Functions.LasalFunctionRepeater(trigger, new LseWin.LSE.Properties.LseFunct(function), this.Picture);
          this.Project.FunctionStack.Add(functionRepeater);
          return;
        }
      }
      base.PerformFunctionButton(press, trigger);
    }

    public void OnCreated()
    {
    }

    public void OnInitialized()
    {
    }

    /// <summary>
    /// A change refreshes the dynamic state through ElementDynamic(false), and OnEnd below calls
    /// ElementEnd.
    /// </summary>
    public void OnChanged()
    {
      this.ElementDynamic(false);
    }

    public void OnEnd()
    {
      this.ElementEnd();
    }
  }
}
