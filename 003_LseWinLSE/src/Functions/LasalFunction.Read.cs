using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;

namespace LseWin.LSE.Functions
{
    partial class LasalFunction
    {
        /// <summary>
        /// One function line: a 16-bit opcode numbered as Command, a 16-bit operand count, then
        /// one VarLabel per operand (an empty label stays a null slot). With no operands the array
        /// is empty.
        /// </summary>
        public bool Read(out Command command, out IVarLabel[] operand, LseFile file)
        {
            ushort opcode, count;
            command = Command.CMD_NOP;
            operand = null;
            if (file.Read16(out opcode) && file.Read16(out count))
            {
                IVarLabel[] op = new IVarLabel[count];
                for (ushort i = 0; i < count; i++)
                {
                    op[i] = VarLabel.Create(file);
                }
                if (file.GetState())
                {
                    command = (Command)opcode;
                    operand = op;
                    return true;
                }
            }
            return false;
        }
    }
}
