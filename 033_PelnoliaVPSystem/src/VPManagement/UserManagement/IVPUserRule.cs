/*
 * Domain-level rule with name, ids and description; RuleType uses the same enum as an account's
 * AccountType.
 */
using System;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.VPSystem.VPManagement.UserManagement
{
    public interface IVPUserRule : IVPCreatableDataSourceObject, IVPWriteableObject, IVPReadableObject
    {
        IVPDescriptionInfo Description { get; set; }
        Guid Id { get; set; }
        int Link { get; set; }

        string Name { get; set; }

        EVPUserAccountType RuleType { get; set; }
        string ToString();
    }
}
