// Stand-in for a hot-fix script (the DLLProject assembly): a gimmick class the catalogue names as "HotFix.#Block", run through ILRuntime's adaptor.
using GameScene.Object;

namespace HotFix
{
    /// <summary>A block that breaks at the first hit.</summary>
    public class Block : Gimmick
    {
        public override void Damage(int x, int y)
        {
            Container.Delete();
        }
    }
}
