using System;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// Plays a boxer's animations on the fight clock (scaled time). A one-shot animation holds
    /// the boxer for its length and then raises OnAnimationFinished; when nothing replaces it,
    /// OnNoAnimationsRunning follows. Looping animations (Idle, Tired) never finish.
    /// </summary>
    public class FightBoxerAnimator : MonoBehaviour
    {
        [SerializeField] private Animator animator;

        private float elapsed;
        private bool loop;
        private bool running;
        private bool paused;
        private Boxer boxer;

        public BoxerAnim CurrentAnim { get; private set; } = BoxerAnim.Idle;
        public bool IsPaused => paused;
        public event Action OnAnimationFinished;
        public event Action OnNoAnimationsRunning;

        /// <summary>Length of each one-shot animation in seconds.</summary>
        public static float GetDuration(BoxerAnim anim)
        {
            switch (anim)
            {
                case BoxerAnim.Jab:
                case BoxerAnim.JabLeft:
                case BoxerAnim.JabRight: return 0.35f;
                case BoxerAnim.LeftHook:
                case BoxerAnim.RightHook: return 0.5f;
                case BoxerAnim.BlockHit: return 0.3f;
                case BoxerAnim.HitLeft:
                case BoxerAnim.HitRight:
                case BoxerAnim.CleanHit: return 0.4f;
                case BoxerAnim.DodgeHook:
                case BoxerAnim.DodgeLeft:
                case BoxerAnim.DodgeRight:
                case BoxerAnim.WeaveLeft:
                case BoxerAnim.WeaveRight:
                case BoxerAnim.Step:
                case BoxerAnim.Duck: return 0.35f;
                case BoxerAnim.KO: return 1.2f;
                case BoxerAnim.DeclaredWinner:
                case BoxerAnim.DeclaredLoser: return 1.5f;
                default: return 0.5f;
            }
        }

        public void SetupSpritesheets(Boxer boxer)
        {
            this.boxer = boxer;
        }

        public void Play(BoxerAnim anim, bool loop = false)
        {
            CurrentAnim = anim;
            this.loop = loop;
            elapsed = 0f;
            running = true;
            if (animator) animator.Play(anim.ToString());
        }

        public void SetIdle()
        {
            Play(BoxerAnim.Idle, true);
        }

        public void Pause()
        {
            paused = true;
        }

        public void Resume()
        {
            paused = false;
            if (!running)
                OnNoAnimationsRunning?.Invoke();
        }

        private void Update()
        {
            if (paused || !running || loop) return;

            elapsed += Time.deltaTime;
            if (elapsed < GetDuration(CurrentAnim)) return;

            BoxerAnim finished = CurrentAnim;
            running = false;
            OnAnimationFinished?.Invoke();

            // The KO clip's animation event: a knockout that has ended the match goes on to the
            // fight scene's PauseKOAnimation.
            FightSceneController fight = finished == BoxerAnim.KO ? FindObjectOfType<FightSceneController>() : null;
            if (fight != null && !fight.IsMatchOngoing)
                fight.StartCoroutine(fight.PauseKOAnimation());

            // Nothing took over from the finished animation (a KO stays down).
            if (!running && CurrentAnim == finished)
                OnNoAnimationsRunning?.Invoke();
        }
    }
}
