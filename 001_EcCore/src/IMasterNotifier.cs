/*
 * Declares callbacks for notifications, RAS notifications, performance timings, debug log messages
 * and errors carrying a function name, typed with EcMasterDotNet's enums.
 */
namespace EcCore
{
	interface IMasterNotifier
	{
		void OnNotification(EcMasterDotNet.DN_NotifyType type, EcMasterDotNet.DN_NotifyCode code, object data, string[] errMsgs);
		void OnRasNotification(EcMasterDotNet.DN_NotifyType type, EcMasterDotNet.DN_RasNotifyCode code, object data, string[] errMsgs);
		void OnPerfNotification(string functionName, uint usedTime);
		void OnDbgMsgNotification(EcMasterDotNet.DN_EC_LOG_TYPE type, EcMasterDotNet.DN_EC_LOG_LEVEL severity, string msg);
		void OnErrNotification(EcMasterDotNet.ECError error, string functionName);
		/// <summary>
		/// Because msg is passed by ref, an implementation can replace its text.
		/// </summary>
		void OnTranslateNotification(uint code, ref string msg);
	}
}
