/*
 * Maps an EVPCodeNoteStatus to its UI text through the controls language manager. It passes a
 * fixed text id and a German fallback string for each of the four handled statuses.
 */
using Pelnolia.Controls.Language;
using Pelnolia.VPSystem.VPTypes.Enumeration;

namespace Pelnolia.Controls.Extensions
{
    public static class VPCodeNoteStatusExtensions
    {
        public static string GetUIDisplayText(this EVPCodeNoteStatus status)
        {
            switch (status)
            {
                case EVPCodeNoteStatus.NotStarted:
                    return VPControlsLanguageManager.Instance.GetText(80_000_014, "@Nicht begonnen");
                    
                case EVPCodeNoteStatus.InProgress:
                    return VPControlsLanguageManager.Instance.GetText(80_000_015, "@In Bearbeitung");

                case EVPCodeNoteStatus.Completed:
                    return VPControlsLanguageManager.Instance.GetText(80_000_016, "@Abgeschlossen");

                case EVPCodeNoteStatus.Resubmit:
                    return VPControlsLanguageManager.Instance.GetText(80_000_017, "@Auf Wiedervorlage");
            }

            // Any status outside the four cases returns null, so callers must cope with a missing
            // text.
            return null;
        }
    }
}
