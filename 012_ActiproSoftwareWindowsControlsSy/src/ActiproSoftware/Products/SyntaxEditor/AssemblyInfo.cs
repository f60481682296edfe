using Pelnolia.Controls.SyntaxEditor.Products;

namespace ActiproSoftware.Products.SyntaxEditor {

	/// <summary>
	/// Represents information about this assembly.
	/// </summary>
	public sealed class AssemblyInfo : ActiproSoftware.Products.AssemblyInfo {
		private static AssemblyInfo instance;

		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyInfo"/> class.
		/// </summary>
		private AssemblyInfo() {
		}

		#region Instance
		/// <summary>
		/// Gets the single instance of this class.
		/// </summary>
		/// <value>The single instance of this class.</value>
		public new static AssemblyInfo Instance {
			get {
				if (AssemblyInfo.instance == null) AssemblyInfo.instance = new AssemblyInfo();
				return AssemblyInfo.instance;
			}
		}
		#endregion

		#region LicenseType
		/// <summary>
		/// Gets the license type of the assembly.
		/// </summary>
		/// <value>An <see cref="AssemblyLicenseType"/> value representing the current license type.</value>
		public override AssemblyLicenseType LicenseType {
			get { return AssemblyLicenseType.Unlicensed; }
		}
		#endregion

		#region Platform
		/// <summary>
		/// Gets the <see cref="AssemblyPlatform"/> that the assembly supports.
		/// </summary>
		/// <value>The <see cref="AssemblyPlatform"/> that the assembly supports.</value>
		public override AssemblyPlatform Platform {
			get { return AssemblyPlatform.WPF; }
		}
		#endregion

		#region ProductCode
		/// <summary>
		/// Gets the product code of the assembly.
		/// </summary>
		/// <value>A value containing the product's short name, if there is one defined; otherwise, the product's name.</value>
		public sealed override string ProductCode {
			get { return "SED"; }
		}
		#endregion

		#region ProductId
		/// <summary>
		/// Gets the unique identifier of the assembly's associated product.
		/// </summary>
		/// <value>The unique identifier of the assembly's associated product.</value>
		public sealed override int ProductId {
			get { return 2; }
		}
		#endregion
	}
}
