using System.Diagnostics;
using System.IO;
using System.Windows;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.DialogFactory;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPManagement.Logging;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools
{
	/// <summary>
	/// Provides a base class for external tools (e.g. WebVIEW).
	/// </summary>
	/// <seealso cref="Pelnolia.VPSystem.VPObjects.VPModuls.ExternalTools.IVPExternalTools" />
	public abstract class VPExternalToolsBase : IVPExternalTools
	{
		/// <summary>
		/// Gets the external tool program path.
		/// </summary>
		/// <value>
		/// The external tool program path.
		/// </value>
		public abstract string ExternalToolProgramPath { get; }

		/// <summary>
		/// Gets the name of the program.
		/// </summary>
		/// <value>
		/// The name of the program.
		/// </value>
		public abstract string ProgramName { get; }

		/// <summary>
		/// Gets a value indicating whether the external program exists at <see cref="ExternalToolProgramPath"/>.
		/// </summary>
		/// <value>
		///   <c>true</c> if [program path exist]; otherwise, <c>false</c>.
		/// </value>
		public bool ProgramPathExist
		{
			// Checked again on every read, so a tool installed or removed while the application
			// runs is picked up.
			get { return File.Exists(ExternalToolProgramPath); }
		}

		/// <summary>
		/// Starts the external tool.
		/// </summary>
		public void StartExternalTool()
		{
			// A missing program path shows an error dialog and writes a log entry instead of
			// letting Process.Start throw.
			if (!ProgramPathExist)
			{
				VPDialogProviderFactory.ShowUserRequestDialog(VPSystemLanguageManager.Instance.GetText(5000300, "@Externes Programm starten ..."), string.Format(VPSystemLanguageManager.Instance.GetText(5000301, "@Beim Starten des externen Programms &quot;{0}&quot; ist ein Fehler aufgetreten!"), ProgramName), null, null, EVPMessageButtons.OK, "/Pelnolia.Icons;component/Basic/Error_128.png", null, 0);
				VPLoggingFunctions.Write(this, string.Format(VPSystemLanguageManager.Instance.GetText(5000302, "@Das externe Programm &quot;{0}&quot; konnte nicht gestartet werden!"), ProgramName), VPLogCategory.Error);
				return;
			}
			// Started with no arguments and without waiting. The caller gets no handle to the
			// started process.
			Process.Start(new ProcessStartInfo(ExternalToolProgramPath));
		}
	}
}
