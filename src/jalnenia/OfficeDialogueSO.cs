namespace jalnenia
{
    using System;
    using UnityEngine;

    /// <summary>
    /// A short office scene between a boxer and the manager: its lines in order and the ambiance
    /// that plays under it (null for none). "{boxer}" in a line stands for the boxer's first name.
    /// </summary>
    [CreateAssetMenu(fileName = "OfficeDialogue", menuName = "ScriptableObjects/Office/Office Dialogue")]
    public class OfficeDialogueSO : ScriptableObject
    {
        [Serializable]
        public class Line
        {
            public bool boxerSpeaks;
            [TextArea] public string text;
        }

        public string Ambiance;
        [SerializeField] private Line[] lines = new Line[0];

        public Line[] Lines => lines;
    }
}
