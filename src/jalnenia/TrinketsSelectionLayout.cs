/*
 * Rewrites the list text on every activation, reading trinkets, boxers and the current date fresh
 * from GameData, so nothing is kept between visits.
 */
namespace jalnenia
{
    using System.Linq;
    using System.Text;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// The agency's trinkets: each one's name, what it does, the fights it has left and the boxer
    /// wearing it today. Escape or the back button returns to the office.
    /// </summary>
    public class TrinketsSelectionLayout : LayoutController
    {
        [SerializeField] private TMP_Text listText;

        public override void OnActivated()
        {
            Refresh();
            base.OnActivated();
        }

        private void Refresh()
        {
            var trinkets = GameData.GetOwnedTrinkets();

            if (trinkets.Count == 0)
            {
                listText.text = LocalizationManager.RealtimeTextLocalization("No trinkets yet.");
                return;
            }

            StringBuilder sb = new StringBuilder();
            foreach (Trinket trinket in trinkets)
            {
                // Without text data the raw Name stands alone, with no effect part.
                if (TrinketTextSO.TryGetText(trinket, out string displayName, out _, out string effect, out _))
                    sb.Append(displayName).Append(" - ").Append(effect);
                else
                    sb.Append(trinket.Name);

                // Remaining fights are the maximum uses minus TimesUsed: with a maximum of 5 and 2
                // uses the line ends in "(3 fights left)".
                sb.Append(" (").Append(App.GameManager.TRINKET_MAX_USES - trinket.TimesUsed).Append(' ')
                    .Append(LocalizationManager.RealtimeTextLocalization("fights left")).Append(')');

                Boxer wearer = GameData.GetOwnedBoxers().FirstOrDefault(b => b.GetId() == trinket.EquippedBoxerId);
                // A wearer is named only when the equipped date is today; an id left over from an
                // earlier day shows nobody.
                if (wearer != null && trinket.EquippedDate == GameData.GetCurrentDate())
                    sb.Append(", ").Append(LocalizationManager.RealtimeTextLocalization("worn by")).Append(' ').Append(wearer.GetFullName());

                sb.AppendLine();
            }
            // TrimEnd drops the line break after the last trinket.
            listText.text = sb.ToString().TrimEnd();
        }
    }
}
