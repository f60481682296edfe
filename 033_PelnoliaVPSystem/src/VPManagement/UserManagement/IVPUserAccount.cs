/*
 * Domain-level account with a type, a uint level, a description and the rules it grants.
 */
using System;
using System.Collections.Generic;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.UserManagement
{
    public interface IVPUserAccount : IVPCreatableDataSourceObject, IVPWriteableObject, IVPReadableObject
    {
        EVPUserAccountType AccountType { get; set; }

        IVPDescriptionInfo Description { get; set; }

        Guid Id { get; set; }
        uint Level { get; set; }

        int Link { get; set; }

        string Name { get; set; }

        /// <summary>
        /// A List that callers can change in place, while FunctionRules and SecurityRules below are
        /// read-only sequences.
        /// </summary>
        List<IVPUserRule> Rules { get; }

        IEnumerable<IVPUserRule> FunctionRules { get; }

        IEnumerable<IVPUserRule> SecurityRules { get; }
    }
}
