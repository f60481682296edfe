/*
 * Declares the HMI configuration contract, which is both an observer and disposable. It groups the
 * webserver configuration, webserver file container, file export helper and user administration
 * behind read-only getters. Init takes the stored item data configuration, and Exchange takes a
 * configuration together with the project translations. Other calls build config files, generate
 * webserver files through a display generator supplied by the caller, and create download objects
 * from a PLC on-board project; a settable PlcHmiOnBoardDownloadObjects sequence sits beside them.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Export;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Generator;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Webserver;
using Pelnolia.VPSystem.VPObjects.VPModuls;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPTypes.Observer;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiConfiguration : IVPObserver, IDisposable
    {
        IVPHmiComponent HmiComponent { get; }
        IVPHmiWebserverConfiguration WebserverConfiguration { get; }
        IVPHmiWebserverFileContainer WebserverFileContainer { get; }
        IVPHmiFileExport HmiFileExportHelper { get; }

        IEnumerable<IVPDownloadObject> PlcHmiOnBoardDownloadObjects { get; set; }

        /// <summary>
        /// Returns tar content as bytes, the same type as
        /// IVPHmiFileExport.GetHmiProjectAsTarFileByteArray.
        /// </summary>
        byte[] HmiProjectAsTarFileByteArray { get; }
        IVPHmiUserAdministration HmiUserAdministration { get; }

        void Exchange(VPItemDataConfiguration configurations, IVPHmiTranslations hmiTranslations);
        void Init(VPItemDataConfiguration dbConfigs);
        void CreateConfigFiles(bool isEmbeddedWebserver = false);
        void GenerateWebserverFiles(IVPHmiDisplayGenerator displayGenerator);
        void CreatePlcHmiOnBoardDownloadObjects(IVPHmiPlcOnBoardProject hmiPlcOnBoardProject);
        string GetWebvisuApiVersion();
    }
}
