using LseWin.LSE.Picture;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Project
{
  /// <summary>
  /// Project-level navigation for screens, windows, softkey floors and touch editors, plus lookup
  /// in the project entry list.
  /// </summary>
  public interface ILasalProjectService
  {
    /// <summary>
    /// Project crc value
    /// </summary>
    uint LseProjectCrc
    {
      get;
    }

    /// <summary>
    /// Get the actual Project-Entry Entry. 'No' is the consecutive index of the Project-Entry-List that can be get with ILasalProjectEntryList.GetAmount(). 'No' can be ascending or descending.
    /// </summary>
    /// <param name="no">Number of entry in project entry list</param>
    /// <returns></returns>
    ILasalProjectEntry GetProjectEntry(int no);

    /// <summary>
    /// Looks up an entry by its reference instead of by list position.
    /// </summary>
    ILasalProjectEntry GetProjectEntry(IAnyThing ima);

    /// <summary>
    /// Same lookup, given only the list kind.
    /// </summary>
    ILasalProjectEntry GetProjectEntry(AnyThingIma ima);

    /// <summary>
    /// Count of entries; valid indices for GetProjectEntry(int) lie from 0 up to this value minus
    /// one.
    /// </summary>
    int GetProjectEntryAmount();

    /// <summary>
    /// Number of the screen now shown; the same query exists on ILasalProject.
    /// </summary>
    uint GetActualScreenNumber();

    /// <summary>
    /// Call a new screen.
    /// </summary>
    /// <param name="number"></param>
    /// <param name="softkeyfloor"></param>
    /// <returns></returns>
    bool CallScreen(uint number, uint softkeyfloor);

    /// <summary>
    /// Call a new separate window with event handlers.
    /// </summary>
    /// <param name="number"></param>
    /// <param name="softkeyfloor"></param>
    /// <param name="eventOnCreated"></param>
    /// <param name="eventOnInitialized"></param>
    /// <param name="EventOnChanged"></param>
    /// <param name="EventOnEnd"></param>
    /// <returns></returns>
    bool CallWindow(uint number, uint softkeyfloor, OnProjectDelegate eventOnCreated, OnProjectDelegate eventOnInitialized, OnProjectDelegate EventOnChanged, OnProjectDelegate EventOnEnd);

    /// <summary>
    /// Call a new separate window.
    /// </summary>
    /// <param name="number"></param>
    /// <param name="softkeyfloor"></param>
    /// <returns></returns>
    bool CallWindow(uint number, uint softkeyfloor);

    /// <summary>
    /// Takes a signed floor number although GetActualSoftkeyFloor returns it unsigned, so callers
    /// must convert between the two.
    /// </summary>
    void SetActualSoftkeyFloor(int floorno);

    uint GetActualSoftkeyFloor();

    /// <summary>
    /// Opens a toucheditor
    /// </summary>
    /// <param name="varno"></param>
    /// <param name="ttype"></param>
    /// <param name="eventOnCreated"></param>
    /// <param name="eventOnInitialized"></param>
    /// <param name="eventOnChanged"></param>
    /// <param name="eventOnEnd"></param>
    /// <returns></returns>
    bool OpenTouchEditor(uint varno, TouchEditorType ttype, OnProjectDelegate eventOnCreated, OnProjectDelegate eventOnInitialized, OnProjectDelegate eventOnChanged, OnProjectDelegate eventOnEnd);

    /// <summary>
    /// Opens a toucheditor without installed event handlers
    /// </summary>
    /// <param name="varno"></param>
    /// <param name="ttype"></param>
    /// <returns></returns>
    bool OpenTouchEditor(uint varno, TouchEditorType ttype);

    /// <summary>
    /// Overload call on a picture; loader is the variable that selects the content and summary is
    /// passed on unchanged.
    /// </summary>
    bool FunctionOverload(IVarLabel loader, uint summary, ILasalPicture picwin);

    /// <summary>
    /// Object variant of the overload; soll and loader are both variable labels.
    /// </summary>
    bool FunctionOverloadObject(IVarLabel soll, IVarLabel loader, ILasalPicture picwin);
  }
}
