/*
 * Describes a single HMI display: its size, title, description, background colour or image, and
 * SVG content held as bytes, as an XDocument and as a bitmap byte array. It combines the exchange,
 * element, UI-owner, event-cache, observable and property-tree-group-state contracts, so one
 * display also reports object actions to subscribers and tracks tree group expansion. Its
 * compile-required flag is read-only here and is changed only through SetCompileRequired and
 * ResetCompileRequired. DisplayParameterChanged and PreRunGenerator are the two events it
 * declares, and the generator-facing members sit in the download region.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;
using Pelnolia.VPSystem.VPManagement;
using Pelnolia.VPSystem.VPManagement.CommandManagement;
using Pelnolia.VPSystem.VPManagement.Language;
using Pelnolia.VPSystem.VPObjects.VPActionObjects;
using Pelnolia.VPSystem.VPObjects.VPCollections;
using Pelnolia.VPSystem.VPObjects.VPComponents;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces;
using Pelnolia.VPSystem.VPObjects.VPComponents.Interfaces.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPData;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPElements.Hmi.Export;
using Pelnolia.VPSystem.VPObjects.VPModuls.Hmi.Base;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;
using Pelnolia.VPSystem.VPTypes;
using Pelnolia.VPSystem.VPTypes.BaseTypes;
using Pelnolia.VPSystem.VPTypes.Enumeration;
using Pelnolia.VPSystem.VPTypes.Enumeration.Hardware;
using Pelnolia.VPSystem.VPTypes.Interfaces;
using Pelnolia.VPSystem.VPTypes.Observer;
using ColorFactory = System.Drawing.Color;

namespace Pelnolia.VPSystem.VPObjects.VPElements.Hmi
{
    /// <summary>
    /// Interface class representing a VPHmiDisplay
    /// </summary>
    public interface IVPHmiDisplay : IVPExchangeable, IVPElement, IVPItemUIOwner, IVPGlobalEventCacheOwner, IObservable<EVPObjectAction>, IVPHmiPropertyTreeGroupState
    {
        #region Background
        /// <summary>
        /// Nullable, so null means no background colour is set; the type is the WPF Color from
        /// System.Windows.Media, not System.Drawing.
        /// </summary>
        Color? BackgroundColor { get; set; }
        string BackgroundImageLocation { get; set; }
        byte[] BackgroundImageStream { get; }
        void RemoveBackground();
        void OnChangeDisplayParameter();
        #endregion

        int Height { get; set; }
        int Width { get; set; }
        string Title { get; set; }
        string Description { get; set; }

        /// <summary>
        /// With the set of a new file the display needs to be recompiled - Required by Generator
        /// </summary>
        void SetCompileRequired();
        event EventHandler DisplayParameterChanged;

        #region download Files
        IVPCommands Commands { get; }

        string DisplayName { get; set; }

        IEnumerable<IVPHmiDisplay> HmiDisplays { get; }
        string GenDisplayName { get; set; }
        byte[] SvgContent { get; set; }
        Guid DisplayId { get; }
        byte[] GetContentForGenerator(bool isGeneratorCall);
        event EventHandler<byte[]> PreRunGenerator;
        bool IsStartDisplay { get; set; }
        /// <summary>
        /// withEvent is optional and defaults to true, so a plain call takes the event-raising
        /// path.
        /// </summary>
        void SetStartDisplay(bool withEvent = true);
        #endregion

        /// <summary>
        /// Getter only here, while IVPHmiProject.IsCompileRequired has a setter.
        /// </summary>
        bool IsCompileRequired { get; }
        IVPHmiWebProject OwnerHmiWebProject { get; }

        XDocument SvgContentAsXDocument { get; }

        byte[] SvgContentAsBitmapImage { get; set; }

        void RefreshDisplayContent();        
        void ResetCompileRequired();
        bool CheckIfDisplayContainsString(string searchString);
        bool RemoveNodeFromDisplay(string removeString);
        void SetResourcesUpdated();
        void RemoveAllGuidReferences();
        void RemoveManipulatedItemData();
        IVPLanguageManager LanguageManager { get; }
    }
}
