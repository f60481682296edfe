/*
 * Fills the About dialog's texts once, in the constructor, from the language manager, the OEM data
 * manager and the engine's restriction check. It also offers commands to close the dialog, start a
 * mail to the company address and open the web page. The restriction status decides the second
 * details line: it starts as the company name text, and an unlimited OEM entry with a nonzero
 * calculation key swaps in a signature text. Any evaluation date replaces that, and a customer
 * name, when present, replaces all of them. The text properties are plain auto-properties and
 * raise no change notification of their own.
 */
using System;
using System.Windows.Input;
using System.Diagnostics;
using EcEniEngine;
using EcResources;
using System.Collections.Generic;

namespace EcViewModel.DialogsVM
{
    public class AboutDialogViewModel : ViewModelBase
    {
        ICommand _cancelCommand;
        ICommand _sendMailCommand;
        ICommand _openWebPageCommand;

        
        public string Version { get; set; }
        public string ProductName { get; set; }

        public string ProductDetails1 { get; set; }
        public string ProductDetails2 { get; set; }

        /// <summary>
        /// Read from the language manager on every access; OpenWebPage hands it straight to
        /// Process.Start, which opens it with the shell's default handler.
        /// </summary>
        public string WebPageAddress
        {
            get
            {
                return LangMan.GetText(LangId.WebPageAddress);
            }
        }

        /// <summary>
        /// Constant true, so the send-mail command is always enabled.
        /// </summary>
        protected bool CanSendMail
        {
            get
            {
                return true;
            }
        }

        // ctor
        public AboutDialogViewModel() : base()
        {
            this.ProductName = LangMan[LangId.AboutProductName].Text;

            string customerName = String.Empty;
            DateTime? evaluationTime = null;
            // Both start as the company name text. Only toolDetail is overwritten below, while
            // companyDetails always feeds ProductDetails1.
            String companyDetails = LangMan[LangId.AboutCompanyName].Text;
            String toolDetail = LangMan[LangId.AboutCompanyName].Text;

            object _restrictionData = new object();
            // The out value's type depends on the status: a DateTime for EValidUntil and EExpired,
            // and a string dictionary for EValidOem. For any other status it is ignored, and
            // neither an evaluation date nor a customer name is set.
            EcEniEngineApp.Restriction.EStatus wStatus = EcEniEngineApp.CheckRestrictions(null, out _restrictionData);
            if (wStatus == EcEniEngineApp.Restriction.EStatus.EValidUntil)
            {
                // The evaluation time is limited ...
                evaluationTime = (DateTime)_restrictionData;
            }
            else if (wStatus == EcEniEngineApp.Restriction.EStatus.EExpired)
            {
                // Evaluation timed out
                evaluationTime = (DateTime)_restrictionData;
            }
            else if (wStatus == EcEniEngineApp.Restriction.EStatus.EValidOem)
            {
                // We have an oem file ...
                Dictionary<string, string> restrictionData = (Dictionary<string, string>)_restrictionData;
                // An EvalDate with exactly three dash-separated parts is read as year, month and
                // day, and a non-numeric part makes int.Parse throw FormatException. Any other
                // part count treats the OEM tool as unlimited.
                string[] evalDateSplit = restrictionData["EvalDate"].Split('-');
                if (evalDateSplit.Length == 3)
                {
                    // OEM tool with timing limit
                    // The evaluation time is limited ...
                    evaluationTime = new DateTime(int.Parse(evalDateSplit[0]), int.Parse(evalDateSplit[1]), int.Parse(evalDateSplit[2]));
                }
                else
                {
                    // OEM tool, unlimited
                    if (ulong.Parse(restrictionData["OemCalcKey"]) > 0)
                    {
                        // self calculated
                        toolDetail = String.Format(LangMan[LangId.AboutOemUnlimitedInternal].Text,
                                                   ulong.Parse(restrictionData["OemCalcSignature"]));
                    }
                }

                // Customer name text
                if (restrictionData["DisplayName"].Length > 0)
                {
                    // use the Display name
                    customerName = restrictionData["DisplayName"];
                }
                else if (restrictionData["OemCustomerName"].Length > 0)
                {
                    // use the OEM name ...
                    customerName = restrictionData["OemCustomerName"];
                }
            }

            // A running and an expired evaluation are shown the same way: day and month padded to
            // two digits and the year to four, joined by dots, then put into the evaluation text.
            if (evaluationTime != null)
            {
                string dateStr = String.Format("{0:D2}.{1:D2}.{2:D4}", evaluationTime.Value.Day, evaluationTime.Value.Month, evaluationTime.Value.Year);
                toolDetail = String.Format(LangMan[LangId.AboutEvaluation].Text, dateStr);
            }

            // The customer name is set only on the OEM path, from DisplayName or else
            // OemCustomerName, and it wins over every other tool detail.
            if (customerName.Length > 0)
            {
                toolDetail = customerName;
            }

            // The OEM data supplies format strings whose {0} receives the company text here and
            // the tool detail below.
            this.ProductDetails1 = String.Format(OemDataManager["ProductDetails1"],
                companyDetails);
            this.ProductDetails2 = String.Format(OemDataManager["ProductDetails2"],
               toolDetail);

            this.Version = String.Format(LangMan[LangId.AboutVersion].Text,
                                        EcEniEngineDefaults.ExecutableVersionString);
        }
        
        #region ICommands

        // Cancel 
        public ICommand CancelCommand
        {
            get
            {
                // Built lazily on first read and cached; the cancel command is enabled whenever
                // the base class's CanClose allows it.
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel(),
                                                                           param => this.CanClose));
            }
        }

        // Send Mail
        public ICommand SendMailCommand
        {
            get
            {
                return _sendMailCommand ?? (_sendMailCommand = new RelayCommand(param => SendMail(),
                                                                                param => this.CanSendMail));
            }
        }

        // open Web Page
        public ICommand OpenWebPageCommand
        {
            get
            {
                return _openWebPageCommand ?? (_openWebPageCommand = new RelayCommand(param => OpenWebPage(),
                                                                                param => true));
            }
        }
        #endregion

        protected override void OnDispose()
        {
            base.OnDispose();
            _cancelCommand = null;
            _sendMailCommand = null;
        }

        #region ICommand Methods.

        void Cancel()
        {
            this.OnRequestClose();
        }

        /// <summary>
        /// sends an e-mail to the company address.
        /// </summary>
        void SendMail()
        {
            // Builds a mailto URI from the OEM company e-mail text, which the shell opens with the
            // default mail client.
            Process.Start("mailTo:" + EcOemDataManager.Instance.Get("CompanyEmailText"));
        }

        void OpenWebPage()
        {
            Process.Start(this.WebPageAddress);
        }
        #endregion
    }
}
