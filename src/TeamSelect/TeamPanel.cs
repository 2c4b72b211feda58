/*
 * One page of the three-party carousel. It moves itself by anchored position, fills its TeamCard
 * slots from a party's member uuids, and exposes a DOTween anchor tween that TeamScreen chains
 * completion callbacks onto.
 */
using UnityEngine;
using DG.Tweening;

namespace TeamSelect {
    public class TeamPanel : multi.UIImage {
        public RectTransform rectTrans {
            set { rectTransform = value; }
        }
        public Vector2 anchoredPos {
            get { return rectTransform.anchoredPosition; }
            set { rectTransform.anchoredPosition = value; }
        }
        [SerializeField]
        TeamCard[] card;
        RectTransform rectTransform;
        protected override void Awake() {
            rectTransform = GetComponent<RectTransform>();
        }
        /// <summary>
        /// Lets InitPanel fetch the RectTransform itself when Awake has not set it yet.
        /// </summary>
        void checkRectTrans() {
            if (rectTransform == null) {
                rectTransform = GetComponent<RectTransform>();
            }
        }
        public void InitPanel(api.PartyListAPI.Member[] member, Vector2 pos) {
            checkRectTrans();
            rectTransform.anchoredPosition = pos;
            // Member is indexed by card slot, so the member array needs at least card.Length
            // entries.
            for (int i = 0; i < card.Length; i++) {
                card[i].Init(member[i].uuid, true);
            }
        }
        public void ChangeMember(int index, int id) {
            card[index].Init(id, true);
        }
        public override void Delete() {
            for (int i = 0; i < card.Length; i++) {
                card[i].Delete();
            }
        }

        /// <summary>
        /// Returns the tweener so the caller can attach OnComplete, as TeamScreen does to reopen
        /// input.
        /// </summary>
        public Tweener doAnchorPos(Vector2 pos, float time) {
            return rectTransform.DOAnchorPos(pos, time);
        }
    }
}
