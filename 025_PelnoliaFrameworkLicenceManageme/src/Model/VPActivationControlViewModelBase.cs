/*
 * Holds the state behind a licence activation form: name, e-mail, serial number, a system number
 * obtained from a native wrapper, and an activation key. Each property setter validates the new
 * value and records or clears a localized message in a per-property error dictionary, which
 * IDataErrorInfo exposes through the indexer. Two commands share the CanActivate gate. The online
 * command requests the key over HTTP, verifies it and writes an activation file through the
 * wrapper. The offline command verifies a typed-in key, or else saves an HTML redirect page for
 * use on another machine, and both routes end by raising CloseRequested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Pelnolia.Framework.LicenceManagement.Helper;
using Pelnolia.Framework.LicenceManagement.Languages;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.Framework.LicenceManagement.Model
{
    public abstract class VPActivationControlViewModelBase : VPViewModelBase, IDataErrorInfo
    {
        #region private fields

        private string _activationKey;
        private string _serialNumber;
        private string _email;
        /// <summary>
        /// Combined result of both checks in the SerialNumber setter, read by CanActivate.
        /// </summary>
        private bool _serialNumberOk;
        private string _systemNumber;
        private VPRelayCommand _createActivationCommand;
        private string _name;
        private VPRelayCommand _createActivationOfflineCommand;
        /// <summary>
        /// Texts are fetched once, when the view model is created, and stay as they were then; each
        /// text also serves as the key that AddError and RemoveError use to find its entry.
        /// </summary>
        private readonly string _errorStrName = VPFrameworkLicenseLanguageManager.Instance.GetText(53000007);
        private readonly string _errorStrEmail = VPFrameworkLicenseLanguageManager.Instance.GetText(53000008);
        private readonly string _errorStrSerialNumber = VPFrameworkLicenseLanguageManager.Instance.GetText(53000009);
        private readonly string _errorStrSerialNumberAndSystemNumber = VPFrameworkLicenseLanguageManager.Instance.GetText(53000010);
        private readonly string _errorStrActivationKey = VPFrameworkLicenseLanguageManager.Instance.GetText(53000022);
        /// <summary>
        /// Passed to the native system-number call; it is empty until a subclass sets
        /// SysNummerSuffix.
        /// </summary>
        private string _sysNummerSufix = String.Empty;
        /// <summary>
        /// Licence file name set by subclasses and combined with the wrapper's activation folder to
        /// form the file path.
        /// </summary>
        private string _activationFile = String.Empty;
        /// <summary>
        /// Per-property message lists; a key exists only while its list is non-empty, so Count &gt;
        /// 0 means some property is invalid.
        /// </summary>
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();


        #endregion

        #region constructors

        protected VPActivationControlViewModelBase()
        {
            // The system number is computed here with the initial empty suffix; a subclass setting
            // SysNummerSuffix later triggers a recomputation.
            SystemNumber = CalculateSystemNumber();
        }

        #endregion
        #region events

        /// <summary>
        /// Raised after a successful activation or an offline export, carrying the resulting
        /// EVPActivationState in VPActivationEventArgs.
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion

        #region prepoerties

        /// <summary>
        /// Setting the suffix recomputes SystemNumber through the native call, and that setter
        /// raises PropertyChanged only if the value differs.
        /// </summary>
        protected string SysNummerSuffix
        {
            get { return _sysNummerSufix; }
            set
            {
                _sysNummerSufix = value;
                SystemNumber = CalculateSystemNumber();
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                // Returning early on an unchanged value skips both revalidation and the
                // PropertyChanged event.
                if (value == _name) return;

                _name = value;

                // Names shorter than five characters get the error; for example "Anna" (4) adds it
                // and "Annab" (5) removes it.
                if (_name.Length < 5)
                {
                    AddError("Name", _errorStrName);
                }
                else
                {
                    RemoveError("Name", _errorStrName);
                }

                RaisePropertyChanged("Name");
            }
        }

        public string ActivationKey
        {
            get { return _activationKey; }
            set
            {
                if (value == _activationKey) return;
                _activationKey = value;

                // Same five-character rule as Name, applied to the key whether it was typed or
                // filled in by GetActivationKey.
                if (_activationKey.Length < 5)
                {
                    AddError("ActivationKey", _errorStrActivationKey);
                }
                else
                {
                    RemoveError("ActivationKey", _errorStrActivationKey);
                }

                RaisePropertyChanged("ActivationKey");
            }
        }

        public string Email
        {
            get { return _email; }
            set
            {
                if (value == _email) return;

                _email = value;

                // Validity comes from VPActivationHelper.IsValidEmail, the same check CanActivate
                // repeats.
                if (!VPActivationHelper.IsValidEmail(_email))
                {
                    AddError("Email", _errorStrEmail);
                }
                else
                {
                    RemoveError("Email", _errorStrEmail);
                }

                RaisePropertyChanged("Email");
            }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                if (value == _serialNumber) return;
                // The value is stored upper-cased, so the getter can return a different string
                // than was assigned, and the early return compares the raw new value with the
                // stored upper-case one.
                _serialNumber = value.ToUpper();
                // The flag starts true and is cleared by either failing check below. A serial that
                // passes IsValidSerial can therefore still block activation when the system-number
                // check fails.
                _serialNumberOk = true;

                // valid serial number
                if (!VPActivationHelper.IsValidSerial(_serialNumber))
                {
                    AddError("SerialNumber", _errorStrSerialNumber);
                    _serialNumberOk = false;
                }
                else
                {
                    RemoveError("SerialNumber", _errorStrSerialNumber);
                }

                // The suffix must be found in SystemNumber after its first character; a match at
                // index 0, or no match, adds the error. For example, suffix "X" in "12X" is found
                // at 2 and passes, while in "X12" it is found at 0 and fails. With the default
                // empty suffix, IndexOf returns 0, so the error is added.
                if ((SystemNumber != null) && (SysNummerSuffix != null))
                {
                    if ((SystemNumber != null) && (SystemNumber.IndexOf(SysNummerSuffix, StringComparison.Ordinal) > 0))
                    {
                        RemoveError("SerialNumber", _errorStrSerialNumberAndSystemNumber);
                    }
                    else
                    {
                        AddError("SerialNumber", _errorStrSerialNumberAndSystemNumber);
                        _serialNumberOk = false;
                    }
                }

                RaisePropertyChanged("SerialNumber");
            }
        }

        public string SystemNumber
        {
            get { return _systemNumber; }
            set
            {
                if (value == _systemNumber) return;
                _systemNumber = value;
                RaisePropertyChanged("SystemNumber");
            }
        }

        /// <summary>
        /// The command is created on the first get and then cached, so bindings see one instance;
        /// both commands share the CanActivate gate.
        /// </summary>
        public ICommand CreateActivationCommand
        {
            get { return _createActivationCommand ?? (_createActivationCommand = new VPRelayCommand(CreateActivation, CanActivate)); }
        }
        public ICommand CreateActivationOfflineCommand
        {
            get { return _createActivationOfflineCommand ?? (_createActivationOfflineCommand = new VPRelayCommand(CreateActivationOffline, CanActivate)); }
        }

        #endregion

        #region methods

        /// <summary>
        /// WPF re-evaluates this when CommandManager requeries. Activation is refused when the
        /// executable runs from a relative path or from one starting with a backslash; otherwise it
        /// needs a valid e-mail, name and serial plus the cross-check flag set by the SerialNumber
        /// setter.
        /// </summary>
        private bool CanActivate(object o)
        {
            return (!DirectoryIsRemote() &&
                    VPActivationHelper.IsValidEmail(Email) &&
                    VPActivationHelper.IsValidName(Name) &&
                    VPActivationHelper.IsValidSerial(SerialNumber) &&
                    _serialNumberOk);
        }

        private void CreateActivation(object o)
        {
            // The wait cursor covers the blocking web request in GetActivationKey; assigning
            // ActivationKey runs its validation and raises PropertyChanged.
            Mouse.SetCursor(Cursors.Wait);
            ActivationKey = GetActivationKey();
            Mouse.SetCursor(Cursors.Arrow);

            // The returned key, which is empty after any lookup failure, is verified locally
            // against the serial and system number before any file is written.
            bool result = VPActivationHelper.IsValidActivationKey(SerialNumber, _systemNumber, ActivationKey);

            if (result)
            {
                CreateActivationFile();
            }
        }

        private void CreateActivationFile()
        {
            // The native create call receives the entry assembly's folder and the full licence
            // path built from the activation folder and ActivationFile.
            string appDir = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;

            string licFile = Path.Combine(VPActivationWrapper.GetFullPathActivationFolder() , ActivationFile);

            // The wrapper's integer result is cast to EVPCreateActivationReturn; any value not
            // named in the switch falls to the default message.
            VPActivationWrapper.EVPCreateActivationReturn result = (VPActivationWrapper.EVPCreateActivationReturn)VPActivationWrapper._WS7COMPI_CreateA(appDir, licFile, SerialNumber, SystemNumber, ActivationKey);

            switch (result)
            {
                case VPActivationWrapper.EVPCreateActivationReturn.Success:
                    if (Directory.Exists(VPActivationWrapper.GetFullPathActivationFolder()))
                        Directory.CreateDirectory(VPActivationWrapper.GetFullPathActivationFolder())
                            .Attributes = FileAttributes.Hidden | FileAttributes.Directory;
                    // On success the host is told through CloseRequested with the Activate state.
                    CloseRequested(this, new VPActivationEventArgs(EVPActivationState.Activate));
                    break;
                case VPActivationWrapper.EVPCreateActivationReturn.ErrorSerialNumber:
                    MessageBox.Show(VPFrameworkLicenseLanguageManager.Instance.GetText(53000011), VPFrameworkLicenseLanguageManager.Instance.GetText(53000012));
                    break;
                case VPActivationWrapper.EVPCreateActivationReturn.ErrorActivationKey:
                    MessageBox.Show(VPFrameworkLicenseLanguageManager.Instance.GetText(53000022), VPFrameworkLicenseLanguageManager.Instance.GetText(53000012));
                    break;
                case VPActivationWrapper.EVPCreateActivationReturn.ErrorCreateFile:
                    MessageBox.Show(VPFrameworkLicenseLanguageManager.Instance.GetText(53000029), VPFrameworkLicenseLanguageManager.Instance.GetText(53000028));
                    break;
                default:
                    MessageBox.Show(VPFrameworkLicenseLanguageManager.Instance.GetText(53000030), VPFrameworkLicenseLanguageManager.Instance.GetText(53000028));
                    break;
            }
        }

        private string GetActivationKey()
        {
            string val = "0";

            // The E_ENGLISH query value is "0" only when the active language key is 1031, and "1"
            // for any other key.
            if (VPFrameworkLicenseLanguageManager.Instance.ActiveLanguageKey.Key != 1031)
            {
                val = "1";
            }

            // EscapeUriString escapes the assembled URI as a whole rather than each field
            // separately.
            var uri = Uri.EscapeUriString(String.Format("https://activation.example/sernr.php?STEP=5&E_EMAIL={0}&E_SERNR={1}&E_SYSNR={2}&E_NAME={3}&E_ENGLISH={4}&Umleitung=1", Email, SerialNumber, SystemNumber, Name, val));

            Mouse.SetCursor(Cursors.Wait);
            string err;
            string tmp;

            bool ret = GetUrlResponse(uri, out tmp, out err);


            if (ret)
            {
                // The response is treated as HTML. If "Activation" occurs after position 0, the
                // text before it is dropped and parsing continues below. Otherwise the text
                // between <body> and </font>, or <p>, is shown as the server's message and no key
                // is returned.
                int iActPos = tmp.IndexOf("Activation", StringComparison.Ordinal);

                if (iActPos > 0)
                {
                    tmp = tmp.Substring(iActPos);
                }
                else
                {
                    Match m1 = Regex.Match(tmp, "<body>");
                    Match m2 = Regex.Match(tmp, "</font>");

                    if (!m2.Success)
                        m2 = Regex.Match(tmp, "<p>");

                    if (m2.Success)
                    {
                        // The message starts right after the <body> match; for example, with
                        // <body> at 10 and </font> at 40 it starts at 16 and has length 24. If
                        // <body> is absent, the failed match has index 0 and an empty value, so
                        // the slice starts at 0.
                        tmp = tmp.Substring(m1.Index + m1.Value.Length, (m2.Index) - (m1.Index + m1.Value.Length));
                        // Opening font tags and any text ending in br> are stripped before the
                        // message is displayed.
                        tmp = Regex.Replace(tmp, "<font(.*)\">", string.Empty, RegexOptions.IgnorePatternWhitespace);
                        tmp = Regex.Replace(tmp, "<*br>", string.Empty);
                    }
                    else
                    {
                        tmp = VPFrameworkLicenseLanguageManager.Instance.GetText(53000030);
                    }

                    MessageBox.Show(tmp, VPFrameworkLicenseLanguageManager.Instance.GetText(53000012), MessageBoxButton.OK);

                    return string.Empty;
                }
            }
            else
            {
                // A failed request, whether from an exception or a null stream, shows a connection
                // message and yields no key.
                MessageBox.Show(VPFrameworkLicenseLanguageManager.Instance.GetText(53000013), VPFrameworkLicenseLanguageManager.Instance.GetText(53000014), MessageBoxButton.OK);
                return string.Empty;
            }

            // Remaining markup is removed so the key can be read as plain text after the
            // "Activation Key=" marker.
            tmp = tmp.Replace("<br>", "");
            tmp = Regex.Replace(tmp, "(<title>.*</title>)|(<font.*>)|(<html.*>)|(<a href.*>)|(<head.*>)|(<!doctype.*>)|(</body>)|(</html>)", string.Empty);
            tmp = Regex.Replace(tmp, "(<b>)|(</font>)|(<p>)|(</p>)|(</b>)", string.Empty);

            while ((tmp.Length > 0) && (tmp[0] == '\n')) tmp = tmp.Remove(0, 1);

            // Leading newlines have been trimmed first. The length tests count the whole string,
            // not the text after the marker: "Activation Key=ABC123" has length 21 and yields
            // "ABC123", while "Activation Key=ABC12" (20) falls to the five-character branch and
            // yields "ABC12".
            if (tmp.IndexOf("Activation Key=", StringComparison.Ordinal) >= 0 && tmp.Length >= "Activation Key=".Length + 6)
            {
                return tmp.Substring(tmp.IndexOf("Activation Key=", StringComparison.Ordinal) + "Activation Key=".Length, 6);
            }
            else if (tmp.IndexOf("Activation Key=", StringComparison.Ordinal) >= 0 && tmp.Length >= "Activation Key=".Length + 5)
            {
                return tmp.Substring(tmp.IndexOf("Activation Key=", StringComparison.Ordinal) + "Activation Key=".Length, 5);
            }
            else
            {
                // With no marker, or too short a string, a message is shown and an empty key is
                // returned.
                MessageBox.Show(VPFrameworkLicenseLanguageManager.Instance.GetText(53000027));
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns true with the whole body when a response stream is obtained; any exception is
        /// caught, its message goes to errorReturn and false is returned. Setting
        /// WebRequest.DefaultWebProxy to null changes the process-wide default, so later requests
        /// that rely on the default proxy also go direct. The body is decoded with
        /// Encoding.Default, not with the charset the server declares.
        /// </summary>
        public static bool GetUrlResponse(string url, out string result, out string errorReturn)
        {
            result = "";
            errorReturn = "";

            try
            {
                WebRequest.DefaultWebProxy = null;
                var webClient = WebRequest.Create(url);
                Stream webResponse = webClient.GetResponse().GetResponseStream();
                if (webResponse != null)
                {
                    var streamreader = new StreamReader(webResponse, Encoding.Default);
                    result = streamreader.ReadToEnd();
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                errorReturn = ex.Message;
                return false;
            }
        }

        private void CreateActivationOffline(object o)
        {
            // An entered key is verified locally and, if accepted, written exactly as in the
            // online path.
            if ((ActivationKey != null) && (!string.IsNullOrWhiteSpace(ActivationKey)))
            {
                bool ret = VPActivationHelper.IsValidActivationKey(SerialNumber, _systemNumber, ActivationKey);

                if (ret)
                {
                    CreateActivationFile();
                }
                else
                {
                    MessageBox.Show(VPFrameworkLicenseLanguageManager.Instance.GetText(53000023), VPFrameworkLicenseLanguageManager.Instance.GetText(53000012), MessageBoxButton.OK);
                }
            }
            else
            {
                // Without a key, the user is told how to activate elsewhere, and a page with an
                // immediate meta refresh to the same request URL as the online path is offered for
                // saving.
                MessageBox.Show(VPFrameworkLicenseLanguageManager.Instance.GetText(53000024) + Environment.NewLine + string.Format(VPFrameworkLicenseLanguageManager.Instance.GetText(53000025), VPFrameworkLicenseLanguageManager.Instance.GetText(53000006)), VPFrameworkLicenseLanguageManager.Instance.GetText(53000001));

                string val = "0";
                if (VPFrameworkLicenseLanguageManager.Instance.ActiveLanguageKey.Key != 1031)
                {
                    val = "1";
                }
                string uri = Uri.EscapeUriString(String.Format("https://activation.example/sernr.php?STEP=5&E_EMAIL={0}&E_SERNR={1}&E_SYSNR={2}&E_NAME={3}&E_ENGLISH={4}&Umleitung=1", Email, SerialNumber, SystemNumber, Name, val));

                string html = string.Format("<head><meta http-equiv=\"refresh\" content=\"0; URL={0}\"/></head>", uri);

                SaveFileDialog dlg = new SaveFileDialog
                {
                    FileName = "Activation SPEED7 Studio.html", // Default file name
                    Filter = "Html files (*.html)|*.html" // Filter files by extension
                };

                bool? result = dlg.ShowDialog();

                if (result == true)
                {
                    // Any existing file at the chosen path is overwritten.
                    using (StreamWriter outputFile = new StreamWriter(dlg.FileName))
                    {
                        outputFile.WriteLine(html);
                    }
                }

                // CloseRequested fires with ActivateOffline whether the save dialog was confirmed
                // or cancelled.
                CloseRequested(this, new VPActivationEventArgs(EVPActivationState.ActivateOffline));
            }
        }

        private bool DirectoryIsRemote()
        {
            string appDir = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;

            // Returns true for a relative path or one starting with a backslash, such as
            // \\server\share\app. A local path like C:\App returns false, as does a null
            // directory.
            return ((appDir != null) && (Path.IsPathRooted(appDir) == false || appDir[0] == '\\'));
        }

        /// <summary>
        /// The list is created if needed, then the message is inserted at the front only if absent.
        /// Repeated failures therefore do not duplicate it, and the newest message is listed first.
        /// </summary>
        public void AddError(string propertyName, string error)
        {
            if (!_errors.ContainsKey(propertyName))
                _errors[propertyName] = new List<string>();

            if (!_errors[propertyName].Contains(error))
                _errors[propertyName].Insert(0, error);
        }

        /// <summary>
        /// Removing the last message deletes the property's key, which keeps IsValidationError and
        /// the indexer's null result accurate.
        /// </summary>
        public void RemoveError(string propertyName, string error)
        {
            if (_errors.ContainsKey(propertyName) && _errors[propertyName].Contains(error))
            {
                _errors[propertyName].Remove(error);
                if (_errors[propertyName].Count == 0)
                    _errors.Remove(propertyName);
            }
        }

        public bool IsValidationError
        {
            get
            {
                return _errors.Count > 0;
            }
        }

        /// <summary>
        /// IDataErrorInfo lookup used by WPF bindings: a property's messages are joined with
        /// newlines, or null is returned when it has none, which WPF treats as valid.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                if (_errors.ContainsKey(propertyName))
                {
                    return string.Join(Environment.NewLine, _errors[propertyName]);
                }

                return null;
            }
        }

        /// <summary>
        /// The native call fills a buffer with capacity 10000 with the system number for the app
        /// folder and current suffix. If it throws, the message is shown and whatever the buffer
        /// holds, possibly nothing, is returned.
        /// </summary>
        private string CalculateSystemNumber()
        {
            string appDir = new FileInfo(Assembly.GetEntryAssembly().Location).DirectoryName;

            StringBuilder buf = new StringBuilder(10000);

            try
            {
                VPActivationWrapper._WS7COMPI_GetSys(appDir, SysNummerSuffix, buf);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }

            return buf.ToString();
        }


        #endregion

        #region Properties

        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        public string LogoFileName { get; set; }

        public string Error
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Empty by default, in which case Path.Combine yields just the activation folder.
        /// </summary>
        protected string ActivationFile
        {
            get { return _activationFile; }
            set { _activationFile = value; }
        }

        #endregion
    }
}
