/*
 * Holds process-wide EtherCAT setup state: a lazily created global model, and flags that record
 * whether data management and the dialog services have been set up.
 */
using EcCore;
using EcView;
using EcViewModel.DialogService;
using Pelnolia.Fieldbus.VPEtherCAT.Data;
using EcEniFile = EcEniEngine.EcEniFile;


namespace Pelnolia.Fieldbus.VPEtherCAT.Model
{
	public static class VPEthercatInitializer
	{
		private static VPEthercatModel _globalModelInstance;

		public static bool IsInitialize { get; set; }
		public static bool IsDataInitialize { get; set; }

		public static VPEthercatModel GlobalModelInstance
		{
		    get
		    {
		        // Created on first read by the model manager with null arguments, then reused.
		        return _globalModelInstance ?? (_globalModelInstance = VPEthercatModelManager.Instance.CreateNewInstance(null, null, null));
		    }
		}

		/// <summary>
		/// Makes sure data management is set up before the dialog services are registered.
		/// </summary>
		public static void InitializeEtherCatConfiguration()
		{
			if (!IsDataInitialize)
			{
				InitializeDataManagement();
			}

			ServiceLocator.RegisterSingleton<IDialogService, DialogService>();
			ServiceLocator.RegisterSingleton<IWindowViewModelMappings, WindowViewModelMappings>();

			IsInitialize = true;
		}

		public static void InitializeDataManagement()
		{
            // Each call installs a new data manager as the global one.
            EcEniFile.GlobalIoManager = new VPEthercatDataManager();
		    IsDataInitialize = true;
		}
		
	}
}
