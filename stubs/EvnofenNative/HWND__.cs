// Stand-in for the Win32 window handle type HWND__ (windef.h) that the IDE's native side passes to
// 005 (Evnofen.VisualObjView). Only pointers to it are used: an HWND__* is the window handle value.

public partial struct HWND__
{
}
