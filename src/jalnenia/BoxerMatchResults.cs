/*
 * A boxer's last fight type and outcome.
 */
using System;

namespace jalnenia
{
    [Serializable]
    public class BoxerMatchResults
    {
        public FightType fightType;
        public FightResult fightResult;
    }
}
