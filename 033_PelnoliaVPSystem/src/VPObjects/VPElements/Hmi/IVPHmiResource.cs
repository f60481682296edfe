using System.Xml.Linq;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    public interface IVPHmiResource : IVPExchangeable
    {
        #region Resource         
        /// <summary>
        /// Read-only identity; the name, path and content can be changed.
        /// </summary>
        string ResourceId { get; }
        string ResourceName { get; set; }
        string ResourcePath { get; set; }
        byte[] ResourceContent { get; set; }
        /// <summary>
        /// Every resource has a content XDocument for Webserver manipulation
        /// If the resource does not require a diffrent content, it's just the same as svgContent
        /// </summary>
        XDocument ResourceContentAsXDocument { get; set; }
        string ResourceExtension { get; set; }
        /// <summary>
        /// Stays set until ResetResourceChanged is called.
        /// </summary>
        bool HasResourceChanged { get; }
        void ResetResourceChanged();
        #endregion

        /// <summary>
        /// The flag decides whether deletion asks for confirmation first.
        /// </summary>
        void DeleteResource(bool withQuerry);     
    }
}
