/*
 * Hotel gimmick that grows upward as stuff and stuff2 items reach it. sozai[0] and sozai[1] count
 * the items of each kind still needed, and sozai[2] records the built floors as 0, 1 or 2. When
 * both counts reach zero, HotelUp turns the cell above into a floor piece (data 176), then the
 * cell two above, and resets both counts to 3 each time. The third completion sets the state to
 * hotel_finish and reports the target. SaveDataFukki rebuilds the floor pieces and sprites from
 * the saved sozai values, and hotelNum shows the counts.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    /// <summary>
    /// ホテルギミック
    /// </summary>
    public class Hotel:Gimmick
    {

        /// <summary>
        /// Counter display spawned in InitProcessInside as a child of the Animator; it stays null
        /// if the spawn or its component lookup fails.
        /// </summary>
        private HotelNumRender hotelNum;

        /// <summary>
        /// スプライト用のレンダー格納用
        /// </summary>
        private SpriteRenderer floorRender;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // Particle 217 is parented to the Animator transform and then moved to a fixed local
            // offset, where it shows sozai[0] and sozai[1].
            GameObject num = PieceManager.action.InstantiateParticle((Vector2)Position, 217, -5f, Animator.transform);
            
                if (num)
                {
                    num.transform.localPosition = new Vector3(0.3f, -0.255f, -1);
                    hotelNum = num.GetComponent<HotelNumRender>();
                    if (hotelNum)
                    {
                        hotelNum.RenderSpriteNum(sozai[0], sozai[1]);
                    }
                }
                
           
        }

        /// <summary>
        /// 保存データからの復帰
        /// </summary>
        public override void SaveDataFukki()
        {
            if (hotelNum)
            {
                hotelNum.RenderSpriteNum(sozai[0], sozai[1]);
            }

            if (sozai[2] == 1 || sozai[2] == 2)
            {
  
                //もう出てきたフラグを立てる
                if (hotelNum)
                {
                    hotelNum.GoUp();
                    hotelNum.Active();
                    hotelNum.RenderSpriteNum(sozai[0], sozai[1]);
                }

                // PieceMap is indexed as x * Grid.Width + y, so adding 1 selects the next cell
                // along y in the same column. For example, x 2 and y 3 on a width of 9 gives index
                // 22.
                Piece upP = PieceManager.PieceMap[(int)(LastPos.x * Grid.Width + LastPos.y + 1)];
                // Rebuilds the first floor from data 176; floorRender keeps the renderer of the
                // top floor so later sprite changes go to it.
                upP.ChooseClass(upP.Position, PieceDataManager.GetPieceData(176), true, true);
                floorRender = upP.render;

                if (sozai[2] == 1)
                {
                    
                    // With one floor built, that floor shows sprite 2; with two floors, the upper
                    // cell shows sprite 4 instead.
                    upP.render.sprite = mySprites[2];
                }
                else if (sozai[2] == 2)
                {
                    
                    Piece downP = PieceManager.PieceMap[(int)(LastPos.x * Grid.Width + LastPos.y + 2)];
                    // Uses downP.Position to place the second floor when restoring.
                    downP.ChooseClass(downP.Position, PieceDataManager.GetPieceData(176), true, true);
                    downP.render.sprite = mySprites[4];
                    floorRender = downP.render;
                   
                }

                // A saved finished hotel removes its counter so the display does not come back
                // after restoring.
                if (State == PieceManager.PieceState.hotel_finish)
                {
                    if (hotelNum)
                    {
                        hotelNum.Delete();
                    }
                    State = PieceManager.PieceState.hotel_finish;
                }

            }
            
        }

        /// <summary>
        /// ギミックダメージ
        /// </summary>
        public override void GimmickDamage(Piece gim = null)
        {
            // Only stuff and stuff2 items feed the hotel, and a finished hotel ignores them; a null
            // gim feeds nothing.
            if (!gim || gim.State != PieceManager.PieceState.stuff && gim.State != PieceManager.PieceState.stuff2 || State == PieceManager.PieceState.hotel_finish)
            {
                return;
            }

            // Each accepted item lowers only its own counter, so a count can go below zero when
            // extra items of one kind arrive.
            if (gim.State == PieceManager.PieceState.stuff)
            {
                sozai[0]--;
            }

            if (gim.State == PieceManager.PieceState.stuff2)
            {
                sozai[1]--;
            }

            HotelUp();
        }

        public override void SkillAction()
        {
        }

        /// <summary>
        /// ホテルが出現するPieceの取得とリプランО
        /// </summary>
        private void HotelUp()
        {
            if (hotelNum)
            {
                hotelNum.RenderSpriteNum(sozai[1], sozai[0]);
            }
            

            // Stages are checked in the order 0, 1, 2 on sozai[2], and only one branch runs per
            // item.
            if (sozai[0] <= 0 && sozai[1] <= 0 && sozai[2] == 0)
            {

                // The base sprite switches before the target cell is checked, so it changes even
                // when the build is blocked.
                Render.sprite = mySprites[1];
                Piece upP = LastPos.y + 1 < Grid.Width ? PieceManager.PieceMap[(int)(LastPos.x * Grid.Width + LastPos.y + 1)] : null;
                // Blocked when the cell is off the board, empty, or holds a boss or a friend. When the
                // build is blocked, the counts stay at zero, so every later item retries the build.
                if (!upP || upP.isBoss || upP.isFriend)
                {
                    return;
                }
                
                    hotelNum.GoUp();
                    upP.ChooseClass(upP.Position, PieceDataManager.GetPieceData(176), false, false);
                    floorRender = upP.render;

                    PieceManager.action.InstantiateParticle(new Vector2(Position.x, Position.y + 1), 83, -5f);

                    floorRender.sprite = mySprites[2];

                    // A completed floor resets both counters to 3 for the next stage and advances
                    // sozai[2].
                    sozai[0] = 3;
                    sozai[1] = 3;
                    sozai[2] = 1;
            }
            else if (sozai[0] <= 0 && sozai[1] <= 0 && sozai[2] == 1)
            {
               
                PlaySound(0, 0);
                // The current top floor switches to sprite 3 before the next cell is checked, and
                // the new floor then gets sprite 2.
                floorRender.sprite = mySprites[3];
                Piece downP = LastPos.y + 2 < Grid.Width ? PieceManager.PieceMap[(int)(LastPos.x * Grid.Width + LastPos.y + 2)] : null;
                if (!downP || downP.isBoss || downP.isFriend)
                {
                    return;
                }
                hotelNum.GoUp();
                downP.ChooseClass(downP.Position, PieceDataManager.GetPieceData(176), false, false);
                floorRender = downP.render;

                PieceManager.action.InstantiateParticle(new Vector2(Position.x, Position.y + 2), 83, -5f);

                floorRender.sprite = mySprites[2];
                sozai[0] = 3;
                sozai[1] = 3;
                sozai[2] = 2;

                
            }

            else if (sozai[0] <= 0 && sozai[1] <= 0 && State != PieceManager.PieceState.hotel_finish && sozai[2] == 2)
            {
                // Setting hotel_finish makes GimmickDamage reject any later items, and CheckTarget
                // reports the completed hotel by Id.
                State = PieceManager.PieceState.hotel_finish;
                
                PlaySound(0, 1);

                PieceManager.action.InstantiateParticle(new Vector2(Position.x, Position.y + 1), 88, -5f);
                hotelNum.Fade();
                floorRender.sprite = mySprites[4];
                Container.CheckTarget(false, Id, true);
                
            }

            // Redraws after the stage reset, so the display shows 3 and 3 once a floor has been
            // added.
            if (hotelNum)
            {
                hotelNum.RenderSpriteNum(sozai[0], sozai[1]);
            }

        }
    }
 }
