using System;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// One line of a story dialogue: who says what, the sound played with it, the speaker's
    /// animation and the pictures shown (a null sprite keeps the one already shown).
    /// </summary>
    [Serializable]
    public class StoryDialogueStep
    {
        public string text;
        public string speaker;
        public string sound;
        public string animation;
        public Sprite background;
        public Sprite portrait;

        public StoryDialogueStep() { }

        public StoryDialogueStep(string text, string speaker, string sound, string animation, Sprite background, Sprite portrait)
        {
            this.text = text;
            this.speaker = speaker;
            this.sound = sound;
            this.animation = animation;
            this.background = background;
            this.portrait = portrait;
        }
    }
}
