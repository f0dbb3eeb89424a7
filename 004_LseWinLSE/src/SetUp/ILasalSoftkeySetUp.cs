/*
 * Holds softkey settings: byte size and number, plus horizontal and touch-editor flags.
 */
namespace LseWin.LSE.SetUp
{
    public interface ILasalSoftkeySetUp
    {
        byte Height { get; set; }

        bool Horizontal { get; set; }

        byte No { get; set; }

        bool UseTouchEditor { get; set; }

        byte Width { get; set; }
    }
}
