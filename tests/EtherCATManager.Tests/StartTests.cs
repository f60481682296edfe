namespace EtherCATManager.Tests
{
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using EcCore;
    using EcEniEngine;

    using Pelnolia.Fieldbus.VPEtherCAT.Model;
    using Pelnolia.VPSystem.VPManagement;
    using Pelnolia.VPSystem.VPManagement.Language;

    using Xunit;

    public class StartTests
    {
        [Fact]
        public void ShippedFiles_GiveTheStartBothLanguagesAndAMasterUnitForEachPlcType()
        {
            // PreInitializeModel picks English and, for a German project, German by Single from
            // VPLanguageManager's list, which it reads from this file as below (the manager itself
            // raises WPF notifications and does not load under Mono).
            var list = VPFileManager.Instance.LoadXDocument(
                Path.Combine(VPFileManager.Instance.BasePathToLanguageFiles, "Languages.xml"));
            var keys = list.Descendants("languages").Descendants("language")
                .Where(l => !string.IsNullOrWhiteSpace((string)l.Attribute("name")) && !string.IsNullOrWhiteSpace((string)l.Attribute("captionId")))
                .Select(l => int.Parse(l.Attribute("key").Value)).ToList();
            Assert.Single(keys, k => k == VPLanguageManager.LangIdEnglish);
            Assert.Single(keys, k => k == VPLanguageManager.LangIdGerman);

            // The model manager lists the EMI files through the program's data manager and takes
            // the one whose name holds the configuration's MasterEmiName (PLC type + "_EtherCATManager").
            var ioManager = EcEniFile.GlobalIoManager;
            var dataInitialized = VPEthercatInitializer.IsDataInitialize;
            try
            {
                VPEthercatInitializer.InitializeDataManagement();
                var emiManager = new EcEmiManager();
                emiManager.Load();
                foreach (var plcType in new[] { "315", "317", "CPU 015-CEFNR00" })
                {
                    var emi = emiManager.Emis.Single(e => e.Name.Contains(plcType + "_EtherCATManager"));
                    Assert.Equal("EtherCAT Master", emi.MasterGrp["UnitName"].Value);
                    // Only the 317's description gives the master the larger address area.
                    Assert.Equal(plcType == "317", emi.Description.Contains("317"));
                }
            }
            finally
            {
                EcEniFile.GlobalIoManager = ioManager;
                VPEthercatInitializer.IsDataInitialize = dataInitialized;
            }
        }
    }
}
