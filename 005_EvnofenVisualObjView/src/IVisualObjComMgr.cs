/*
 * Contract for managing view instances: CreateNewInstance returns a window handle under a parent
 * and takes pointers for the ID and original size, and the other members address an instance by
 * that ID.
 */
using CSharp = System.Runtime.CompilerServices.IsConst;
using Evnofen.VisualObjects;

namespace Evnofen.VisualObjView
{
    interface IVisualObjComMgr
    {
        unsafe HWND__* CreateNewInstance(HWND__* parent, ATL.g* strObjName, ATL.g* strPathLSE, ATL.g* strPathResource, ATL.g* strPathTemp, IVOConnContr* pCBObj, uint* uiID, uint* uiOrgWidth, uint* uiOrgHeight);

        bool CallOnInitialized(uint uiID);

        bool CallOnEnd(uint uiID);

        void RefListCallBack(uint uiID, uint varno, uint value);

        void ChangeClientSize(uint uiID, uint uiWidth, uint uiHeight);

        bool RemoveInstance(uint uiID);

        /// <summary>
        /// dataToLC2 is passed by ref, so the callee can replace the array.
        /// </summary>
        bool CallCmdInterface(uint uiID, uint uiCmdID, byte[] dataToLSE, ref byte[] dataToLC2);

        void CallCmdAll(uint uiCmdID);
    }
}
