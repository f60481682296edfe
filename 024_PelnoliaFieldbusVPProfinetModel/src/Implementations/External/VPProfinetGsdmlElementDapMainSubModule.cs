/*
 * Models a GSDML device-access-point main submodule as a VP element that finds its variable and
 * parameter elements among its own child items. The constructor passes everything to the base I/O
 * element. Both overrides rescan the sub-item list on every read, with no caching.
 */
namespace Pelnolia.Fieldbus.VPProfinet.Model.Implementations.External 
{
   using Pelnolia.VPSystem.VPObjects;
   using System.Diagnostics.CodeAnalysis;
   using System.Linq;
   using Pelnolia.VPSystem.VPObjects.VPElements;
   using Pelnolia.VPSystem.VPObjects.VPData;
   using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

   [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Model"), 
   SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649:FileNameMustMatchTypeName", Justification = "path in git-repo"),
   SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1118:ParameterMustNotSpanMultipleLines", Justification = "for Code-Generator")]
   public class VPProfinetGsdmlElementDapMainSubModule : VPProfinetGsdmlElementIo, IVPElementIoDeviceComponent
   {
      #region ctor
      public VPProfinetGsdmlElementDapMainSubModule(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
         : base(owner, data, ownerProject)
      {
      }
      #endregion

      public override IElemVariables ElemVariables
      {
         get
         {
            // Only the first child that implements IElemVariables is used; with none present the
            // property returns null, so callers must check for it.
            return this.SubItems.OfType<IElemVariables>().FirstOrDefault();
         }
      }

      public override IElemParameter ElemParameter
      {
         get
         {
            // Same rule as ElemVariables: the first matching child, or null.
            return this.SubItems.OfType<IElemParameter>().FirstOrDefault();
         }
      }
   }
}
