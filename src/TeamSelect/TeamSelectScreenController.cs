/*
 * Base for the team-select screens. It gets the AudioSource in Awake and plays sound effects by
 * indexing audioclips with SeType, so the clip order must follow Click, Decision, WindowOpen,
 * WindowClose. It also declares title states and a virtual FadeIn hook.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeamSelect {
    public abstract class TeamSelectScreenController : multi.ScreenController {
        /// <summary>
        /// Static sprite cache shared by every screen controller, kept across instances.
        /// </summary>
        public static Dictionary<string, Sprite> Sprites = new Dictionary<string, Sprite>();
        [SerializeField]
        protected AudioClip[] audioclips;
        protected AudioSource audiosource;
        protected override void Awake() {
            base.Awake();
            audiosource = GetComponent<AudioSource>();
        }
        protected void PlayeSE(SeType type) {
            // audioclips needs at least four entries, since WindowClose maps to index 3.
            audiosource.clip = audioclips[(int)type];
            audiosource.Play();
        }

        public enum MemberScreenTitleState {
            homeCharaSet = 0,
            cardAll = 1,
            cardSelect = 2,
            cardDetail = 3,
            background = 4,
        }
        /// <summary>
        /// メンバー画面特化のタイトルフェードイン
        /// </summary>
        /// <param name="state">State.</param>
        /// <param name="cardID">Card identifier.</param>
        public virtual void FadeIn(MemberScreenTitleState state, int cardID = 0) {

        }
        protected enum SeType {
            Click,
            Decision,
            WindowOpen,
            WindowClose,
        }
    }
}
