using Evnofen.Common;
using Evnofen.Project;
using ATL;

namespace Evnofen.HardwareEditor
{
    public partial class CHwProductCategoryPart
    {
        /// <summary>
        /// Fills CategoryItems with one product part per device type entry of each bus type key,
        /// in the order the keys were added (a key added twice lists its products twice). Each
        /// product owns the entry the project makes for it and shows the device's description and
        /// image; the entry's PLC flag makes it a PLC product.
        /// </summary>
        private unsafe void Initialize()
        {
            if(this.m_pProject == null)
            {
                return;
            }
            IProject* pProject = this.m_pProject;
            foreach(string busType in this.m_vBusTypeKeys)
            {
                CKey keyBusType;
                Module1.InitAtlValue((AtlValue*)&keyBusType, busType);
                try
                {
                    int count = pProject->GetDeviceTypeEntryCount(&keyBusType);
                    for(int index = 0; index < count; index = index + 1)
                    {
                        SHWDeviceTypeEntry* pEntry = pProject->CreateDeviceTypeEntry(&keyBusType, index);
                        if(pEntry == null)
                        {
                            continue;
                        }
                        // The product takes the entry over (and frees it if its constructor fails).
                        CHwProductPart product = new CHwProductPart(pEntry, pEntry->m_bIsPlc != 0);
                        base.CategoryItems.Add(product);
                        AtlValue* description = pProject->GetDeviceDescription(pEntry);
                        if(description != null)
                        {
                            product.SetDescription(description);
                        }
                        // AbsImgPath resolves the path to a full one and refuses an empty path.
                        AtlValue* imgPath = pProject->GetDeviceImgPath(pEntry);
                        if(imgPath != null && !Module1.IsStringEmpty((ComStringBuffer*)imgPath))
                        {
                            product.SetAbsImgPath(imgPath);
                        }
                    }
                }
                finally
                {
                    Module1.DestroyAtlValue((AtlValue*)&keyBusType);
                }
            }
        }
    }
}
