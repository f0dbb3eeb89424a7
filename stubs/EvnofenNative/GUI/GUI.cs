// Stand-ins for the IDE's native GUI types (Evnofen.GUI): the open-editor command (its
// ICmdImpl part, 12 bytes), the IDE's extended tooltip control (a 1196-byte block; the stand-in
// keeps the shown text and state, it draws nothing), and the view ids of IHardwareEditorView.

using System.Runtime.InteropServices;

namespace Evnofen.GUI
{
    [StructLayout(LayoutKind.Sequential, Size = 12)]
    public partial struct CCmdOpenHardwareEditor { }

    /// <summary>The IDE's tooltip window (CExToolTipCtrl); 1196 bytes natively.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 1196)]
    public unsafe partial struct CExToolTipCtrl
    {
        [FieldOffset(0)] public int m_bCreated;
        [FieldOffset(4)] public int m_nMode;
        [FieldOffset(8)] public int m_bVisible;
        [FieldOffset(12)] public int m_bAutoPosition;
        [FieldOffset(16)] public int m_bBalloon;
        [FieldOffset(20)] public int m_bTopMost;
        [FieldOffset(24)] public CPoint m_ptPosition;
        [FieldOffset(32)] public sbyte* m_pszText;
    }

    public partial struct IHardwareEditorView
    {
        public enum eHardwareEditorView
        {
            eHwEditor = 0,
            ePropertyView = 1,
        }
    }
}
