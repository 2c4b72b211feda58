/*
 * Collects three matching items and then releases a new piece. GimmickDamage from a piece whose
 * State equals Tg[0] raises the count in sozai[4] and shows that piece's acquisition sprite in the
 * next of three child slots. At three it plays a ready particle and ignores further items.
 * HotelUp, reached from SkillAction, SkillDamage or a bomb PowerDamage, does nothing below three.
 * Otherwise it creates a Tg[1] gimmick here and clears all sozai and slot sprites. After 0.3
 * seconds it sets MoveCount to Acquisition and calls CheckTargetDie on the new piece.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class BBQSet : Gimmick
    {
        private Piece Cacao;
        private SpriteRenderer[] sozaiRender = new SpriteRenderer[3];

        //繝?ヵ繧ｩ繝ｫ繝育函謌先凾縺ｫ陬?ｮ茨ｼ取磁騾壹ｒ螟画峩
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Render.sprite = mySprites[4];
            // Three renderers are made as children of Animator.transform and placed at fixed
            // offsets with staggered z, so the items show stacked on the set.
            for (int i = 0; i < 3; i++)
            {
                GameObject obj = PieceManager.action.InstantiateParticle(Position, Pa[0], -5,Animator.transform);
                if (obj)
                {
                    sozaiRender[i] = obj.GetComponent<SpriteRenderer>();
                    sozaiRender[i].sprite = null;
                }
            }
            sozaiRender[0].transform.localPosition = new Vector3(0.122f, -0.158f, -1);
            sozaiRender[1].transform.localPosition = new Vector3(-0.056f, 0.056f, -1.05f);
            sozaiRender[2].transform.localPosition = new Vector3(-0.212f, 0.246f, -1.1f);
        }


        public override void SaveDataFukki()
        {
            SetSozai();
        }



        public override void GimmickDamage(Piece gim = null)
        {
            if (!gim || sozai[4] > 2) return;
            if ((int)gim.State != Tg[0])return;
            PlaySound(1,1);
            sozai[4]++;
            PieceManager.action.InstantiateParticle(Position, Pa[1], -5,null);
            Debug.LogWarning("sozai : " + (sozai[4] - 1) + " acqui " + gim.acquisition);
            // After the increment, sozai[4] - 1 is the slot index: the first item fills slot 0,
            // the third fills slot 2.
            sozaiRender[sozai[4] - 1].sprite = mySprites[gim.acquisition];
            if (sozai[4] > 2) //規定数揃えば燃え木発生
            {
                PieceManager.action.InstantiateParticle(Position, Pa[2], -5,null);
            }
        }

        
        public override void Damage(int matchX, int matchY)
        {
            PlaySound(0,0);
        }
        public override void SkillAction()
        {
            HotelUp();
        }

        public override void SkillDamage()
        {
            HotelUp();
        }

        public override void SkillDelete()
        {

        }

        public override void PowerDamage(PieceManager.PieceState powerstate)
        {
            if (powerstate == PieceManager.PieceState.bomb)
            {
                HotelUp();
            }
        }

        void HotelUp()
        {
            if (sozai[4] <= 2) return;
            PlaySound(2,2);
            PieceManager.action.InstantiateParticle(Position, Pa[3], -5,null);
            Piece cac = PieceManager.CreateGimmickAtOutOfRange(Tg[1], GridManager.create.GetPieceParent);
            cac.transform.localPosition = Position;
            cac.render.sprite = mySprites[3];
            cac.id = Id;
            Cacao = cac;
            Container.runCortian(GoYakitori);
            for (int i = 0; i < sozai.Length; i++)
            {
                sozai[i] = 0;
            }
            for (int i = 0; i < sozaiRender.Length; i++)
            {
                sozaiRender[i].sprite = null;
            }
        }
        System.Collections.IEnumerator GoYakitori()
        {
            yield return new WaitForSeconds(0.3f);
            GameManager.action.MoveCount = Acquisition;
            Cacao.CheckTargetDie();
        }
        void SetSozai()
        {
            int j = 0;
            for (int i = 0; i < sozaiRender.Length; i++)
            {
                // Fills slots in order from the flags in sozai[0..2]: flags {1, 0, 1} put sprite 0
                // in slot 0 and sprite 2 in slot 1.
                if (sozai[i] == 1)
                {
                    sozaiRender[j].sprite = mySprites[i];
                    j++;
                }
            }
        }
    }
}
