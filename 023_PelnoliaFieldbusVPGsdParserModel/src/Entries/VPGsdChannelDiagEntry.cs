/*
 * Wraps one parsed simple entry as a channel diagnostic: its integer key info becomes the error
 * value and its value text becomes the description.
 */
namespace Pelnolia.Fieldbus.VPGsdParser.Model.Entries
{
    public class VPGsdChannelDiagEntry
    {
        public short ErrorValue { get; private set; }

        public string Text { get; private set; }

        public VPGsdChannelDiagEntry(VPGsdSimpleEntry simpleGsdEntry)
        {
            ErrorValue = (short)simpleGsdEntry.IntKeyInfo;
            Text = simpleGsdEntry.StringValueOnly;
        }

    }
}
