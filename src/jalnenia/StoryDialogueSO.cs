using System.Collections.Generic;
using UnityEngine;

namespace jalnenia
{
    /// <summary>
    /// A story dialogue. As a scene of a scenario (Data/Story/&lt;scenario&gt;/, in file-name order) it
    /// also carries the action identifier the game checks while the scene is current, the fight it
    /// books when its dialogue ends, and the condition that lets the next scene play. Dialogues
    /// built in code (the secretary's analysis) only hold steps.
    /// </summary>
    [CreateAssetMenu(fileName = "StoryScene", menuName = "ScriptableObjects/Story Scene")]
    public class StoryDialogueSO : ScriptableObject
    {
        [SerializeField] private string actionIdentifier;
        [SerializeField] private List<StoryDialogueStep> steps = new List<StoryDialogueStep>();

        [Header("FIGHT")]
        // First name and surname; empty when the scene books no fight.
        [SerializeField] private string[] opponent;
        [SerializeField] private FightType fightType = FightType.LocalMatch;
        [SerializeField] private int fightInDays;
        [SerializeField] private int headPart;
        [SerializeField] private int hairIndex;
        [SerializeField] private int skinColorIndex;
        [SerializeField] private int gloveColorIndex;
        [SerializeField] private int trunksColorIndex;
        [SerializeField] private int bootsColorIndex;
        [SerializeField] private bool mustWin;
        [SerializeField] private bool mustLose;
        [SerializeField] private bool mustWin4Rounds;
        [SerializeField] private bool commemoration;

        [Header("NEXT SCENE")]
        // Days after this scene began when the next one may play; 0 leaves it to the other conditions.
        [SerializeField] private int daysToNextScene;
        // A scenario data key that must reach conditionValue before the next scene plays.
        [SerializeField] private string conditionKey;
        [SerializeField] private int conditionValue;

        public StoryDialogueSO() { }

        public StoryDialogueSO(List<StoryDialogueStep> steps)
        {
            this.steps = steps;
        }

        public string ActionIdentifier => actionIdentifier;
        public List<StoryDialogueStep> Steps => steps;

        public bool HasFight => opponent != null && opponent.Length > 0;
        public string[] Opponent => opponent;
        public FightType FightType => fightType;
        public int FightInDays => fightInDays;
        public int HeadPart => headPart;
        public int HairIndex => hairIndex;
        public int SkinColorIndex => skinColorIndex;
        public int GloveColorIndex => gloveColorIndex;
        public int TrunksColorIndex => trunksColorIndex;
        public int BootsColorIndex => bootsColorIndex;
        public bool MustWin => mustWin;
        public bool MustLose => mustLose;
        public bool MustWin4Rounds => mustWin4Rounds;
        public bool Commemoration => commemoration;

        public int DaysToNextScene => daysToNextScene;
        public string ConditionKey => conditionKey;
        public int ConditionValue => conditionValue;
    }
}
