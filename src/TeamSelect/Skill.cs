/*
 * An immutable value type holding one skill's name, description, level, effect, type, value and
 * icon. Its two constructors copy the same seven fields from either a sub-skill or a leader-skill
 * API record, so code that reads a Skill sees both kinds the same way.
 */
using api;

namespace TeamSelect
{
    public struct Skill {
        private readonly string name;
        private readonly string desc;
        private readonly int level;
        private readonly string effect;
        private readonly int type;
        private readonly int value;
        private readonly string icon;

        public string Name => name;
        public string Desc => desc;
        public int Level => level;
        public string Effect => effect;
        public int Type => type;
        public int Value => value;
        public string Icon => icon;

        public Skill(PartyListAPI.SubSkill subskill)
        {
            name = subskill.name;
            desc = subskill.desc;
            level = subskill.level;
            effect = subskill.effect;
            type = subskill.type;
            value = subskill.value;
            icon = subskill.icon;
        }

        public Skill(PartyListAPI.LeaderSkill leaderSkill)
        {
            name = leaderSkill.name;
            desc = leaderSkill.desc;
            level = leaderSkill.level;
            effect = leaderSkill.effect;
            type = leaderSkill.type;
            value = leaderSkill.value;
            icon = leaderSkill.icon;
        }
    }
}
