using UnityEngine;
using Twitchy.Utility;


namespace Twitchy {
    /// <summary>
    /// Runs one of the stateAry entries on AnimatedGO; RequestedStateIndex must be a valid index
    /// into stateAry.
    /// </summary>
    public abstract class TwitchyAnimationActor : TwitchyAnimation {
        #region Variables
        [SerializeField]
        protected GameObject animatedGO;

        [SerializeField]
        protected float intervalTime = 1.0f;

        [SerializeField]
        protected AnimationStates[] stateAry = new AnimationStates[]{
            AnimationStates.Animate,
        };
        #endregion


        #region Properties
        /// <summary>
        /// Falls back to this component's own GameObject when nothing is assigned.
        /// </summary>
        public GameObject AnimatedGO {
            get {
                if (animatedGO == null) {
                    animatedGO = gameObject;
                }

                return animatedGO;
            }
        }
        #endregion


        #region CODE
        protected override void ReportRunAnimation(Delegate.VoidDelegate _callback, bool _isUseSmoothFPS) {
            base.ReportRunAnimation(_callback, _isUseSmoothFPS);

            // For running valid next demands out of requrested state

            bool isNeedInstantRun = _isUseSmoothFPS;

            // As some state might not need to process any demand,
            // ignores the run to prevent unnecessary load when requestedStateIndex is stateless.
            if (RequestedStateIndex == CurrentStateIndex) {
                // Requesting the state already held finishes at once, so chained callers are not
                // left waiting.
                Delegate.SafeCall(_callback);
                return;
            }

            // Designates the order of demands.
            // If true, will use run animation in reversed order.
            if (stateAry[RequestedStateIndex] == AnimationStates.ReverseAnimate ||
                stateAry[RequestedStateIndex] == AnimationStates.AtReverseAnimationStart ||
                stateAry[RequestedStateIndex] == AnimationStates.AtReverseAnimationMiddle ||
                stateAry[RequestedStateIndex] == AnimationStates.AtReverseAnimationEnd) {
                isAnimReversed = true;
            }
            else {
                isAnimReversed = false;
            }

            if (isNeedInstantRun == true) {

                // Waits until the FPS recovers.
                TwitchyFrameHelper.Instance.AcceptRun(delegate () {
                    // The frame helper can call back after this object has been destroyed; Unity's
                    // overloaded null check catches that case.
                    if (this == null) {
                        return;
                    }
                    StartCoroutine(Run(_callback));
                });
            }
            else {

                // Or instantly runs the demand according to FPS.
                StartCoroutine(Run(_callback));
            }
        }
        #endregion
    }
}
