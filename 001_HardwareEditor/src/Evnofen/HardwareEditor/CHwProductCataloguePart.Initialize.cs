using System.Collections.Generic;
using Evnofen.Common;
using Evnofen.Project;
using ATL;

namespace Evnofen.HardwareEditor
{
    public partial class CHwProductCataloguePart
    {
        /// <summary>
        /// Fills the toolbox from the project's device catalogue. First m_arDevices learns every
        /// bus type that has at least one device type, then one category part per catalogue
        /// category goes into the parent's ContainerItems, in catalogue order, holding those of
        /// its bus types that have device types. The products are made only when a category is
        /// expanded (CHwProductCategoryPart.Initialize).
        /// </summary>
        private unsafe void Initialize()
        {
            if(this.m_pProject == null || this.m_pParentWnd == null)
            {
                return;
            }
            IProject* pProject = this.m_pProject;
            int categoryCount = pProject->GetCatalogueCategoryCount();

            this.m_arDevices = new Dictionary<string, bool>();
            for(int category = 0; category < categoryCount; category = category + 1)
            {
                int busTypeCount = pProject->GetCatalogueBusTypeCount(category);
                for(int busType = 0; busType < busTypeCount; busType = busType + 1)
                {
                    CKey* keyBusType = pProject->GetCatalogueBusType(category, busType);
                    if(keyBusType != null && pProject->GetDeviceTypeEntryCount(keyBusType) > 0)
                    {
                        this.m_arDevices[new string(Module1.ComStringToChars((ComStringBuffer*)keyBusType))] = true;
                    }
                }
            }

            for(int category = 0; category < categoryCount; category = category + 1)
            {
                CKey* keyCategory = pProject->GetCatalogueCategory(category);
                if(keyCategory == null)
                {
                    continue;
                }
                CHwProductCategoryPart categoryPart = new CHwProductCategoryPart(pProject, keyCategory);
                // Added first, so the part is disposed with the toolbox's items even when a bus
                // type key below cannot be read.
                this.m_pParentWnd.ContainerItems.Add(categoryPart);
                int busTypeCount = pProject->GetCatalogueBusTypeCount(category);
                for(int busType = 0; busType < busTypeCount; busType = busType + 1)
                {
                    CKey* keyBusType = pProject->GetCatalogueBusType(category, busType);
                    if(keyBusType != null && this.HasDeviceTypeEntrys(keyBusType))
                    {
                        categoryPart.AddBusTypeKey(keyBusType);
                    }
                }
            }
        }
    }
}
