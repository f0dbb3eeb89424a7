/*
 * Adapts a native callback table to the managed connection interface the hosted control uses. Each
 * call passes the table pointer as its first argument, and a nonzero native result becomes true.
 */
using System;
using LseLC2;
using Evnofen.VisualObjects;

namespace Evnofen.VisualObjView
{
    /// <summary>
    /// The host's connection as a hosted control sees it: each call goes through the IDE's callback
    /// table, with byte arrays as pointer and length, strings as UTF-16 and BOOL as int.
    /// </summary>
    internal unsafe class CVisualObjConnection : IConnectionLC2
    {
        /// <summary>
        /// Set once in the constructor; CreateNewInstance builds a connection only for a non-null
        /// pointer.
        /// </summary>
        readonly IVOConnContr* m_pCBObj;

        public CVisualObjConnection(IVOConnContr* pCBObj)
        {
            m_pCBObj = pCBObj;
        }

        public uint GetVarInfo(byte[] varname)
        {
            // Pinning a null array gives a null pointer, which is sent with length 0.
            fixed (byte* name = varname)
                return m_pCBObj->GetVarInfo(m_pCBObj, name, varname == null ? 0u : (uint)varname.Length);
        }

        public bool AddRefList(uint varno, uint lasalid, uint reftime)
        {
            return m_pCBObj->AddRefList(m_pCBObj, varno, lasalid, reftime) != 0;
        }

        public bool ClearRefList()
        {
            return m_pCBObj->ClearRefList(m_pCBObj) != 0;
        }

        public bool StartRefList()
        {
            return m_pCBObj->StartRefList(m_pCBObj) != 0;
        }

        public bool Execute(out byte[] rx, byte[] tx)
        {
            byte* reply = null;
            uint replyLength = 0;
            bool ok;
            fixed (byte* data = tx)
                ok = m_pCBObj->Execute(m_pCBObj, data, tx == null ? 0u : (uint)tx.Length, &reply, &replyLength) != 0;
            // The reply is copied into a managed array; a null reply pointer gives an empty array
            // whatever length came back.
            rx = new byte[reply == null ? 0 : replyLength];
            for (uint i = 0; i < rx.Length; i++)
                rx[i] = reply[i];
            return ok;
        }

        public bool ServerRead(out uint value, uint lasalid, bool call_read_method)
        {
            // The native result goes into a local because the address of an out parameter cannot
            // be passed directly; value is set after the call, as modified_write is in
            // ServerWrite.
            uint v = 0;
            bool ok = m_pCBObj->ServerRead(m_pCBObj, &v, lasalid, call_read_method ? 1 : 0) != 0;
            value = v;
            return ok;
        }

        public bool ServerWrite(uint value, uint lasalid, out bool modified_write)
        {
            int modified = 0;
            bool ok = m_pCBObj->ServerWrite(m_pCBObj, value, lasalid, &modified) != 0;
            modified_write = modified != 0;
            return ok;
        }

        public bool StringRead(out string text, uint lasalid)
        {
            char* str = null;
            bool ok = m_pCBObj->StringRead(m_pCBObj, &str, lasalid) != 0;
            // Reads the returned characters up to the terminating zero; a null pointer gives null
            // text.
            text = str == null ? null : new string(str);
            return ok;
        }

        public bool StringWrite(string text, uint lasalid, bool unicode)
        {
            // A null string pins to a null pointer.
            fixed (char* str = text)
                return m_pCBObj->StringWrite(m_pCBObj, str, lasalid, unicode ? 1 : 0) != 0;
        }
    }
}
