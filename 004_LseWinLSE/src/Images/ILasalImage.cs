/*
 * Declares a list member that exposes a read-only WPF ImageSource.
 */
using System.Windows.Media;

namespace LseWin.LSE.Images
{
  public interface ILasalImage : IListMember
  {
    ImageSource Source { get; }
  }
}
