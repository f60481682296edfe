/*
 * Produces position data for the first, last and current editor position, turns position data and
 * a text range into a readable description, and compares two positions, returning an int.
 */
using Pelnolia.S7System.S7Block.Search;
using Pelnolia.VPSystem.VPTypes.BaseTypes;

namespace Pelnolia.S7System.Interfaces
{
    public interface IVPEditorPositionSerializer
    {
        IVPEditorPositionData GetSerializedDataForFirstPosition();
        IVPEditorPositionData GetSerializedDataForLastPosition();
        IVPEditorPositionData GetSerializedDataForCurrentPosition();
        string GetHumanReadablePositionDescription(IVPEditorPositionData positionData, VPTextRange textRange);
        int CompareSerializedPositions(IVPEditorPositionData first, IVPEditorPositionData second);

    }
}
