namespace jalnenia
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// The office's main menu: gym, schedule, recruitment, clock-out, boxers, trinkets,
    /// achievements and records. Selectables lists its buttons, the first being the default
    /// selection.
    /// </summary>
    public class OfficeMainLayout : LayoutController
    {
        [SerializeField] private Selectable[] selectables = new Selectable[0];
        [SerializeField] private Selectable recruitmentButton;

        public Selectable[] Selectables => selectables;

        public override void HighlightSelectable()
        {
            if (LastSelection == null && firstSelected == null && selectables.Length > 0)
                LastSelection = selectables[0].gameObject;

            base.HighlightSelectable();
        }

        /// <summary>
        /// Sends the player to recruitment when the agency has no boxer left: the recruitment
        /// button is selected and the player is told why.
        /// </summary>
        public void OnSelectBoxerRecruitment()
        {
            LastSelection = recruitmentButton.gameObject;
            App.InputManager.StoreSelection(recruitmentButton.gameObject);
            App.AlertManager.ShowAlert("Recruitment", "Your agency has no boxers left. Recruit a new boxer to carry on.", "Continue", null, recruitmentButton.gameObject);
        }
    }
}
