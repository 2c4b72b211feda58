/*
 * Abstract skill base pairing an input sub-skill with an animation manager.
 */
namespace GameScene.Skill
{
	public abstract class PieceGetterForSkill : Skill
	{
		public SubSkillNeedInput skill;
		public DesignationSkillAnimationManager anim;
		
		public abstract void Operate (int n, bool h);
	}
}
