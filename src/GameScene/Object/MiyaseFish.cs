/*
 * A gimmick that switches between an idle and an active look, and that releases a fish gimmick
 * below itself when hit while active. sozai[0] is the active flag and also the sprite index,
 * sozai[1] counts turns toward activation, and sozai[2] holds the remaining active turns.
 * BeginOfTurn decrements sozai[2], and EndOfTurn activates or deactivates the piece and then
 * refreshes the image.
 */
using GameScene.Manager;
using UnityEngine;
using UnityEngine.Serialization;

namespace GameScene.Object
{
    public class MiyaseFish : Gimmick
    {
        /// <summary>
        /// Set in InitProcessInside when the particle object exists; if it does not,
        /// MiyaseChangeImage draws nothing.
        /// </summary>
        private SpriteRenderer sozaiRender;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // The visible image comes from the particle object parented to the Animator, so the
            // piece's own sprite is cleared.
            Render.sprite = null;

            GameObject obj = PieceManager.action.InstantiateParticle(Position, Pa[0], -5f, Animator.transform); // Pencil

            if (obj)
            {
                sozaiRender =  obj.GetComponent<SpriteRenderer>();
                sozaiRender.transform.localPosition = new Vector3(0f, -0.5f, -1f);
                MiyaseChangeImage();
            }
        }

        public override void SaveDataFukki()
        {
            // Re-applies the sprite to match the sozai values restored from saved data.
            MiyaseChangeImage();
        }

        /*
         * ギミック側からダメージを与える
         */

        public override void GimmickDamage(Piece gim = null)
        {
            Damage();
        }

        /*
         * ギミックが隣接している状態でマッチした際に呼ばれる処理
         */
        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }

        public override void SkillAction()
        {
        }

        public override void SkillDamage()
        {
            Damage();
        }

        public override void SkillDelete()
        {
            Damage();
        }

        public override void SkillWait(int wait = 1)
        {
            ActiveMiyase(wait);
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        private new void Damage()
        {
            int ran = Random.Range(0, 3);
            PlaySound(0, ran);
            
            // Every hit plays a sound, but only an active piece spawns a fish, and spawning does
            // not deactivate it.
            if (sozai[0] != 1)
            {
                return;
            }
            
            // サカナ出現
            
            PlaySound(1, 5); // 出現再生

            PieceManager.action.InstantiateParticle(new Vector3(Position.x, Position.y - 0.5f), Pa[2], -5f); // FishMove
            // The fish is created outside the grid and then placed one unit below this piece.
            Piece p = PieceManager.CreateGimmickAtOutOfRange(Tg[0], GridManager.create.GetPieceParent);
            p.transform.localPosition = new Vector3(Position.x, Position.y - 1);
            p.CheckTargetDie(true, 0, 1);
        }

        public override void EndOfTurn()
        {
            sozai[1] += 1;
            if (sozai[0] != 1)
            {
                int ran = Random.Range(0, 100);
                // Activates when the counter reaches Container.limit or on an 8-in-100 roll (ran 0
                // to 7). sozai[1] keeps counting while active and is reset only here.
                if (sozai[1] >= Container.limit || ran < 8)
                {
                    sozai[1] = 0;
                    sozai[0] = 1;
                    ActiveMiyase(1);
                }
            }
            else
            {
                // E.g. ActiveMiyase(1) sets sozai[2] to 1; the next BeginOfTurn makes it 0, and
                // that turn's EndOfTurn deactivates the piece.
                if (sozai[2] <= 0)
                {
                    sozai[0] = 0;
                    PlaySound(2, 4); // 消滅再生
                }
            }
            MiyaseChangeImage();
        }

        private void ActiveMiyase(int turn)
        {
            PieceManager.action.InstantiateParticle(new Vector3(Position.x, Position.y - 0.5f), Pa[1], -5f); // FishPage
            PlaySound(2, 3); // 発見再生
            
            sozai[2] = turn;
            sozai[0] = 1;
        }

        private void MiyaseChangeImage()
        {
            if (sozaiRender) sozaiRender.sprite = mySprites[sozai[0]];
        }

        public override void BeginOfTurn()
        {
            sozai[2]--;
        }
    }
}
