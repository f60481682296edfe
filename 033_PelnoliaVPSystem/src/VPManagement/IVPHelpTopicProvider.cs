using System;

namespace Pelnolia.VPSystem.VPManagement
{
    /// <summary>
    /// HelpTopic-Provider, z.B: application, page, control, folder, AlarmList-etc.
    /// for (Netto-) Navigation Topics
    /// </summary>
    public interface IVPHelpTopicProvider
    {
        /// <summary>
        /// Identify itself by key for example: 
        /// PageTopicKey
        /// ApplicationTopicKey
        /// TreeFolder-ComponentsKey
        /// TreeFolder-NetPlanKey
        /// TreeFolder-EthernetNodeKey
        /// TreeFolder-AlarmListKey
        /// TreeFolder-BackupKey
        /// TreeFolder-WorkingJournalKey
        /// TreeFolder-PlantAssetsKey
        /// KnowHowProtect-Topic
        /// </summary>
        /// <remarks>Implementor is responsible for correct key naming for implementing helptopic</remarks>
        string HelpTopicKey { get; }

        /// <summary>
        /// Is this helpsource a catalog folder
        /// </summary>
        bool IsCatalogFolder { get; }
        
        /// <summary>
        /// Gets or sets the component id if the IsCatalogFolder equals true
        /// </summary>        
        Guid CatalogId { get; set; }
    }
}
