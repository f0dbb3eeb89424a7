/*
 * Message whose text is the base message text followed by one space and a stored extra string.
 */
using LseWin.LSE.Project;

namespace LseWin.LSE.Messages
{
    public class LasalMessageMiscellaneous : LasalMessageBase
    {
        private string text;

        public LasalMessageMiscellaneous(string txt, LasalMessageType typ)
            : base(typ)
        {
            text = txt;
        }

        public override string GetText(ILasalProject main)
        {
            // With a base text of "A" and a stored text of "B", this returns "A B".
            return base.GetText(main) + " " + text;
        }
    }
}
