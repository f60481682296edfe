/*
 * Carries the filter values one data-accessor read is made with: identifiers by Guid or integer
 * link, text fields such as name, type, category, group and sort, user session and account data,
 * and the requested sub-context. Each constructor fills the fields it takes and sets the other
 * text filters among Name, Basetype, Type, Category, Group and Sort to empty strings, and sets
 * SubContext to UnKnown. Class, Computer and Session stay null, the Guid fields stay null unless
 * given, and the integer links stay 0.
 */
using System;

namespace Pelnolia.VPSystem.VPManagement
{
    public class VPDataAccessorReadArguments
    {
        /// <summary>
        /// Nullable, so an absent identifier can be told apart from Guid.Empty.
        /// </summary>
        public Guid? Id { get; set; }
        public Guid? OwnerId { get; set; }
        public Guid? DataTemplateId { get; set; }
        /// <summary>
        /// Integer links stay 0 whenever a constructor does not set them, so 0 is how an unset link
        /// appears.
        /// </summary>
        public int Link { get; set; }
        public int OwnerLink { get; set; }
        public int ParentLink { get; set; }
        public int DataTemplateLink { get; set; }
        public int DataTemplateBaseLink { get; set; }
        public string Name { get; set; }
        public string Class { get; set; }
        public string Basetype { get; set; }
        public string Type { get; set; }
        public string Category { get; set; }
        public string Group { get; set; }
        public string Sort { get; set; }
        public string Computer { get; set; }
        public string Session { get; set; }
        /// <summary>
        /// Both enum properties are left at their zero value by every constructor.
        /// </summary>
        public VPTypes.Enumeration.EVPLogOnStatus LogOnStatus { get; set; }
        public VPTypes.Enumeration.EVPUserAccountType AccountType { get; set; }
        /// <summary>
        /// Set explicitly to UnKnown, which is also the enum's zero value.
        /// </summary>
        public VPAccessorDataContext.EVPDataSourceSubContext SubContext { get; set; }


        public VPDataAccessorReadArguments()
        {
            Name = "";
            Basetype = "";
            Type = "";
            Category = "";
            Group = "";
            Sort = "";
            SubContext = VPAccessorDataContext.EVPDataSourceSubContext.UnKnown;
        }
        /// <summary>
        /// Only Id is taken from the argument; OwnerId and DataTemplateId stay null.
        /// </summary>
        public VPDataAccessorReadArguments(Guid id)
        {
            Id = id;
            Name = "";
            Basetype = "";
            Type = "";
            Category = "";
            Group = "";
            Sort = "";
            SubContext = VPAccessorDataContext.EVPDataSourceSubContext.UnKnown;
        }
        public VPDataAccessorReadArguments(int link)
        {
            Link = link;
            Name = "";
            Basetype = "";
            Type = "";
            Category = "";
            Group = "";
            Sort = "";
            SubContext = VPAccessorDataContext.EVPDataSourceSubContext.UnKnown;
        }
        /// <summary>
        /// The name is stored as given, so a null argument leaves Name null while the other text
        /// filters are empty strings.
        /// </summary>
        public VPDataAccessorReadArguments(string name)
        {
            Name = name;
            Basetype = "";
            Type = "";
            Category = "";
            Group = "";
            Sort = "";
            SubContext = VPAccessorDataContext.EVPDataSourceSubContext.UnKnown;
        }
        public VPDataAccessorReadArguments(string name, string basetype, string type)
        {
            Name = name;
            Basetype = basetype;
            Type = type;
            Category = "";
            Group = "";
            Sort = "";
            SubContext = VPAccessorDataContext.EVPDataSourceSubContext.UnKnown;
        }
        /// <summary>
        /// Delegates to the six-argument constructor with empty group and sort.
        /// </summary>
        public VPDataAccessorReadArguments(string name, string basetype, string type, string category)
            : this(name, basetype, type, category, "", "")
        {
        }
        public VPDataAccessorReadArguments(string name, string basetype, string type, string category, string group, string sort)
        {
            Name = name;
            Basetype = basetype;
            Type = type;
            Category = category;
            Group = group;
            Sort = sort;
            SubContext = VPAccessorDataContext.EVPDataSourceSubContext.UnKnown;
        }
    }
}
