/*
 * Callback signature delivering a byte buffer with start offset, data length, record number and
 * overflow flag.
 */
namespace LseWin.LSE.Communication
{
    public delegate void LasalPlcRecieverDelegate(byte[] data, uint startoffset, uint datalength, uint recordno, bool overflow);
}
