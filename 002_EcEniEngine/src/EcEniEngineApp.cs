using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using EcResources.Logger;

namespace EcEniEngine
{
	/// <summary>
	/// Application class of EcEniEngine
	/// </summary>
	public class EcEniEngineApp
	{
		/// <summary>
		/// The notification handler delegate.
		/// </summary>
		/// <param name="code"></param>
		/// <param name="args"></param>
		public delegate void NotificationHandler(EcEniEngineCode code, params object[] args);

		/// <summary>
		/// The EcEniEngineApp notification handler.
		/// </summary>
		internal event NotificationHandler NotificationEvent;

		/// <summary>
		/// Notification of EcEniEngine main class instance.
		/// </summary>
		/// <param name="code">Code of the notification.</param>
		/// <param name="args">Optional arguments.</param>
		public void Notify(EcEniEngineCode code, params object[] args)
		{
			// Nothing is reported when no handler is subscribed.
			if (NotificationEvent != null)
			{
                NotificationEvent(code, args);
			}
		}

		internal EcConfigModulesCache ModulesCache { get; set; }

		/// <summary>
		/// A new list is built on each read, and the list built here is always empty.
		/// </summary>
		static List<Restriction> Restrictions
		{
			get
			{
				var list = new List<Restriction>(); // Disabled
				return list;
			}
		}

		/// <summary>
		/// Default constructor of EcEniEngine
		/// </summary>
		public EcEniEngineApp()
		{
			ModulesCache = new EcConfigModulesCache();
		}

    internal EcConfigDevice CreateDevice()
		{
			return new EcConfigDevice(this);
		}

		/// <summary>
		/// Checks all restrictions for this engine.
		/// </summary>
		/// <returns>Current validation status.</returns>
		public static Restriction.EStatus CheckRestrictions(uint? slaveCount, out object data)
		{
			// The first restriction that returns decides the result. Types that only break let the
			// loop go on to the next entry.
			data = null;
			try
			{
				// With the empty list from Restrictions, the loop body never runs, and EValid is
				// returned.
				foreach (Restriction restriction in Restrictions)
				{
					switch (restriction.Type)
					{
						case Restriction.EType.EMaxSlaveCount:
							{
								// Data must be a boxed int here. Any other type throws, and the
								// catch below turns that into EInvalid.
								int max = (int)restriction.Data;
								// A null slave count skips this check. GetCmdLineVersionInfo
								// relies on this when it passes null.
								if (slaveCount != null && slaveCount > max)
								{
									data = max;
									return Restriction.EStatus.EExpiredMaxSlaveCount;
								}

								break;
							}

						case Restriction.EType.EDate:
							{
								DateTime endDate = (DateTime)restriction.Data;
								// The warning window is the 7 days up to and including the end
								// date. For example, an end date of the 10th gives EValidLess7Days
								// from the 4th through the 10th.
								DateTime startDate = endDate.Subtract(new TimeSpan(7, 0, 0, 0));

								if (DateTime.Today > startDate && DateTime.Today <= endDate)
								{
									return Restriction.EStatus.EValidLess7Days;
								}
								if (DateTime.Today > endDate)
								{
									data = "Eval date expired.";
									return Restriction.EStatus.EExpired;
								}

								data = endDate;
								return Restriction.EStatus.EValidUntil;
							}

						case Restriction.EType.EProcessNames:
							{
								// Removing ".vshost" lets the debugger host process match the
								// plain executable name. The comparison ignores case.
								string curProcessName = Process.GetCurrentProcess().ProcessName.Replace(".vshost", "") + ".exe";
								if (((string)restriction.Data).Split(';').Any(processName => curProcessName.ToLower().Equals(processName.ToLower())))
								{
									break;
								}

								data = "Corrupt installation (1).";
								LogManager.GlobalLogger.LogDebug(String.Format("Corrupt installation: '{0}'", curProcessName));
								return Restriction.EStatus.EInvalid;
							}

						case Restriction.EType.EFileNames:
							{
                                string[] files = Directory.GetFiles(EcDefaultFileIo.GetInstallDir()).ToArray();
								
								// Each entry has the form "name:True" or "name:False". True means
								// the file must exist in the install directory, and False means it
								// must not. Entries that do not have exactly two parts are
								// ignored.
								foreach (string fileNameInfo in ((string)restriction.Data).Split(';'))
								{
									var fileNameParts = fileNameInfo.Split(':');

									if (fileNameParts.Length == 2)
									{
										bool bExists = files.Select(Path.GetFileName).Where(fname => !String.IsNullOrEmpty(fname)).Any(fname => fname.ToLower().Equals(fileNameParts[0].ToLower()));
										if (!bExists && fileNameParts[1].Equals("True"))
										{
											data = "Corrupt installation (2).";
											return Restriction.EStatus.EInvalid;
										}
										if (bExists && fileNameParts[1].Equals("False"))
										{
											data = "Corrupt installation (3).";
											return Restriction.EStatus.EInvalid;
										}
									}
								}

								break;
							}

						case Restriction.EType.EOem:
							{
                                return EcEniEngineOem.CheckOemLicense(slaveCount, restriction.Data, out data);
							}
						case Restriction.EType.EDongle:
						{
							if (Dongle.Instance.IsValid())
							{
								string expirationDateStr = "unlimited";
								var expirationDate = Dongle.Instance.GetExpirationDate();
								if (expirationDate != null)
								{
									expirationDateStr = "Dongle maintenance expires at " + expirationDate.Value.ToString("dd.MM.yyyy");
								}

								// ProductDetails2 is changed only while it still holds the bare
								// "{0}", so this text is added at most once.
								if (Dongle.Instance.GetFeatureMap() > 0 && expirationDate == null && EcResources.EcOemDataManager.Instance["ProductDetails2"].Equals("{0}"))
								{
									EcResources.EcOemDataManager.Instance.Set("ProductDetails2", "{0} (0x" + Dongle.Instance.GetFeatureMap().ToString("X8") + ")");
								}
								else if (Dongle.Instance.GetFeatureMap() > 0 && expirationDate != null && EcResources.EcOemDataManager.Instance["ProductDetails2"].Equals("{0}"))
								{
									EcResources.EcOemDataManager.Instance.Set("ProductDetails2", "{0} (0x" + Dongle.Instance.GetFeatureMap().ToString("X8") + ", " + expirationDateStr + ")");
								}
								else if (Dongle.Instance.GetFeatureMap() == 0 && expirationDate != null && EcResources.EcOemDataManager.Instance["ProductDetails2"].Equals("{0}"))
								{
									EcResources.EcOemDataManager.Instance.Set("ProductDetails2", "{0} (" + expirationDateStr + ")");
								}

								// This global flag is set only on this path, so it keeps its
								// previous value when the dongle is invalid.
								EcEniEngineDefaults.EnableGatewayMasters = Dongle.Instance.IsFeatureSet(Dongle.EFeature.ESupportGatewayMasters);
								return Restriction.EStatus.EValid;
							}
							else
							{
								return Restriction.EStatus.EInvalid;
							}
						}
					}
				}

				return Restriction.EStatus.EValid;
			}
			catch (Exception)
			{
				data = "Corrupt installation (4).";
				return Restriction.EStatus.EInvalid;
			}
		}

		public static string GetProductVersionData(string dataToCompare)
		{
			return EcEniEngineOem.GetProductVersionData(dataToCompare);
		}

		/// <summary>
		/// Gets the application version string of EcInspector.
		/// </summary>
		/// <returns>Version string for cmd line output.</returns>
		public static string GetCmdLineVersionInfo(string productName)
		{
			string productType = "Version";
			string signatureInfo = "";

			object data;
            switch (CheckRestrictions(null, out data))
			{
				case Restriction.EStatus.EExpiredMaxSlaveCount:
					{
						productType = "Eval version";
						break;
					}
                case Restriction.EStatus.EValidOem:
					{
						// EValidOem is expected to carry a string dictionary with
						// EvalMaxSlaveCount, OemCalcKey and OemCalcSignature. A missing key or a
						// value that cannot be parsed throws here.
						var productDetails = (Dictionary<string, string>)data;
						if (uint.Parse(productDetails["EvalMaxSlaveCount"]) > 0)
						{
							productType = "Eval version";
						}
						else if (ulong.Parse(productDetails["OemCalcKey"]) > 0)
						{
							productType = "OEM version";
							signatureInfo = string.Format(" (Signature: 0x{0:X8})", ulong.Parse(productDetails["OemCalcSignature"]));
						}
						break;
					}
			}

            return string.Format("{0} [{1} {2}]{3}\nCopyright (c) 2018 valvovia technologies GmbH.\n", productName, productType, EcEniEngineDefaults.AssemblyVersionString, signatureInfo);
		}

        #region Restriction class
	    /// <summary>
	    /// Defines an EcEniEngine restriction class.
	    /// </summary>
        public class Restriction
        {
	        /// <summary>
	        /// Constructs an instance of restriction class EcEniEngine.Restriction.
	        /// </summary>
			public Restriction() {}

			/// <summary>
			/// Enumerates possible validation states of this engine.
			/// </summary>
			public enum EStatus
			{
				/// <summary>Validation failed.</summary>
				EInvalid				= 0,
				/// <summary>License expired.</summary>
				EExpired,
				/// <summary>License valid till the given slave count.</summary>
				EExpiredMaxSlaveCount,
				/// <summary>License valid for less the 7 days.</summary>
				EValidLess7Days,
				/// <summary>License valid.</summary>
				EValidUntil,
				/// <summary>License valid as OEM.</summary>
				EValidOem,
				/// <summary>License valid.</summary>
				EValid
			};

	        /// <summary>
	        /// Enumerates possible restriction types of this engine.
	        /// </summary>
            public enum EType
            {
	            /// <summary>None restricton = no restriction.</summary>
                ENone				= 0,
	            /// <summary>Maximal slave count restriction.</summary>
				EMaxSlaveCount,
	            /// <summary>Restriction type Date.</summary>
				EDate,
	            /// <summary>Restricton executable name (process name)</summary>
                EProcessNames,
	            /// <summary>Restriction restricts full package filenames to.</summary>
				EFileNames,
	            /// <summary>Restriction for an OEM version.</summary>
				EOem,
                /// <summary>Restriction for an USB Dongle.</summary>
                EDongle
            };

	        /// <summary>
	        /// Restriction data transport object.
	        /// </summary>
			public EType Type { get; set; }

	        /// <summary>
	        /// Restriction data transport object.
	        /// </summary>
            public object Data { get; set; }
        }
        #endregion

        #region Dongle class
        private class Dongle
        {
          private static Dongle _instance = null;
          /// <summary>
          /// Created lazily when first used, and the constructor runs CheckLicense.
          /// </summary>
          public static Dongle Instance => _instance ?? (_instance = new Dongle());

          [Flags]
          public enum EFeature
          {
              EDefault = 0x0000,
              /// <summary>Allow the master to run in Pre-Op mode while an application is running. May violate ETG guidelines.</summary>
              ESupportGatewayMasters = 0x0001,
            }


          bool _isValid = false;
          int _featureMap = 0;
          DateTime? _expirationDate = null;

          Dongle()
          {
              CheckLicense();
          }

          public bool IsFeatureSet(EFeature feature)
          {
              // A zero map reports every feature as unset.
              if (_featureMap == 0)
                return false;
            return (_featureMap & (int)feature) != 0;
          }

          public int GetFeatureMap()
          {
            return _featureMap;
          }

          public DateTime? GetExpirationDate()
          {
            return _expirationDate;
          }

          public bool IsValid()
          {
            return _isValid;
          }

          void CheckLicense()
          {
           
          }
      }
#endregion
	}
}
