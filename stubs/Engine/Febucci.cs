// Stand-in for Febucci's Text Animator (namespace Febucci.UI): the typewriter shows its text at
// once on the text component it sits with.
using TMPro;
using UnityEngine;

namespace Febucci.UI
{
    [RequireComponent(typeof(TMP_Text))]
    public class TextAnimatorPlayer : MonoBehaviour
    {
        public void ShowText(string text) => GetComponent<TMP_Text>().text = text;
    }
}
