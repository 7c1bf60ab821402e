// Stand-in for Febucci's Text Animator (namespace Febucci.UI): the typewriter shows its text at
// once on the text component it sits with (one is added when missing) and reports it shown.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI
{
    [RequireComponent(typeof(TMP_Text))]
    public class TextAnimator : MonoBehaviour
    {
        public bool allLettersShown { get; internal set; } = true;
        public TMP_Text tmproText => GetComponent<TMP_Text>();
        public void SetText(string text, bool hideText)
        {
            var t = tmproText;
            if (t != null) t.text = text;
            allLettersShown = !hideText;
        }
    }

    [RequireComponent(typeof(TextAnimator))]
    public class TextAnimatorPlayer : MonoBehaviour
    {
        [Serializable] public class CharEvent : UnityEvent<char> { }

        public UnityEvent onTextShowed = new UnityEvent();
        public UnityEvent onTypewriterStart = new UnityEvent();
        public UnityEvent onTextDisappeared = new UnityEvent();
        public CharEvent onCharacterVisible = new CharEvent();
        public bool useTypeWriter = true;
        public bool startTypewriterMode = true;

        public TextAnimator textAnimator => GetComponent<TextAnimator>();
        public bool isShowingText { get; private set; }

        public void ShowText(string text)
        {
            var animator = textAnimator ?? gameObject.AddComponent<TextAnimator>();
            animator.SetText(text, false);
            onTypewriterStart.Invoke();
            foreach (var c in text ?? "") onCharacterVisible.Invoke(c);
            isShowingText = false;
            onTextShowed.Invoke();
        }
        public void StartShowingText(bool restart = false) { }
        public void StopShowingText() { }
        public void SkipTypewriter() { if (textAnimator != null) textAnimator.allLettersShown = true; }
        public void StartDisappearingText() { }
        public void StopDisappearingText() { }
    }
}
