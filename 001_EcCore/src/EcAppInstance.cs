using System;
using EcEniEngine;
using EcResources.Logger;

namespace EcCore
{
	/// <summary>
	/// Owns the project configuration, network description file and EMI manager, and routes
	/// notifications to an optional error handler.
	/// </summary>
	public class EcAppInstance : IDisposable, EcEniFile.IErrorHandler
	{
        public interface IErrorHandler
        {
            void HandleEniEngineNotification(EcEniEngineCode code, params object[] args);
            void HandleCoreNotification(EcCoreCode code, params object[] args);
        }

	    internal delegate void NotificationHandler(EcCoreCode code, params object[] args);

	    internal event NotificationHandler NotificationEvent;

		private readonly IErrorHandler _errorHandler;

	    internal void Notify(EcCoreCode code, params object[] args)
		{
			// HideErrors suppresses all notifications, including those from the core handler.
			if (HideErrors)
			{
				return;
			}
			// check wanted EcCore event handler
			if (NotificationEvent != null)
			{
				NotificationEvent(code, args);
			}
		}

		/// <summary>
		/// Eni file content (reference to current object in function call)
		/// </summary>
		public EcEniFile EniFile { get; private set; }
		/// <summary>
		/// Emi file content (reference to current object in function call)
		/// </summary>
		public EcEmiManager EmiManager { get; private set; }
		/// <summary>
		/// Project content (reference to current object in function call)
		/// </summary>
		public EcConfiguration Configuration { get; private set; }
		/// <summary>Reference to eni engine.</summary>
		public EcEniEngineApp EniEngine { get { return EniFile.EniEngine; } }
		/// <summary>Reference to eni esi manager.</summary>
		public EcEsiManager EsiManager { get { return EniFile.EsiManager; } }
        /// <summary>Access to EsiFinder.</summary>
        public IEcEsiFinder EsiFinder { get; set; }
		/// <summary>
		/// Set this flag to hide notifications
		/// </summary>
	    public bool HideErrors { get; set; }
		/// <summary>Reference to global io manager.</summary>
		public static EcEniEngine.IEcDataIo GlobalIoManager { get { return EcEniEngine.EcEniFile.GlobalIoManager; } }

		public EcAppInstance(IErrorHandler errorHandler = null, IEcDataIo ioManager = null)
		{
			_errorHandler = errorHandler;
			// Configuration is created before the network description file, which is passed this
			// instance.
			Configuration = EcConfiguration.Create(this);
			// Core notifications reach the external handler through this subscription.
			NotificationEvent += CoreNotificationHandler;
			EniFile = new EcEniFile(this, ioManager);
		    EmiManager = new EcEmiManager();
		    EmiManager.Load();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>Dispose EcAppInstance.</summary>
		/// <param name="disposing">The disposing.</param>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposing)
			{
				return;
			}
			// A second Dispose finds EniFile and Configuration null and returns, so disposing
			// twice is harmless.
			if (null == EniFile || null == Configuration)
			{
				return;
			}
			EniFile.Dispose();
			EniFile = null;
		    EmiManager = null;
			// Devices are disposed before the list is cleared so each releases its own resources.
			foreach (var device in Configuration.Devices)
			{
				device.Dispose();
			}
			Configuration.Devices.Clear();
			Configuration = null;
		}

		public void HandleEniEngineNotification(EcEniEngineCode code, params object[] args)
		{
			// Without a handler, notifications are dropped.
			if (_errorHandler != null)
			{
				_errorHandler.HandleEniEngineNotification(code, args);
			}
		}

		public void CoreNotificationHandler(EcCoreCode code, params object[] args)
		{
			if (_errorHandler != null)
			{
				_errorHandler.HandleCoreNotification(code, args);
			}
		}
	}
}
