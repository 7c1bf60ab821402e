namespace jalnenia
{
    using System.Text;
    using TMPro;
    using UnityEngine;

    /// <summary>
    /// The career's records: each one's best value and the boxer holding it. Escape or the back
    /// button returns to the office.
    /// </summary>
    public class RecordSelectionLayout : LayoutController
    {
        [SerializeField] private TMP_Text listText;

        public override void OnActivated()
        {
            Refresh();
            base.OnActivated();
        }

        private void Refresh()
        {
            StringBuilder sb = new StringBuilder();

            foreach (Record record in RecordManager.Records)
            {
                sb.Append(LocalizationManager.RealtimeTextLocalization(record.Name)).Append(": ");
                if (record.HasValue)
                    sb.Append(record.Value).Append(" - ").Append(record.Holder);
                else
                    sb.Append("--");
                sb.AppendLine();
            }

            listText.text = sb.ToString().TrimEnd();
        }
    }
}
