/*
 * Webserver settings for an HMI: HTTP and SSL port numbers and the subscription polling interval,
 * each held as a string with a read-only default next to it. It also holds SSL and HTTP flags,
 * certificate bytes and the original certificate path. The whole configuration round-trips through
 * XML with GetConfigAsXml and LoadConfigFromXml. It is also a view model with property-change
 * notification, an observable, a set of server configuration options, and disposable.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Interfaces.Server;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Webserver
{
    /// <summary>
    /// Interface for Class represents a Webserver Configuration
    /// </summary>
    public interface IVPHmiWebserverConfiguration : IVPViewModel, INotifyPropertyChanged, IVPObservable, IVPServerConfigurationOptions, IDisposable
    {
        string DefaultPortNumber { get; }
        string DefaultSslPortNumber { get; }
        string DefaultSubscriptionPollingIntervalsMs { get; }
        string PortNumber { get; set; }
        string SslPortNumber { get; set; }
        bool IsSslActicated { get; set; }
        bool IsHttpDeactivated { get; set; }
        string SubscriptionPollingIntervalsMs { get; set; }
        byte[] CertificateFileContent { get; set; }
        string WebserverFileName { get; }

        ushort FirstDataSdbNumber { get; }
        string OrginalCertificatePath { get; set; }

        string TreeCaption { get; }

        XElement GetConfigAsXml();
        void LoadConfigFromXml(XElement webserverConfig);
    }
}
