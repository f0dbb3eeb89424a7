/*
 * Callback that gets the project together with dp and ne by ref, so it can change both.
 */
namespace LseWin.LSE.Project
{
  public interface IUserClass
  {
    void OnCreated(ILasalProject main, ref string dp, ref string ne);
  }
}
