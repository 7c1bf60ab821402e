using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// The ringside commentator's subtitles. A condition gets a line unless the commentator spoke
    /// less than LINE_GAP seconds ago on the round clock; an urgent condition (and a knockout)
    /// speaks over that. The return value tells whether a line was said, so a hit is commented
    /// once at most.
    /// </summary>
    public static class FightComentator
    {
        public const int LINE_GAP = 3;

        private static readonly Dictionary<FightCommentatorDialogueCondition, string[]> lines =
            new Dictionary<FightCommentatorDialogueCondition, string[]>
            {
                { FightCommentatorDialogueCondition.DealAHit, new[] { "A clean shot!", "That one landed!", "Right on the button!" } },
                { FightCommentatorDialogueCondition.DealACriticalHit, new[] { "What a devastating blow!", "A crushing punch!" } },
                { FightCommentatorDialogueCondition.BoxerDodgesSuccessfully, new[] { "Slipped it!", "Nice head movement!" } },
                { FightCommentatorDialogueCondition.Reach3ComboHits, new[] { "Three in a row!", "A beautiful combination!" } },
                { FightCommentatorDialogueCondition.Reach5ComboHits, new[] { "Five unanswered punches!", "An absolute barrage!" } },
                { FightCommentatorDialogueCondition.BoxerHitsAfterTaking2ComboHits, new[] { "And the answer comes right back!", "Fighting back at once!" } },
                { FightCommentatorDialogueCondition.BoxerIsAt25PercentHealth, new[] { "They're in serious trouble now!", "The legs are going!" } },
                { FightCommentatorDialogueCondition.OnBoxerKOed, new[] { "Down goes the fighter! It's over!", "A knockout!" } }
            };

        private static bool hasSpoken;
        private static int lastLineTimer;

        public static string LastLine { get; private set; } = "";

        public static bool OnConditionTriggered(FightCommentatorDialogueCondition condition, bool urgent, int timer)
        {
            // The clock counts down and starts again at 20 each round, so a higher reading than
            // the last line's means a new round.
            bool quiet = !hasSpoken || timer > lastLineTimer || lastLineTimer - timer >= LINE_GAP;
            if (!quiet && !urgent && condition != FightCommentatorDialogueCondition.OnBoxerKOed)
                return false;

            string[] options = lines[condition];
            LastLine = options[Random.Range(0, options.Length)];
            hasSpoken = true;
            lastLineTimer = timer;

            var scene = Object.FindObjectOfType<FightSceneController>();
            TMP_Text subtitles = scene != null && scene.CommentatorSubtitles != null
                ? scene.CommentatorSubtitles.GetComponentInChildren<TMP_Text>()
                : null;
            if (subtitles != null)
                subtitles.text = LastLine;
            return true;
        }
    }
}
