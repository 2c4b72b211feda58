/*
 * Defines several board gimmicks for a grid puzzle. Each one overrides the Gimmick hooks that the
 * game calls on damage, at turn boundaries, after moves and on animation events. They read and
 * write the shared PieceManager.PieceMap, indexed as x * width + y, and act on their own board
 * piece through Container. The three boss classes (Seki, Shindo, SingingSeki) lose one Hp per hit,
 * and bossChild mirrors that Hp and plays their animations. sozai[4] counts wait turns during
 * which they start no attack, and an animation event with param 8003 applies the attack. Situation
 * is set to Action or Moving while work is pending and is put back to Ready only if it still holds
 * that value.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

namespace GameScene.Object
{
    /// <summary>
    /// Scissors piece that is removed by any skill or power hit, can end the game after it finishes
    /// a move, and is cleared when a continue is pushed.
    /// </summary>
    public class Scissors : Gimmick
    {
        /// <summary>
        /// Static, so the flag is shared by every Scissors instance: after a continue push, only
        /// the first Action call to run destroys its container. BeginOfTurn clears it together with
        /// GameManager.PushContinue.
        /// </summary>
        private static bool Continue;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SaveDataFukki()
        {
        }

        public override void SkillDelete()
        {
            // All four skill and power hooks route to getDamage. Damage and GimmickDamage are
            // empty, so matches and neighbouring gimmicks leave the scissors in place.
            getDamage();
        }
        
        public override void SkillDamage()
        {
            getDamage();
        }

        public override void SkillDamage(int num)
        {
            getDamage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            getDamage();
        }

        public override void Damage(int matchX, int matchY)
        {
        }

        public override void GimmickDamage(Piece gim = null)
        {
        }

        public void getDamage()
        {
            PlaySound(0);
            Container.ScaleAndDestroy(false, false, 0.3f);
        }

        public override void FinishMove()
        {
            // Scans every cell with the same y and an x from LastPos.x down to 0. Later hits
            // overwrite earlier ones, so if several cells have state Tg[0], the one with the
            // smallest x wins. For example, LastPos (5,2) checks (5,2), (4,2) … (0,2).
            Piece cutPiece = null;
            var distanceY = (int)LastPos.y;
            for (var distanceX = (int)LastPos.x; distanceX >= 0; distanceX--)
            {
                var checkGimmick = PieceManager.PieceMap[distanceX * Witdh + distanceY];
                if (checkGimmick && (int) checkGimmick.State == Tg[0])
                {
                    tPiece = checkGimmick;
                    cutPiece = checkGimmick.theOne.tPiece;
                }
            }

            // The loss path runs only when a matching cell was found and its theOne.tPiece is set.
            if (!cutPiece) return;
            PlaySound(1, 1);

            // Removes every piece that shares this piece's State, this one included, before the
            // loss is reported and the particle is spawned.
            DestroyAllScissors();
            GameManager.action.Lost();
            PieceManager.action.InstantiateParticle(Position, Pa[0]);
        }

        private void DestroyAllScissors()
        {
            for (var i = 0; i < PieceManager.PieceMap.Length; i++)
            {
                var piece = PieceManager.PieceMap[i];
                if (piece && piece.State == State)
                {
                    piece.ScaleAndDestroy(false,false,0.3f);
                }
            }
        }

        public override void Action()
        {
            if (Continue) return;
            // Only the first Scissors to see the push sets the static flag, so the remaining
            // instances return early for the rest of the turn.
            if (GameManager.PushContinue)
            {
                Continue = true;
                Container.ScaleAndDestroy();
            }
        }

        public override void BeginOfTurn()
        {
            // Clears both flags at each turn start, so a continue push affects at most one Action
            // pass.
            Continue = false;
            GameManager.PushContinue = false;
        }
        

        public override void EndCreateGrid()
        {
            
        }
    }

    /// <summary>
    /// Gimmick that reports its container as a dead target the first time any of its skill, power,
    /// gimmick or match damage hooks fires.
    /// </summary>
    public class Script : Gimmick
    {
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SkillDelete()
        {
            DamageProcess();
        }

        public override void GimmickDamage(Piece gim)
        {
            DamageProcess();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }

        public override void Damage(int matchX, int matchY)
        {
            DamageProcess();
        }

        private void DamageProcess()
        {
            // The dead flag makes later hits no-ops, so CheckTargetDie is called once.
            if (dead) return;
            dead = true;
            PlaySound(0);
            Container.CheckTargetDie(true);
        }
    }

    /// <summary>
    /// Boss that wanders two cells at the end of each turn and sometimes triggers an animation.
    /// When that animation reaches event 8003, it changes the sub-skill turn count.
    /// </summary>
    public class Seki : Gimmick
    {
        /// <summary>
        /// Holds the 0–100 roll made in EndOfTurn.
        /// </summary>
        private int randomX;
        /// <summary>
        /// The value passed to RecastTurnUp is recastTime + 1. BeginOfTurn resets it to 2, and a
        /// hit that leaves Hp at a multiple of 5 raises it to 3.
        /// </summary>
        private int recastTime = 2;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // Marks the container as a boss and loads the particles used later before bossChild is
            // initialised with this gimmick and its starting Hp.
            Container.isBoss = true;

            PieceManager.action.LoadParticle(59);
            PieceManager.action.LoadParticle(56);
            bossChild.Init(this);
            bossChild.SetHp(Hp);
        }

        public override void SkillWait(int round)
        {
            // Stores round + 1 because both BeginOfTurn and EndOfTurn decrement sozai[4]. For
            // example, round 1 stores 2, EndOfTurn lowers it to 1, and the next BeginOfTurn lowers
            // it to 0 and calls DamageIdleReturn.
            sozai[4] = round + 1;
            Debug.Log("スキルWait");
            bossChild.SkillWait(2);
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void SkillDamage()
        {
            Damage();
        }
        public override void SkillDamage(int num)
        {
            // Adds one back because Damage subtracts one, so the net loss is num. For example, Hp
            // 10 and num 3 gives 8, then 7.
            Hp = Hp - num + 1;
            Damage();
        }
        public override void GimmickDamage(Piece gim = null)
        {
            Damage();
        }

        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }

        public override void BeginOfTurn()
        {
            recastTime = 2;

            // Zero means no wait is active. Otherwise it counts down, clamps at 0, and returns
            // bossChild to its idle state on the turn the count reaches 0.
            if (sozai[4] == 0) return;
            sozai[4]--;
            if (sozai[4] < 0) sozai[4] = 0;
            if (sozai[4] != 0) return;
            DamageIdleReturn();
        }

        public override void EndOfTurn()
        {
            // While a wait is active, EndOfTurn only counts down and never moves or attacks.
            if (sozai[4] > 0)
            {
                sozai[4]--;
                if (sozai[4] < 0) sozai[4] = 0;
                if (sozai[4] != 0) return;
                DamageIdleReturn();
                return;
            }
            Container.runCortian(MakiMove);

            // Random.Range with int bounds excludes the maximum, so this gives 0–100. Values below
            // 30 trigger the animation, which is 30 of 101 outcomes.
            randomX = Random.Range(0, 101);
            if (randomX < 30)
            {
                BossAnimation();
            }

        }

        /// <summary>
        /// Each hit costs one Hp. At zero the boss is deleted once. Otherwise a hit sound plays,
        /// and unless a wait is active, bossChild returns to idle. A hit that leaves Hp at a
        /// multiple of 5 also starts the attack animation with recastTime 3. For example, Hp 11
        /// drops to 10, and the 8003 event then calls SubSkill_TurnChanger(4).
        /// </summary>
        private void Damage()
        {
            Hp -= 1;
            Debug.Log("Seki Hp" + Hp);
            bossChild.Damage(Hp);
            if (Hp <= 0)
            {
                // The dead flag keeps a boss that has already reached zero from being deleted
                // twice.
                if (dead) return;
                dead = true;
                bossChild.SetHp(Hp);
                GimDelete(Id, true, 56);
                return;
            }
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);
            if (sozai[4] > 0) return;
            DamageIdleReturn();
            if (Hp % 5 == 0)
            {
                recastTime = 3;
                BossAnimation();
            }
        }
        private void RecastTurnUp()
        {
            Debug.Log("Seki RecastTurnUP" + recastTime);
            // Spawns particle 59 three times at fixed world positions that share one x, then
            // applies the turn change.
            PieceManager.action.InstantiateParticle(new Vector2(-4.32f, 4.64f), 59, -126);
            PieceManager.action.InstantiateParticle(new Vector2(-4.32f, 3.1f), 59, -126);
            PieceManager.action.InstantiateParticle(new Vector2(-4.32f, 1.56f), 59, -126);
            StageManager.SubSkill_TurnChanger(recastTime + 1);
            SkillManager.skillMana.SetSubSkillTurn(false);
        }

        /// <summary>
        /// Takes up to two steps to random neighbouring cells that have no gimmick. If the chosen
        /// cell holds a piece that is not dropping, the loop draws again without counting the step.
        /// If no free neighbour exists, it stops early.
        /// </summary>
        private IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;

            var count = 0;
            while (count < 2)
            {
                var nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos);
                if (nextPos != PieceManager.nilVector3)
                {
                    // The swap time is set to 0.1 before each swap. The 0.42 s wait outlasts the
                    // 0.4 s swap so that LastPos is current before the next lookup.
                    PieceManager.gimSwapTime = 0.1f;
                    var nextGimPiece = PieceManager.PieceMap[(int) nextPos.x * Grid.Width + (int) nextPos.y];
                    if (!nextGimPiece || nextGimPiece && nextGimPiece.drop)
                    {
                        PieceManager.SwapGimmickPiece(Container,Position, nextPos, 0.4f);
                    }
                    else
                    {
                        continue;
                    }

                    count++;
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }

            // Restores Ready only if nothing else changed Situation while the move ran.
            if (Situation == PieceManager.PieceSituation.Moving) Situation = PieceManager.PieceSituation.Ready;
        }

        private void DamageIdleReturn()
        {
            // Passing false returns bossChild to idle at the current Hp.
            bossChild.Damage(Hp, false);
        }

        private void BossAnimation()
        {
            // Situation stays Action until AnimCallFunc receives the event and resets it to Ready.
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }

        public override void AnimCallFunc(int param)
        {
            // The effect is applied only when the animation raises event 8003; other params are
            // ignored.
            if (param == 8003)
            {
                RecastTurnUp();
                PlaySound(0);
                if (Situation == PieceManager.PieceSituation.Action) Situation = PieceManager.PieceSituation.Ready;
            }
        }
    }

    /// <summary>
    /// Gimmick that spawns up to six bear_button pieces around itself when hit by a skill or power.
    /// Match damage only plays a sound, and gimmick damage does nothing.
    /// </summary>
    public class SewingBox : Gimmick
    {
        private bool attack;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SkillDamage()
        {
            Damage();
        }

        public override void SkillDamage(int num)
        {
            Damage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
        }

        public override void Damage(int x, int y)
        {
            PlaySound(0);
        }

        public override void BeginOfTurn()
        {
            
        }

        public override void EndOfTurn()
        {
        }

        private void Damage()
        {
           
            // Spawns particle 215 at its position and plays sound 1 before Skill0 runs.
            PieceManager.action.InstantiateParticle(Position, 215);
            PlaySound(1, 1);
            Skill0();
        }
        
        /// <summary>
        /// Collects every in-bounds cell of the 7×7 square centred on LastPos, excluding the
        /// centre, so up to 48 cells. Cells are visited in the order given by
        /// RandomManager.GetRandom(coordinates.Count).
        /// </summary>
        private void Skill0()
        {
            PlaySound(2, 2);
            var getX = (int) LastPos.x;
            var getY = (int) LastPos.y;
            var ratio = 6;

            var coordinates = new List<Vector3>();
            for (var count = -3; count < 4; count++)
            {
                for (var count2 = -3; count2 < 4; count2++)
                {
                    if (count == 0 && count2 == 0) continue;
                    var tempVector = new Vector3(LastPos.x + count, LastPos.y + count2);
                    if(!PieceManager.checkArea((int)tempVector.x, (int)tempVector.y)) continue;
                    coordinates.Add(tempVector);
                }
            }

            var random = RandomManager.GetRandom(coordinates.Count);
            for(var count = 0; count < coordinates.Count; count++)
            {
                var checkGimmick = PieceManager.PieceMap[(int) coordinates[random[count]].x * Witdh +(int)coordinates[random[count]].y];
                // Only empty cells and normal pieces are converted. ratio drops only on a
                // conversion, so at most six pieces spawn, and fewer if there are not enough
                // eligible cells.
                if (!checkGimmick || checkGimmick && (int)checkGimmick.state == (int)PieceManager.PieceState.normal)
                {
                    var summoner = PieceManager.SummonType.bear_button1;
                    // Random.Range(0, 2) returns 0 or 1, so the summon type is bear_button1 or the
                    // enum value right after it.
                    var randomValue = Random.Range(0, 2);
                    PieceManager.action.InstantiateParticle(coordinates[random[count]], 212);
                    PieceManager.RegenGim(checkGimmick, summoner + randomValue, coordinates[random[count]]);
                    ratio--;
                }
                if (ratio <= 0) break;
            }
            
        }

        /// <summary>
        /// Plays particle 74 twice, 0.6 s apart, runs Skill0, and after 0.1 s restores Ready and
        /// clears attack.
        /// </summary>
        private IEnumerator BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            
            PieceManager.action.InstantiateParticle(Position, 74, -40);
            yield return new WaitForSeconds(0.6f);
            PieceManager.action.InstantiateParticle(Position, 74, -40);
            PlaySound(2, 2);
            Skill0();
            yield return new WaitForSeconds(0.1f);
            if (Situation == PieceManager.PieceSituation.Action) Situation = PieceManager.PieceSituation.Ready;
            attack = false;
        }
    }

    /// <summary>
    /// Gun piece that, when a match hits it, fires one cell away on the opposite side from the
    /// match. It records the first shot of each turn as beamPos, and at the end of the turn it
    /// tries to move into that cell.
    /// </summary>
    public class ShatekiGun : Gimmick
    {
        /// <summary>
        /// nilVector3 means no target. The first CannonActive call of a turn sets it, and
        /// BeginOfTurn clears it.
        /// </summary>
        private Vector3 beamPos;
        /// <summary>
        /// Set by the first CannonActive of a turn so that later matches in that turn do not
        /// overwrite beamPos.
        /// </summary>
        private bool ikkai;
        /// <summary>
        /// Lets EndOfTurn start the move coroutine only once per turn.
        /// </summary>
        private bool endoft;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // Swaps in animator controller 3 and loads particle 73, which SkillAction spawns.
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(3);
            PieceManager.action.LoadParticle(73);
            beamPos = PieceManager.nilVector3;
        }

        public override void GimmickDamage(Piece gim = null)
        {
            // The direction code chosen here goes to BeamParticle(int). For example, beamPos (3,4)
            // and an attacker at (5,4) are on the same row with beamPos.x smaller, so the code is
            // 2 and the beam goes one cell left. An attacker with the same x and y leaves the code
            // at 0.
            var _powerType = 0;
            if (gim)
            {
                // A same-row attacker gives 2 or 3 by x; any other gives 0 or 1 by y.
                if (beamPos.y == gim.Position.y)
                {
                    if (beamPos.x > gim.Position.x)
                        _powerType = 3;
                    else if (beamPos.x < gim.Position.x) _powerType = 2;
                }
                else if (beamPos.y > gim.Position.y)
                {
                    _powerType = 0;
                }
                else if (beamPos.y < gim.Position.y)
                {
                    _powerType = 1;
                }
            }
            else
            {
                // Random.Range(0, 4) gives 0–3, so an attack with no attacker piece fires in a
                // random direction.
                _powerType = Random.Range(0, 4);
            }

            BeamParticle(_powerType);
        }

        public override void SkillAction()
        {
            PlaySound(0);
            Animator.SetTrigger("BeamDropActivate");
            // Strikes four lines, each starting at the cell next to the gun and heading outward in
            // one direction. Then it spawns particle 73 and drops pieces after 0.38 s.
            PieceManager.strikeBlockLine((int)LastPos.x,(int)LastPos.y +1, 0, 1, Container);
            PieceManager.strikeBlockLine((int)LastPos.x,(int)LastPos.y - 1, 0, -1, Container);
            PieceManager.strikeBlockLine((int)LastPos.x+1,(int)LastPos.y, 1, 0, Container);
            PieceManager.strikeBlockLine((int)LastPos.x-1,(int)LastPos.y, -1, 0, Container);
            
            PieceManager.action.InstantiateParticle(Position, 73);
            PieceManager.action.DropPiece(0.38f);
        }

        public override void SkillDelete()
        {
            Container.ScaleAndDestroy();
        }
        
        public override void Damage(int matchX, int matchY)
        {
            CannonActive(matchX, matchY);
        }

        private void CannonActive(int matchX, int matchY)
        {
            PlaySound(0);
            var distanceX = (int)LastPos.x;
            var distanceY = (int)LastPos.y;
            // Negating the offset aims the beam at the opposite side of the gun. For example, a
            // gun at (4,4) hit by a match at (4,5) gets offset (0,-1) and fires at (4,3).
            var matchDistanceX = (matchX - (int)LastPos.x) * -1;
            var matchDistanceY = (matchY - (int)LastPos.y) * -1;
            Animator.SetTrigger("BeamDropActivate");

            var vector = new Vector3(matchDistanceX, matchDistanceY);
            Beam(vector);
            var updatePosX = distanceX + matchDistanceX;
            var updatePosY = distanceY + matchDistanceY;
            // This overload ignores its argument and only spawns particle 73 at the gun's
            // position.
            BeamParticle(new Vector3(updatePosX, updatePosY));
            if (ikkai) return;

            ikkai = true;
            beamPos = new Vector3(updatePosX, updatePosY);
        }

        public override void BeginOfTurn()
        {
            endoft = false;
            ikkai = false;
            beamPos = PieceManager.nilVector3;
        }

        public override void EndOfTurn()
        {
            if (endoft) return;
            endoft = true;
            Container.runCortian(MoveThunder);
        }

        private IEnumerator MoveThunder()
        {
            // Moves only if the target is on the board, holds no gimmick, and has no wall between
            // it and LastPos. The swap itself happens only if the cell is empty or its piece is
            // dropping.
            if (PieceManager.checkArea(beamPos) && !PieceManager.isGimmick(beamPos) &&
                !PieceManager.action.WallCheck(LastPos, beamPos)){
                PieceManager.gimSwapTime = 0.1f;
                yield return new WaitForSeconds(PieceManager.gimSwapTime);
                var gim = PieceManager.PieceMap[(int) beamPos.x * Grid.Width + (int) beamPos.y];
                if (!gim || (gim && gim.drop))
                {
                    PieceManager.SwapGimmickPiece(Container,Position, beamPos, 0.5f);
                }
                EndSwapAnimation(0.5f);}
        }

        private void BeamParticle(Vector3 beamPos)
        {
            PieceManager.action.InstantiateParticle(Position, 73);
        }

        private void Beam(Vector3 nextPos)
        {
            // Fires at LastPos plus the offset, and does nothing if that cell is off the board. A
            // piece whose state is above rainbow takes GimmickDamage. Any other piece there is
            // destroyed.
            var updatePosX = (int) LastPos.x + (int) nextPos.x;
            var updatePosY = (int) LastPos.y + (int) nextPos.y;
            var sizeX = Grid.Width;
            var sizeY = Grid.Height;
            Debug.Log("Shatki power");
            if (updatePosX >= 0 && updatePosX < sizeX && updatePosY >= 0 && updatePosY < sizeY)
            {
                var gim = PieceManager.PieceMap[updatePosX * sizeX + updatePosY];
                var piece = PieceManager.PieceMap[updatePosX * sizeX + updatePosY];
                if (gim && (int) gim.State > (int)PieceManager.PieceState.rainbow)
                {
                    PieceManager.action.InstantiateParticle(new Vector2(gim.Position.x, gim.Position.y), 24);
                    gim.GimmickDamage();
                }
                else if (gim)
                {
                    PieceManager.action.InstantiateParticle(new Vector2(gim.Position.x, gim.Position.y), 24);
                    gim.Destory();
                }
            }
        }

        /// <summary>
        /// Codes 0–3 map to (0,1), (0,-1), (-1,0) and (1,0). Any other code only triggers the
        /// animation and the particle.
        /// </summary>
        private void BeamParticle(int num)
        {
            Animator.SetTrigger("BeamDropActivate");
            PieceManager.action.InstantiateParticle(Position, 24);

            switch (num)
            {
                case 0:
                    Beam(new Vector3(0, 1));
                    break;
                case 1:
                    Beam(new Vector3(0, -1));
                    break;
                case 2:
                    Beam(new Vector3(-1, 0));
                    break;
                case 3:
                    Beam(new Vector3(1, 0));
                    break;
            }
        }
    }

    /// <summary>
    /// Boss that, after it has taken damage, removes power from pieces on the board. Hits that
    /// leave Hp at 20 or below and at a multiple of 5 also arm a follow-up that turns every normal
    /// piece into a dynaPiece.
    /// </summary>
    public class Shindo : Gimmick
    {
        /// <summary>
        /// Set by Damage, and consumed and cleared by the next 8003 event.
        /// </summary>
        private bool finalSkill;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;

            PieceManager.action.LoadParticle(9);
            PieceManager.action.LoadParticle(56);
            bossChild.Init(this);
            bossChild.SetHp(Hp);
        }

        public override void EndOfTurn()
        {
            // While a wait is active, EndOfTurn only counts down. Otherwise it triggers the
            // animation only if isDamage is set and ShindoPowerCheck finds a powered piece.
            if (sozai[4] > 0)
            {
                sozai[4]--;
                if (sozai[4] < 0) sozai[4] = 0;
                if (sozai[4] != 0) return;
                DamageIdleReturn();
                return;
            }
            
            Debug.Log("Shindo Action");
            if (isDamage && ShindoPowerCheck())
            {
                BossAnimation();
            }
        }

        public override void SkillWait(int round)
        {
            // Unlike Seki, stores round unchanged, because only EndOfTurn counts it down and
            // BeginOfTurn is empty.
            sozai[4] = round;
            Debug.Log("スキルWait");
            bossChild.SkillWait(2);
        }

        public override void GimmickDamage(Piece gim = null)
        {
            Damage();
        }

        public override void SkillDamage()
        {
            Damage();
        }

        public override void SkillDamage(int num)
        {
            // Adds one back so the net loss after Damage is num.
            Hp = Hp - num + 1;
            Damage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }

        public override void BeginOfTurn()
        {
        }

        private void Damage()
        {
            Hp -= 1;
            Debug.Log("Shindo Hp" + Hp);
            bossChild.Damage(Hp);
            if (Hp <= 0)
            {
                if (dead) return;
                dead = true;
                bossChild.SetHp(Hp);
                GimDelete(Id, true, 56);
                return;
            }

            // During a wait, hits still lower Hp and can kill, but they play no sound, do not
            // return bossChild to idle, and set no flags.
            if (sozai[4] > 0) return;
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit, 1f);
            DamageIdleReturn();
            isDamage = true;

            // For example, Hp 21 dropping to 20 arms finalSkill, while 25 or 16 does not.
            if (Hp <= 20 && Hp % 5 == 0)
            {
                finalSkill = true;
            }
        }

        /// <summary>
        /// Scans a fixed 9×9 block, y outer and x inner. It strips power from only the first Ready
        /// piece with a powerType: a rainbow becomes a normal aoyama piece and reruns RuleCheck,
        /// and any other keeps its type. The particle uses the grid (x, y) as its position.
        /// </summary>
        private void ShindoPower()
        {
            var sizeX = Grid.Width;
            for (var y = 0; y < 9; y++)
            {
                for (var x = 0; x < 9; x++)
                {
                    var piece = PieceManager.PieceMap[x * sizeX + y];
                    if (piece && (int) piece.powerType > 0 && piece.situation == PieceManager.PieceSituation.Ready)
                    {
                        if (piece.powerType != PieceManager.PowerType.rainbow)
                        {
                            piece.ChangeState(PieceManager.PieceState.normal, piece.Type, 1);
                        }
                        else
                        {
                            piece.ChangeState(PieceManager.PieceState.normal, PieceManager.PieceType.aoyama, 1);
                            piece.RuleCheck();
                        }
                        
                        PieceManager.action.InstantiateParticle(new Vector2(x, y), 9);
                        piece.powerType = PieceManager.PowerType.none;

                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same 9×9 block but ignores Situation, so it can return true when ShindoPower
        /// finds no Ready piece to strip.
        /// </summary>
        private bool ShindoPowerCheck()
        {
            var sizeX = Grid.Width;
            for (var y = 0; y < 9; y++)
            {
                for (var x = 0; x < 9; x++)
                {
                    var piece = PieceManager.PieceMap[x * sizeX + y];
                    if (piece && (int) piece.powerType > 0) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the 9×9 scans, covers the whole grid and converts every normal piece.
        /// </summary>
        private void ShindoPower2()
        {
            for (var y = 0; y < Grid.Height; y++)
            {
                for (var x = 0; x < Grid.Width; x++)
                {
                    var piece = PieceManager.PieceMap[x * Grid.Width + y];
                    if (piece && piece.State == PieceManager.PieceState.normal)
                    {
                        piece.ChangeState(PieceManager.PieceState.dynaPiece, 1);
                    }
                }
            }
        }

        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        private void BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                ShindoPower();
                // ShindoPower runs first, so the stripped piece is already normal when
                // ShindoPower2 converts it. finalSkill is cleared even if it was not set.
                if (finalSkill) ShindoPower2();
                PlaySound(0);
                finalSkill = false;
                if (Situation == PieceManager.PieceSituation.Action) Situation = PieceManager.PieceSituation.Ready;
            }
        }
    }

    /// <summary>
    /// Boss with a form taken from Id: ENKA, ROCK or MOTE attack differently, and TERE ignores
    /// damage. Hits start an attack animation. Every second turn, after its move, it switches to
    /// another form through SetData.
    /// </summary>
    public class SingingSeki : Gimmick
    {
        private SEKI_STATE NOW_STATE;
        /// <summary>
        /// Blocks a second animation until Skill0 runs, and is also cleared at each turn start.
        /// </summary>
        private bool attack;
        private bool turn;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;

            // Id values 366–369 map onto the SEKI_STATE members.
            NOW_STATE = (SEKI_STATE) Id;
            bossChild.Init(this);
            bossChild.SetHp(Hp);
            // Starts the wait count from Acquisition, which SkillWait and EndOfTurn keep equal to
            // sozai[4] and which ChangeSekiState passes to SetData.
            sozai[4] = Acquisition;
            PlaySound(0, 4);
            PieceManager.action.InstantiateParticle(Position, Pa[2]);

            if (sozai[4] > 0) bossChild.SkillWait(1);
        }

        public override void SkillWait(int round)
        {
            sozai[4] = round;
            Acquisition = round;
            Debug.Log("スキルWait");
            bossChild.SkillWait(1);
        }
        
        public override void SkillDamage()
        {
            Damage();
        }

        public override void SkillDamage(int num)
        {
            Hp = Hp - num + 1;
            Damage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            // With no attacker given, the hit is treated as ordinary damage.
            if (gim && gim.State == PieceManager.PieceState.kara_door)
            {
                // A kara_door hit switches the boss to TERE once and refreshes its data. Hits in
                // that form deal no damage.
                if (NOW_STATE != SEKI_STATE.TERE)
                {
                    NOW_STATE = SEKI_STATE.TERE;
                    Container.SetData((int) NOW_STATE, Hp, 0, State,sozai,Acquisition);
                    bossChild.SetHp(Hp);
                }
            }
            else if (gim && gim.State == PieceManager.PieceState.kara_tenin)
            {
                // While in TERE, a kara_tenin hit changes form only if the kara_tenin lookup
                // returns exactly one non-null piece. A kara_tenin hit in any other form does
                // nothing.
                if (NOW_STATE == SEKI_STATE.TERE)
                {
                    var randomPieceStorages = PieceManager.GetRandomPiece(PieceManager.PieceState.kara_tenin, 81, false);
                    if(randomPieceStorages.Count == 1 && randomPieceStorages[0] != null) ChangeSekiState();
                    return;
                }
            }
            else
            {
                Damage();
            }
        }

        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }

        public override void BeginOfTurn()
        {
            // sozai[0] counts turns, and SekiMove changes form when it is even.
            sozai[0]++;
            attack = false;
        }

        public override void EndOfTurn()
        {
            if (sozai[4] > 0)
            {
                sozai[4]--;
                // Acquisition copies the count before the clamp, so it can differ from sozai[4]
                // only when the clamp applies.
                Acquisition = sozai[4];
                if (sozai[4] < 0) sozai[4] = 0;
                if (sozai[4] != 0) return;
                DamageIdleReturn();
                return;
            }

            Container.runCortian(SekiMove);
        }

        private void Damage()
        {
            // In TERE form every kind of damage is ignored.
            if (NOW_STATE == SEKI_STATE.TERE) return;

            PieceManager.action.InstantiateParticle(Position, Pa[0]);
            Hp -= 1;
            bossChild.Damage(Hp);
            if (Hp <= 0)
            {
                if (dead) return;
                dead = true;
                PlaySound(1, 3);
                // Deletion always uses ID 366, whatever the current form.
                GimDelete(366, false, Pa[1]);
                return;
            }

            // Random.Range(0, 3) picks one of three hit sounds.
            var randomValue = Random.Range(0, 3);
            PlaySound(1, randomValue);

            if (sozai[4] > 0) return;
            DamageIdleReturn();
            Debug.LogWarning("attack: " + attack);
            // The attack flag stops repeated hits from restarting the animation until Skill0 or
            // BeginOfTurn clears it.
            if (attack) return;
            attack = true;
            BossAnimation();

            var randomValue2 = Random.Range(0, 3);
            PlaySound(0, randomValue2);
        }

        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp,false);
        }

        private void BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                PieceManager.action.InstantiateParticle(Position, 74, -40);
                Skill0();
                if (Situation == PieceManager.PieceSituation.Action) Situation = PieceManager.PieceSituation.Ready;
            }
        }

        /// <summary>
        /// Moves at most one step, drawing a new random neighbour whenever the chosen cell holds a
        /// piece that is not dropping. On even turn counts it then changes form unless it is in
        /// TERE.
        /// </summary>
        private IEnumerator SekiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;

            var count = 0;
            while (count < 1)
            {
                var nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    var nextGimPiece = PieceManager.PieceMap[(int) nextPos.x * Grid.Width + (int) nextPos.y];
                    if (!nextGimPiece || nextGimPiece && nextGimPiece.drop)
                    {
                        PieceManager.SwapGimmickPiece(Container,Position, nextPos, 0.4f);
                    }
                    else
                    {
                        continue;
                    }

                    count++;
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }

            if (sozai[0] % 2 == 0)
            {
                if (NOW_STATE != SEKI_STATE.TERE)
                {
                    ChangeSekiState();
                }
            }

            if (Situation == PieceManager.PieceSituation.Moving) Situation = PieceManager.PieceSituation.Ready;
        }

        /// <summary>
        /// Rolls 0–99. Values above 50 (49 of 100) pick the first listed option. Each Id leads to
        /// one of the other two singing forms, and any Id other than 366 or 367 leads to 366 or
        /// 367. It reads Id, not NOW_STATE.
        /// </summary>
        private int getNextSekiState
        {
            get
            {
                var randomValue = Random.Range(0, 100);
                if (Id == 366)
                {
                    if (randomValue > 50)
                        return 367;
                    else
                        return 368;
                }
                else if (Id == 367)
                {
                    if (randomValue > 50)
                        return 366;
                    else
                        return 368;
                }
                else
                {
                    if (randomValue > 50)
                        return 366;
                    else
                        return 367;
                }
            }
        }

        private void ChangeSekiState()
        {
            // Keeps Hp, State, sozai and Acquisition, so only the form changes.
            NOW_STATE = (SEKI_STATE) getNextSekiState;
            Container.SetData((int) NOW_STATE, Hp, 0, State, sozai,Acquisition);
        }

        private void Skill0()
        {
            // Runs when the 8003 event fires: ENKA converts two normal pieces with data 83, ROCK
            // strikes the eight cells around its Position, and MOTE converts one piece with data
            // 67. TERE only plays the sound.
            switch (NOW_STATE)
            {
                case SEKI_STATE.ENKA:
                    createGimmick(83, 2);
                    break;
                case SEKI_STATE.ROCK:
                    // x holds Position.y and y holds Position.x, so each strikeBlock call gets the
                    // column offset first and the row offset second.
                    var x = (int) Position.y;
                    var y = (int) Position.x;
                    PieceManager.strikeBlock(y, x + 1, Container);
                    PieceManager.strikeBlock(y - 1, x + 1, Container);
                    PieceManager.strikeBlock(y + 1, x + 1, Container);
                    PieceManager.strikeBlock(y - 1, x    , Container);
                    PieceManager.strikeBlock(y + 1, x    , Container);
                    PieceManager.strikeBlock(y    , x - 1, Container);
                    PieceManager.strikeBlock(y - 1, x - 1, Container);
                    PieceManager.strikeBlock(y + 1, x - 1, Container);
                    break;
                case SEKI_STATE.MOTE:
                    createGimmick(67, 1);
                    break;
            }
            PlaySound(1, 3);
            attack = false;
        }

        private void createGimmick(int summonID, int num)
        {
            // Converts the non-null pieces returned by the random normal-piece lookup, stopping
            // after num conversions.
            var checkPieces = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, num, true);

            var count = 0;
            for (var i = 0; i < checkPieces.Count; i++)
            {
                if (checkPieces[i])
                {
                    PieceManager.action.InstantiateParticle(checkPieces[i].Position, Pa[3]);
                    checkPieces[i].ChooseClass(Vector2.zero, PieceDataManager.GetPieceData(summonID), false, false);
                    count++;
                    if (count >= num)
                        break;
                }
            }
        }
        
        /// <summary>
        /// Members start at 366, so ROCK, MOTE and TERE are 367, 368 and 369, matching the Ids that
        /// InitProcessInside casts.
        /// </summary>
        private enum SEKI_STATE
        {
            ENKA = 366,
            ROCK,
            MOTE,
            TERE
        }
    }
}
