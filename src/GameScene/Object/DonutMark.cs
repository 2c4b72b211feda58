/*
 * Gimmick with no members of its own; all its behaviour is inherited from Gimmick.
 */
namespace GameScene.Object
{
    public class DonutMark : Gimmick
    {
    }
}
