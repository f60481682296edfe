/*
 * Exchangeable reference model that lists assignments, with a settable filter, a reference-list
 * change notification, and an update from a list of complex assignments.
 */
using System.Collections.Generic;
using Pelnolia.VPSystem.VPObjects.VPProjectManagement;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPAssignmentList : IVPReferenceModel, IVPExchangeable
    {
        void OnReferenceListChanged();

        IVPAssignmentListFilter Filter { get; set; }

        void UpdateAssignmentList(IList<IVPComplexAssignment> assignments);
    }
}
