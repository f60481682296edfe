using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Pelnolia.S7System.S7Configuration.ExternalDefinitions;

namespace Pelnolia.Fieldbus.VPGsdmlParser.Model.GsdmlFile.GsdmlObjects
{
    /// <summary>
    /// Representaion of defined NetX datatypes. t. <c>ValueItem</c>. (Only needeed for ExtConstValues).
    /// </summary>
    internal class VPValueItem : VPGsdmlObject, IVPExternalParameterValueItem
    {
        /// <summary>
        /// Id of value item.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Id for help text in text segment of gsdml file.
        /// </summary>
        public string HelpTextId { get; set; }
        
        /// <summary>
        /// Name of Value item.
        /// </summary>
        public string HelpText => OwnerGsdmlFile.GetText(HelpTextId);

        /// <summary>
        /// Assignments list of type <see cref="VPValueItemAssign"/>/
        /// </summary>
        public List<IVPExternalParameterValueAssign> Assignments { get; set; }

        /// <summary>
        /// Ctor of <see cref="VPValueItem"/> under node <paramref name="owner"/>
        /// </summary>
        /// <param name="owner">owner node of type <see cref="VPGsdmlFile"/></param>
        public VPValueItem(VPGsdmlFile owner) : base(owner)
        {
        }

        /// <summary>
        /// <see cref="VPGsdmlObject.Parse"/>
        /// </summary>
        /// <returns></returns>
        public override bool Parse()
        {
            if (!base.Parse())
            {
                return false;
            }
            if (RootObject == null)
            {
                return false;
            }

            // Get ID here
            Id = GetAttribute(RootObject, "ID");
            // When there is no Help element, xNode may be null. HelpTextId then depends on how
            // GetAttribute handles a null element.
            XElement xNode = SelectElement(RootObject, "Help");
            HelpTextId = GetAttribute(xNode, "TextId");

            // Value Item content
            Assignments = new List<IVPExternalParameterValueAssign>();
            XElement xtAssignments = SelectElement(RootObject, "Assignments");
            if (xtAssignments != null)
            {
                foreach (XElement xNodeAssign in xtAssignments.Nodes().OfType<XElement>())
                {
                    // Only Assign children count. Other elements under Assignments are skipped.
                    if (xNodeAssign.Name.LocalName != "Assign")
                    {
                        continue;
                    }
                    VPValueItemAssign assignment = new VPValueItemAssign(OwnerGsdmlFile);
                    assignment.RootObject = xNodeAssign;
                    // The result of Parse is ignored, so the assignment is added even when its
                    // parse fails.
                    assignment.Parse();
                    Assignments.Add(assignment);
                }
            }

            return true;

        }
    }
}
