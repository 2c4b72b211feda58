/*
 * Easing image base that adds an empty virtual Init(int) for subclasses to override.
 */
using UnityEngine;

namespace TeamSelect {
    public class TeamSelectEasingUIObjectBase : multi.EasingUIImage {
        protected override void Awake() {
            base.Awake();
        }
        public virtual void Init(int affilication) {

        }
    }
}
