/*
 * Closes itself when its splash sequence reports completion; the callback is hooked up once, at
 * initialization.
 */
using UnityEngine;

namespace Ratify.UI {
    public class Splash : FenbeTra.UIRoot {

        [SerializeField]
        private braneVan.SplashSequence splashSequence = default;

        //----------

        protected override void HandleInitialize() {
            this.splashSequence.OnComplete += () => {
                this.Close();
            };
        }

    }

}
