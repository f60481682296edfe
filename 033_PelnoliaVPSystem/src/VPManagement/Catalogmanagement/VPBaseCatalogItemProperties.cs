/*
 * Holds a catalog item's name, info text, image source and a string dictionary of general
 * properties. VPBaseCatalogItem.CreateCatalogItemProperties returns a fresh instance by default.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.Datamanagement.Interface;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement
{
    public class VPBaseCatalogItemProperties : IVPBaseCatalogItemProperties
    {
        #region Properties

        public string Name { get; set; }

        public Dictionary<string, string> GeneralProperties { get; set; }

        public string InfoText { get; set; }

        public object ImageSource { get; set; }

        #endregion

        #region ctr

        public VPBaseCatalogItemProperties()
        {
            // The dictionary is created here so callers can add entries without a null check. The
            // setter can still replace it.
            GeneralProperties = new Dictionary<string, string>();
        }

        #endregion
    }
}
