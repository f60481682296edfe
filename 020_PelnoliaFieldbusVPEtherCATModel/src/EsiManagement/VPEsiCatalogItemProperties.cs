/*
 * Builds a table of display properties for an ESI catalog entry, either for a slave device alone
 * or for a module of that slave. Both overloads start every value at one text fetched from the
 * language manager. Each value is then read in its own try block, so an exception while reading
 * one value (a null row, for instance) leaves only that value at the fallback text. The keys are
 * also language-manager texts, added in one fixed order, and the file entry keeps only the
 * file-name part of the path.
 */
using EcCore;
using System;

namespace Pelnolia.Fieldbus.VPEtherCAT.Model.EsiManagement
{
    using System.Collections.Generic;
    using System.IO;
    using static Pelnolia.Fieldbus.VPEtherCAT.Languages.VPFieldbusEtherCATLanguageManager;

    /// <summary>
    /// Provides methods to retrieve properties from EtherCAT esi items
    /// </summary>
    public static class VPEsiCatalogItemProperties
    {
        /// <summary>
        /// With a null esiSlave every value stays at the fallback text. Otherwise name and
        /// description come from the slave, and revision, vendor data and file come from its device
        /// row.
        /// </summary>
        public static Dictionary<string, string> GetEsiCatalogItemProperties(VPEsiSlave esiSlave)
        {
            var properties = new Dictionary<string, string>();
            // Fallback text shared by all five values. It is also what Path.GetFileName receives
            // when no file name could be read.
            var stringIfZero = Instance.GetText(61750001);

            var revision = stringIfZero;
            var name = stringIfZero;
            var description = stringIfZero;
            var path = stringIfZero;
            var fileName = stringIfZero;

            try //revision 
            {
                revision = esiSlave != null && esiSlave.DeviceRow.FileRow != null ? esiSlave.DeviceRow.FileRow.FileVersion.ToString() : stringIfZero;
            }
            catch (Exception) { }

            try //name
            {
                name = esiSlave != null && !string.IsNullOrEmpty(esiSlave.Name) ? esiSlave.Name : stringIfZero;
            }
            catch (Exception) { }
            try //description
            {
                description = esiSlave != null && !string.IsNullOrEmpty(esiSlave.Description) ? esiSlave.Description : stringIfZero;
            }
            catch (Exception) { }

            try //vendor name
            {
                // If this block throws, path stays at the fallback text, and the next block may
                // still replace it.
                path = esiSlave != null && !string.IsNullOrEmpty(esiSlave.DeviceRow.VendorRow.VendorName) ? esiSlave.DeviceRow.VendorRow.VendorName : stringIfZero;
            }
            catch (Exception) { }

            try //vendor url
            {
                // Runs after the vendor-name block and assigns the same variable. Whenever it
                // completes, path ends up holding DeviceRow.Url. If it throws, path keeps whatever
                // the block above set.
                path = esiSlave != null && !string.IsNullOrEmpty(esiSlave.DeviceRow.VendorRow.VendorName) ? esiSlave.DeviceRow.Url : stringIfZero;
            }
            catch (Exception) { }

            try //XML path
            {
                fileName = esiSlave != null && esiSlave.DeviceRow.FileRow != null && !string.IsNullOrEmpty(esiSlave.DeviceRow.FileRow.FileName) ? esiSlave.DeviceRow.FileRow.FileName : stringIfZero;
            }
            catch (Exception) { }

            // Dictionary.Add throws ArgumentException on a duplicate key, so the five texts must
            // differ. These Add calls sit outside any try block.
            properties.Add(Instance.GetText(61750002), name);
            properties.Add(Instance.GetText(61750005), path);
            properties.Add(Instance.GetText(61750004), revision);
            properties.Add(Instance.GetText(61750003), description);
            // Only the part after the last directory separator is kept. For example, "esi/Dev.xml"
            // becomes "Dev.xml".
            properties.Add(Instance.GetText(61750007), Path.GetFileName(fileName));

            return properties;
        }
        /// <summary>
        /// Name and description come from the module, while revision, vendor and file still come
        /// from esiSlave.
        /// </summary>
        public static Dictionary<string, string> GetEsiCatalogItemProperties(EcSlaveCfgMdp.ModuleEntry esiModule, VPEsiSlave esiSlave)
        {
            var properties = new Dictionary<string, string>();
            var stringIfZero = Instance.GetText(61750001);

            var revision = stringIfZero;
            var name = stringIfZero;
            var description = stringIfZero;
            var path = stringIfZero;
            var fileName = stringIfZero;

            try //revision 
            {
                // The guards test esiModule, not esiSlave. With a null esiSlave and a non-null
                // module, this and the vendor and file blocks throw, the exception is swallowed,
                // and those values keep the fallback text.
                revision = esiModule != null && esiSlave.DeviceRow.FileRow != null ? esiSlave.DeviceRow.FileRow.FileVersion.ToString() : stringIfZero;
            }
            catch (Exception) { }

            try //name
            {
                name = esiModule != null && !string.IsNullOrEmpty(esiModule.Name) ? esiModule.Name : stringIfZero;
            }
            catch (Exception) { }
            try //description
            {
                description = esiModule != null && !string.IsNullOrEmpty(esiModule.Description) ? esiModule.Description : stringIfZero;
            }
            catch (Exception) { }

            try //vendor name
            {
                path = esiModule != null && !string.IsNullOrEmpty(esiSlave.DeviceRow.VendorRow.VendorName) ? esiSlave.DeviceRow.VendorRow.VendorName : stringIfZero;
            }
            catch (Exception) { }

            try //vendor url
            {
                path = esiModule != null && !string.IsNullOrEmpty(esiSlave.DeviceRow.VendorRow.VendorName) ? esiSlave.DeviceRow.Url : stringIfZero;
            }
            catch (Exception) { }

            try //XML path
            {
                fileName = esiModule != null && esiSlave.DeviceRow.FileRow != null && !string.IsNullOrEmpty(esiSlave.DeviceRow.FileRow.FileName) ? esiSlave.DeviceRow.FileRow.FileName : stringIfZero;
            }
            catch (Exception) { }

            properties.Add(Instance.GetText(61750002), name);
            properties.Add(Instance.GetText(61750005), path);
            properties.Add(Instance.GetText(61750004), revision);
            properties.Add(Instance.GetText(61750003), description);
            properties.Add(Instance.GetText(61750007), Path.GetFileName(fileName));

            return properties;
        }
    }
    
}
