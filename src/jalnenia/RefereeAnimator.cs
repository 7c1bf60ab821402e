using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The referee's call at the end of a match: raising the player's or the opponent's hand, or
    /// both for a draw.
    /// </summary>
    public class RefereeAnimator : MonoBehaviour
    {
        [SerializeField] private Animator animator;

        public RefereeAnim CurrentAnim { get; private set; }
        public bool IsLooping { get; private set; }
        public bool IsPaused { get; private set; }

        public void Play(RefereeAnim anim, bool loop)
        {
            CurrentAnim = anim;
            IsLooping = loop;
            IsPaused = false;
            if (animator) animator.Play(anim.ToString());
        }

        public void Pause()
        {
            IsPaused = true;
        }
    }
}
