/*
 * Fixed Guid values for catalog filter options. VPBaseCatalogItem.AcceptCatalogItemFilterOption
 * accepts an item when the option's FilterId array contains the item's Id, so these values are
 * meant to be placed in such an array and matched against catalog item Ids. Each value is parsed
 * once, in the static initializer, the first time the class is touched.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement.Catalogmanagement.CatalogFilters
{
    /// <summary>
    /// Constantly object's id for catalog item filter option. 
    /// </summary>
    public static class VPCatalogItemFilterIds
    {
        public static Guid Filter100 = Guid.Parse("17f33863-a37e-434e-8f41-6e814c6be5a9");
        public static Guid Filter200 = Guid.Parse("948a5b7f-47a0-4474-9a6e-90aaa6826e72");
        public static Guid Filter300 = Guid.Parse("d7a9ffcc-59c4-4ed8-819c-08031f6fb9c0");
        /// <summary>
        /// Guid.Parse ignores hex letter case, so the upper-case and lower-case spellings in this
        /// list produce ordinary Guid values that compare by value with a catalog item's Id.
        /// </summary>
        public static Guid FilterMicro = Guid.Parse("0E8B4A97-D367-434B-BF3C-64B473DE152E");
        public static Guid FilterSLIO = Guid.Parse("fd5af844-ade1-4650-8967-a6f97d720c63");
        public static Guid FilterSLIOC = Guid.Parse("E044653F-7DA5-4833-AF7D-9763A34FCEFA");
        public static Guid FilterSLIOEC = Guid.Parse("67626548-6F5E-4C83-B452-0834F164EEB5");
        public static Guid FilterPanel = Guid.Parse("8fd0a45b-127d-42d1-b428-1857397c3ed0");
        public static Guid FilterProfibus = Guid.Parse("5ed2c547-1326-4ff1-b05d-07baec16a726");
        public static Guid FilterEthercat = Guid.Parse("cfdb4b09-2b8d-4fca-b6a1-2808e28ad437");
        public static Guid FilterProfinet = Guid.Parse("B93FB4A2-04D1-4CFD-9878-88DCA622E2DF");
        public static Guid FilterDrives = Guid.Parse("B771D8EC-34B2-4A07-869F-A5180690B92C");

        /// <summary>
        /// Any value here must stay identical to the Id of the catalog items it is meant to select.
        /// Changing one character means no item matches any more.
        /// </summary>
        public static Guid FilterInverterX1000Profibus = Guid.Parse("92F13F01-3BE5-41C6-90D0-347DB0610B95");
        public static Guid FilterInverterX1000V101Profinet = Guid.Parse("7A39F71B-C98B-4894-9DDA-DB9FB96E71CC");
        public static Guid FilterInverterX1000V102Profinet = Guid.Parse("0FA7061F-420A-4C37-A52F-63EBF4CA13CB");

        public static Guid FilterInverterSigma5Profibus = Guid.Parse("8F73F999-7B74-4C86-9DC3-56452E1B5DA4");
        public static Guid FilterInverterSigma5Profinet = Guid.Parse("92B905E8-9E95-49FF-B4D6-27E7F2D59406");

        public static Guid FilterSigma7Profinet = Guid.Parse("48F62715-2885-4695-BF1F-BE29EBC09944");
        public static Guid FilterSigma7DoubleAxisEtherCAT = Guid.Parse("AB7F0CB5-5DC5-4A96-8FFF-487BF615C88C");
        public static Guid FilterSigma5MdEtherCAT = Guid.Parse("FF9E359A-DBF9-4FE4-9A40-C540ABDE3606");
    }
}
