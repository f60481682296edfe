namespace Pelnolia.VPSystem.VPObjects.VPModuls
{
	using System.Diagnostics.CodeAnalysis;
	using System.Reflection.Emit;
	using System.Windows;

	using Pelnolia.VPSystem.VPTypes.Enumeration.Communication;
	using Pelnolia.VPSystem.VPTypes.Extension;

	/// <summary>
	/// Manage the download informations
	/// </summary>
	public class VPDownloadObject : VPObject, IVPDownloadObject
	{
		/// <summary>
		/// File name the SDB qill saved with
		/// </summary>
		/// <value>File name.</value>
		public string FileName
		{
			// Name under which the SDB is saved.
			get;
			set;
		}

		/// <summary>
		/// SDB Stream
		/// </summary>
		/// <value>Stream in byte[] format.</value>
		public byte[] Stream
		{
			// Raw SDB content sent to or read from the device.
			get;
			set;
		}

		/// <summary>
		/// File type of the SDB (IoData = for downloading of IO data)
		/// </summary>
		/// <value>Stream in byte[] format.</value>
		public EVPFileTypes FileType
		{
			// IoData marks a download of IO data.
			get;
			set;
		}

		/// <summary>
		/// Target for the downloading
		/// </summary>
		/// <value>The upload or the download target.</value>
		public EVPFileLocations FileLocation
		{
			// Chooses where the file is sent or read from.
			get;
			set;
		}

		/// <summary>
		/// Object de wird heruntergeladen.
		/// </summary>
		/// <value>The upload or the download target.</value>
		public object ModelObject
		{
			// Model object that this transfer belongs to.
			get;
			set;
		}

		/// <summary>
		/// Indicates whether complile errors occurred.
		/// </summary>
		/// <value>The HasCompileError.</value>
		public bool HasCompileError 
		{ 
			// Set when compiling produced errors.
			get; 
			set; 
		}

		/// <summary>
		/// Indicates whether a compile is necessary
		/// </summary>
		/// <value>The IsCompileRequired.</value>
		public bool IsCompileRequired 
		{ 
			// Set when a compile has to run before the transfer.
			get; 
			set; 
		}
		
		/// <summary>
		/// the filepath to the download file
		/// </summary>
		/// <value>path.</value>
		public string FilePath
		{
			get;
			set;
		}

		/// <summary>
		/// Used for addtional check the model.
		/// </summary>
		private bool _isDownloadCheck;

		/// <summary>
		/// Gets or sets a value indicating whether Additional checks be required or not if they were not already executed.
		/// </summary>
		/// <value>>The IsDownloadCheck.</value>
		public bool IsDownloadCheck 
		{
			get
			{
				return this._isDownloadCheck;
			}

			set
			{
				this._isDownloadCheck = value;
				// Raises a change notification on every set, even when the value stays the same,
				// so bound WPF views always refresh.
				this.RaisePropertyChanged(p => p.IsDownloadCheck);
			}
		}

		/// <summary>
		/// Updates the SDB.
		/// </summary>
		/// <value>>Updates SDB.</value>
		public bool SdbCheckRequired
		{
			// Starts as true, so an SDB check is required unless a caller turns it off.
			get;
			set;
		} = true;
	}
}
