/*
 * Declares a message with a type, a DateTime and a change count, whose text and image come from
 * methods that take the ILasalProject.
 */
using System;
using System.Windows.Media;
using LseWin.LSE.Project;

namespace LseWin.LSE.Messages
{
  public interface ILasalMessageBase
  {
    uint ChangeCount { get; }
    LasalMessageType Type { get; }
    DateTime DateTime { get; }
    string GetText(ILasalProject main);
    ImageSource GetImage(ILasalProject main);
  }
}
