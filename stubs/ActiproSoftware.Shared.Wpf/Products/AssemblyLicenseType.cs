// Stand-in (ActiproSoftware shared library), written from its callers in this project.
namespace ActiproSoftware.Products {
	public enum AssemblyLicenseType { Unlicensed, Trial, Licensed }
}
