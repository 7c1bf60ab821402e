using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A layout built around the list of the agency's boxers.
    /// </summary>
    public abstract class BoxerListLayout : LayoutController
    {
        [SerializeField] protected BoxerListUI boxerListUI;

        protected override void Start()
        {
            base.Start();
            if (boxerListUI == null)
                boxerListUI = GetComponentInChildren<BoxerListUI>(true);
        }
    }
}
