/*
 * An immutable snapshot of one card from a party-list API record. It holds the ID, system name,
 * level and its maximum, experience values, overlap count, and both skills converted to Skill.
 */
using api;

namespace TeamSelect
{
    public struct TeamCardInfo
    {
        readonly int id;
        readonly string systemName;
        readonly int level;
        readonly int levelMax;
        readonly int exp;
        readonly int expNext;
        readonly int expStart;
        readonly int overlapCount;
        private Skill subSkill;
        private Skill leaderSkill;

        public int ID => id;
        public string SystemName => systemName;
        public int Level => level;
        public int LevelMax => levelMax;
        public int Exp => exp;
        public int ExpNext => expNext;
        public int ExpStart => expStart;
        public int OverlapCount => overlapCount;
        public Skill SubSkill => subSkill;
        public Skill LeaderSkill => leaderSkill;

        public TeamCardInfo(PartyListAPI.CardList card)
        {
            id = card.id;
            systemName = card.systemName;
            level = card.level;
            levelMax = card.levelMax;
            exp = card.exp;
            expNext = card.expNext;
            expStart = card.expStart;
            overlapCount = card.overlapCount;
            // Each skill is copied field by field into a Skill struct, so the snapshot keeps its
            // own values rather than a reference to the API skill objects.
            subSkill = new Skill(card.subSkill);
            leaderSkill = new Skill(card.leaderSkill);
        }

    }
}
