/*
 * A booked fight: its type, the boxer by id, the arena and the story-mode flag. customArena keeps
 * its default unless set after construction.
 */
using System;

namespace jalnenia
{
    [Serializable]
    public class Fight
    {
        public string scheduledBoxerId;
        public FightType fightType;
        public CustomArenaType customArena;
        public bool isStoryMode;

        public Fight(FightType fightType, string scheduledBoxerId, bool isStoryMode = false)
        {
            this.fightType = fightType;
            this.scheduledBoxerId = scheduledBoxerId;
            this.isStoryMode = isStoryMode;
        }
    }
}
