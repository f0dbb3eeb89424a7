/*
 * Exposes a settable start picture number and a target notice text.
 */
using System.Windows;
using LseWin.LSE.Properties;
using LseWin.LSE.Variables;



namespace LseWin.LSE.SetUp
{
    public interface ILasalSetUpService
    {
        uint StartPictureNo { get; set; }

        string TargetNotice { get; set; }
    }
}
