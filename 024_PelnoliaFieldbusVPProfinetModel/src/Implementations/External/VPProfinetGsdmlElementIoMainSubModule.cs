/*
 * Models a GSDML I/O main submodule whose variable and parameter elements are found among the
 * children of its owning item, not its own. The constructor passes everything to the base I/O
 * element. Each read rescans the owner's list, with no caching.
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
   public class VPProfinetGsdmlElementIoMainSubModule : VPProfinetGsdmlElementIo, IVPElementIoPnExt
   {
      #region ctor
      public VPProfinetGsdmlElementIoMainSubModule(IVPItemOwner owner, IVPItemDataObject data, IVPProject ownerProject)
         : base(owner, data, ownerProject)
      {
      }
      #endregion

      public override IElemVariables ElemVariables
      {
         get
         {
            // Searches ItemOwner's sub-items, so the result depends on the owner: the first
            // IElemVariables there is returned, or null when there is none.
            return this.ItemOwner.SubItems.OfType<IElemVariables>().FirstOrDefault();
         }
      }

      public override IElemParameter ElemParameter
      {
         get
         {
            // The same owner-level search as ElemVariables; it returns null when the owner holds
            // no IElemParameter.
            return this.ItemOwner.SubItems.OfType<IElemParameter>().FirstOrDefault();
         }
      }
   }
}
