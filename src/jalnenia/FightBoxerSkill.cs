/*
 * Setup subscribes OnRoundTimer only for a boxer with innate skills and picks one trigger second;
 * each tick checks that second and the fight state before forcing a punch.
 */
using System.Collections.Generic;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A boxer's innate skill in the ring: once the round clock reaches the skill's second, the
    /// boxer throws an unavoidable hook. It listens to the round timer from Setup until
    /// UnsubscribeToRoundTimerEvent.
    /// </summary>
    public class FightBoxerSkill : MonoBehaviour
    {
        private FightSceneController controller;
        private FightBoxerController boxerController;
        private bool subscribed;
        private int triggerSecond;

        public void Setup(FightSceneController controller)
        {
            // Drops any earlier subscription first, so calling Setup again never attaches
            // OnRoundTimer twice.
            UnsubscribeToRoundTimerEvent();
            this.controller = controller;
            boxerController = GetComponent<FightBoxerController>();

            IList<Skill> skills = boxerController.Boxer.GetInnateSkills();
            // Without innate skills the boxer stays unsubscribed, so OnRoundTimer never indexes an
            // empty list.
            if (skills == null || skills.Count == 0) return;

            // The integer Range excludes its maximum, so the second is 3 to 17.
            triggerSecond = Random.Range(3, 18);
            controller.RoundTimer += OnRoundTimer;
            subscribed = true;
        }

        public void UnsubscribeToRoundTimerEvent()
        {
            if (subscribed && controller != null)
                controller.RoundTimer -= OnRoundTimer;
            subscribed = false;
        }

        private void OnRoundTimer(int timer)
        {
            if (timer != triggerSecond || !controller.IsFightOngoing || boxerController.CurHP <= 0) return;
            // If either boxer is busy, that second's chance passes unused.
            if (!boxerController.IsIdle || !boxerController.OpposingBoxer.IsIdle) return;

            IList<Skill> skills = boxerController.Boxer.GetInnateSkills();
            // The drawn skill only names the log line; ForcePunch(false) is the same for every
            // skill.
            Skill skill = skills[Random.Range(0, skills.Count)];
            Debug.Log($"Skill: {boxerController.Boxer.GetFullName()} uses {skill.prefix} {skill.suffix}");
            boxerController.ForcePunch(false);
        }
    }
}
