/*
 * Drives the boss sprite, animator, hp number and sleep particle for a Piece whose theOne gimmick
 * holds the game logic. Init must run first to set up the animator and the optional number
 * display, and SetHp and Damage then update the number and start the sprite coroutines. While
 * SkillWait has set wait, the idle loop skips its sprite changes until StopSleep clears it.
 * EndAnim and the callback methods forward to piece.theOne.
 */
namespace GameScene.Object {
	using UnityEngine;
	using GameScene.Manager;
	using System.Collections;
	//ボスの体力に関することすべてを行う
	public class BossJump : MonoBehaviour {
		Animator animator;
		[SerializeField] Piece piece;
		ParticleSystem sleepParticle;
		DynaNumRender bossNumber;
		int hp;
		bool wait;
		void amimationCallBack() {
			if (piece && piece.theOne != null) {
				piece.theOne.AnimCallBack();
			}
		}
		void amimationCallBack2() {
			piece.theOne.AnimCallBack2();
		}
		void animationCallFunWithIntParam(int param) {
			piece.theOne.AnimCallFunc(param);
		}
		public void Init(PieceCore boss = null, bool dynaNum = true) {
			if (dynaNum) {
				// The number display is spawned as a child at a fixed offset and kept only if it
				// carries a DynaNumRender.
				GameObject obj = PieceManager.action.InstantiateParticle(new Vector3(0.23f, 0.28f), 185, -3, transform);
				if (obj && obj.GetComponent<DynaNumRender>()) {
					bossNumber = obj.GetComponent<DynaNumRender>();
				}
			}
			animator = GetComponent<Animator>();
			animator.runtimeAnimatorController = PieceManager.action.GetAnimator(2);
		}
		public void SetHp(int hp, float time = 5, float time2 = 0.1f, bool noCor = false) {
			this.hp = hp;
			if (bossNumber) {
				bossNumber.RenderSpriteNum(hp, false);
			}
			if (piece.pieceActive && piece.render && !noCor) {
				StartCoroutine(MeTsubutte(time, time2));
			}
		}
		/// <summary>
		/// Idle loop: every time seconds, unless waiting or already showing the damage sprite
		/// mySprites[1], it shows mySprites[2] for time2 seconds and then mySprites[0]. It does not
		/// start when mySprites[2] is named dummy, and it ends if the renderer or that sprite is
		/// gone.
		/// </summary>
		IEnumerator MeTsubutte(float time = 5, float time2 = 0.1f) {
			if (piece.render == null || piece.mySprites[2] == null || piece.mySprites[2].name == "dummy") {
				yield break;
			}
			while (true) {
				yield return new WaitForSeconds(time);
				if (wait) {
					continue;
				}
				if (piece.render == null || piece.mySprites[2] == null) {
					yield break;
				}
				if (piece.render.sprite != piece.mySprites[1]) {
					piece.render.sprite = piece.mySprites[2];
					yield return new WaitForSeconds(time2);
					if (wait) {
						continue;
					}
					piece.render.sprite = piece.mySprites[0];
				}
			}
		}
		public void ChildTrigger() {
			animator.SetTrigger("BossAction");
		}
		public void EndAnim(string audioName) {
			// The value 8003 is the code Witch.AnimCallFunc reacts to with its summon step, so
			// this call closes the boss action.
			piece.theOne.AnimCallFunc(8003);
			PieceManager.action.InstantiateParticle(piece.Position, 26, -5, transform);
		}
		public void SkillWait(int sp = 2) {
			wait = true;
			if (piece.mySprites.Length > 0 && piece.render) {
				piece.render.sprite = piece.mySprites[sp];
			}
			// The sleep particle is created on the first wait and reused on later ones.
			if (!sleepParticle) {
				GameObject obj = PieceManager.action.InstantiateParticle(piece.Position, 213, -5, transform);
				if (obj) {
					sleepParticle = obj.GetComponent<ParticleSystem>();
				}
			}
			if (sleepParticle) {
				sleepParticle.Play();
			}
		}
		public void StopSleep() {
			wait = false;
			if (sleepParticle) {
				sleepParticle.Stop();
				sleepParticle.Clear();
			}
			if (piece != null && piece.theOne != null && piece.theOne.sozai[4] <= 0) {
				Debug.LogWarning("wait finish  :" + piece.systemName);
			}
		}
		public void Damage(int hp, bool onlyShake = false) {
			if (hp <= 0) {
				StopCoroutine("MeTsubutte");
			}
			this.hp = hp;
			if (bossNumber) {
				bossNumber.RenderSpriteNum(hp, false);
			}
			// A shake-only hit updates the number but leaves the sprite and the sleep state alone.
			if (onlyShake) {
				if (animator) {
					animator.SetTrigger("BossShake");
				}
				return;
			}
			if (piece.pieceActive && piece.render) {
				StartCoroutine(DamageIdleReturn());
			}
		}
		/// <summary>
		/// Shows the damage sprite for 0.3 seconds, then the idle sprite. It also calls StopSleep,
		/// so a full damage call wakes the boss.
		/// </summary>
		IEnumerator DamageIdleReturn() {
			StopSleep();
			if (piece.render) {
				if (piece.theOne.mySprites.Length > 1) {
					piece.render.sprite = piece.theOne.mySprites[1];
				}
				yield return new WaitForSeconds(0.3f);
				if (piece.mySprites.Length > 0 && piece.render) {
					piece.render.sprite = piece.mySprites[0];
				}
			}
		}
	}
}
