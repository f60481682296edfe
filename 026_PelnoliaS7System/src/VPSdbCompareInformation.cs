using System.Text;

namespace Pelnolia.S7System {
	/// <summary>
	/// The class contains the compare result between two data blocks.
	/// </summary>
	public class VPSdbCompareInformation {
		/// <summary>
		/// Gets or sets a value indicating whether the file size is different.
		/// </summary>
		/// <value> <c>true</c> if the file size is different; otherwise, <c>false</c>. </value>
		public bool IsFileSizeDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is code time stamp different.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is code time stamp different; otherwise, <c>false</c>.
		/// </value>
		public bool IsCodeTimeStampDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is header time stamp different.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is header time stamp different; otherwise, <c>false</c>.
		/// </value>
		public bool IsHeaderTimeStampDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is parameter size different.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is parameter size different; otherwise, <c>false</c>.
		/// </value>
		public bool IsParameterSizeDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is component info size different.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is component info size different; otherwise, <c>false</c>.
		/// </value>
		public bool IsComponentInfoSizeDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is parameter data different.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is parameter data different; otherwise, <c>false</c>.
		/// </value>
		public bool IsParameterDataDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is parameter binary different.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is parameter binary different; otherwise, <c>false</c>.
		/// </value>
		public bool IsParameterBinaryDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is component data different.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is component data different; otherwise, <c>false</c>.
		/// </value>
		public bool IsComponentDataDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is trail data different.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is trail data different; otherwise, <c>false</c>.
		/// </value>
		public bool IsTrailDataDifferent { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is header different.
		/// </summary>
		/// <value> <c>true</c> if this instance is header different; otherwise, <c>false</c>. </value>
		public bool IsHeaderDifferent { get; set; }

		/// <summary>
		/// Gets or sets the component informations.
		/// </summary>
		/// <value> The component informations. </value>
		public StringBuilder ComponentInformations { get; set; }

		/// <summary>
		/// Gets or sets the compare message builder.
		/// </summary>
		/// <value> The compare message builder. </value>
		public StringBuilder CompareMessageBuilder { get; set; }

		/// <summary>
		/// Only the message builder is created; ComponentInformations stays null until a caller
		/// sets it, so readers must check for null.
		/// </summary>
		public VPSdbCompareInformation() {
			CompareMessageBuilder = new StringBuilder();
		}
	}
}
