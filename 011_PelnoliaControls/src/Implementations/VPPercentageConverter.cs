using ActiproSoftware.Windows.Data;

namespace Pelnolia.Controls.Implementations
{
    ///<summary>Wandelt ein übergebenes Double in Prozent um.</summary>
    public class VPPercentageConverter : PercentageConverter
	{
	}
}
