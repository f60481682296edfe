// Stand-in (ActiproSoftware shared library), written from its callers in this project.
namespace ActiproSoftware.Products {
	/// <summary>Describes a product assembly: its product and the licence it runs under.</summary>
	public abstract class AssemblyInfo {
		public abstract AssemblyLicenseType LicenseType { get; }
		public abstract AssemblyPlatform Platform { get; }
		public abstract string ProductCode { get; }
		public abstract int ProductId { get; }
	}
}
