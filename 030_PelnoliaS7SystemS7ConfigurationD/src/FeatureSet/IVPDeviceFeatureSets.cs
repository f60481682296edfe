/*
 * Declares a device's feature sets, order number and UI configuration. It also declares a visitor
 * with one callback for UI feature groups and one for feature sets, passed in through Accept.
 */
namespace Pelnolia.S7System.S7Configuration.Data.FeatureSet
{
    using System.Collections.Generic;

    public interface IVPDeviceFeatureSets
    {
        IEnumerable<IVPFeatureSet> Features { get; }

        string DeviceOrderNumber { get; }

        IVPFeatureSetUiConfiguration UiConfiguration { get; }

        void Accept(IVPDeviceFeatureSetsVisitor visitor);
    }

    public interface IVPDeviceFeatureSetsVisitor
    {
        void VisitUiFeatureGroup(IVPFeatureGroup uiFeatureGroup);

        void VisitFeatureSet(IVPFeatureSet featureSet);
    }
}
