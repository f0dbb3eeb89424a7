/*
 * Declares a container control that holds child ILasalUIControls through list-style Add, Insert,
 * Remove, RemoveAt, IndexOf and Clear, looks a child up by name, and exposes its background color
 * and WPF Visual.
 */
using System.Windows;
using System.Windows.Media;

namespace LseWin.LSE.ILasalUI
{
  public interface ILasalUIHost : ILasalUIControl
  {
    Color ColorBackground { get; set; }
    void Clear();
    void Add(ILasalUIControl element);
    void Remove(ILasalUIControl element);
    int IndexOf(ILasalUIControl element);
    void RemoveAt(int index);
    void Insert(int index, ILasalUIControl element);
    ILasalUIControl Get(string elementname);
    void LockRemoveTillClear();
    /// <summary>
    /// xy is passed by ref, so the caller's point is changed in place.
    /// </summary>
    void GetAbsolutOffset(ref Point xy);
    Visual GetVisual();
  }
}
