using System.Collections;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The short loading cover shown while the boxers are set up; it lifts itself after a moment.
    /// </summary>
    public class FightSimpleLoading : MonoBehaviour
    {
        [SerializeField] private float showTime = 0.5f;

        private void OnEnable()
        {
            StartCoroutine(HideRoutine());
        }

        private IEnumerator HideRoutine()
        {
            yield return new WaitForSecondsRealtime(showTime);
            gameObject.SetActive(false);
        }
    }
}
