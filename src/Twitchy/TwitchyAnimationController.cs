/*
 * Runs a group of child animations layer by layer. Set turns the serialized flat animations list
 * and accumulativeLayerSizes into a two-dimensional list2dfier, rebuilding it each time
 * LayeredAnimations is read. A state request starts one of two coroutines, which hands the index
 * to every child in a layer, waits timeWaitPerLayer, then moves on, walking front to back or back
 * to front. Each child's completion, or an inactive child's skip, counts toward the total. The
 * caller's callback runs once, when the count reaches the total or timeOut elapses, and in those
 * two cases the controller's current state becomes the requested one.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Twitchy.Utility;

namespace Twitchy {
    public class TwitchyAnimationController : TwitchyAnimation {

        #region Variables
        [SerializeField]
        protected float timeWaitPerLayer = 0.1f;

        [SerializeField]
        protected bool isWillTimeOut = true;

        [SerializeField]
        [Tooltip("The time that the animation controller will considered all animations has completed regardless of whether that is the case.")]
        protected float timeOut = 5.0f;

        [SerializeField]
        [HideInInspector]
        protected List<TwitchyAnimation> animations = new List<TwitchyAnimation>();

        [SerializeField]
        [HideInInspector]
        protected List<int> accumulativeLayerSizes = new List<int>();

        protected TwitchyList2dfier<TwitchyAnimation> list2dfier;
        #endregion


        #region Properties
        public List<TwitchyAnimation> Animations { get { return animations; } }
        public List<int> AccumulativeLayerSizes { get { return accumulativeLayerSizes; } }

        public TwitchyList2dfier<TwitchyAnimation> LayeredAnimations
        {
            get
            {
                Set();
                return list2dfier;
            }
        }
        #endregion


        #region CODE
        /// <summary>
        /// A direct state change skips the layered run: every active child gets the same current
        /// state in the same frame, and null or inactive cells are passed over.
        /// </summary>
        protected override void ReportState() {
            for (int i = 0; i < list2dfier.LayerNum; i++) {
                for (int j = 0; j < list2dfier.GetCellNum(i); j++) {
                    if (list2dfier[i, j] != null && list2dfier[i, j].gameObject.activeInHierarchy) {
                        list2dfier[i, j].CurrentStateIndex = CurrentStateIndex;
                    }
                }
            }
        }

        protected override void ReportRunAnimation() {
            // Default setting: not reversed, smooth fps
            ReportRunAnimation(null, false, true);
        }

        protected override void ReportRunAnimation(Delegate.VoidDelegate _callback) {
            // Default setting: no reverse order, smooth fps
            ReportRunAnimation(_callback, false, true);
        }

        /// <summary>
        /// In the base class this bool is the smoothing flag; here it selects run order, and
        /// smoothing stays on by default.
        /// </summary>
        protected override void ReportRunAnimation(Delegate.VoidDelegate _callback, bool _isRunOrderReversed) {
            // Default setting: smooth fps
            ReportRunAnimation(_callback, _isRunOrderReversed, true);
        }

        protected void ReportRunAnimation(Delegate.VoidDelegate _callback, bool _isRunOrderReversed, bool _isUseSmoothFPS) {
            // The index is copied so a deferred run still targets this request even if
            // RequestedStateIndex changes before it starts.
            int requestedStateIndexCopy = RequestedStateIndex;


            // Whether to wait follows the component's IsUseSmoothFPS setting.
            if (IsUseSmoothFPS) {
                // Waits until the FPS recovers.
                if (_isRunOrderReversed) {
                    TwitchyFrameHelper.Instance.AcceptRun(
                        delegate () {
                            // A destroyed Unity object compares equal to null, so a run deferred
                            // past this controller's destruction is dropped.
                            if (this == null) {
                                return;
                            }

                            StartCoroutine(ChangeRequestedState_withReversedOrder(requestedStateIndexCopy, _callback));
                        });
                }
                else {
                    TwitchyFrameHelper.Instance.AcceptRun(
                        delegate () {
                            if (this == null) {
                                return;
                            }
                            StartCoroutine(ChangeRequestedState(requestedStateIndexCopy, _callback));
                        });
                }
            }
            else {
                // Or instantly runs the demand according to FPS.
                if (_isRunOrderReversed) {
                    StartCoroutine(ChangeRequestedState_withReversedOrder(requestedStateIndexCopy, _callback));
                }
                else {
                    StartCoroutine(ChangeRequestedState(requestedStateIndexCopy, _callback));
                }
            }
        }

        /// <summary>
        /// The controller does its work in the layered coroutines; this body replaces the base one,
        /// so after-animation changers are not reported from here.
        /// </summary>
        protected override IEnumerator Run(Delegate.VoidDelegate _callback) {
            yield return null;
        }
        protected IEnumerator ChangeRequestedState(int _requestedStateIndex, Delegate.VoidDelegate _callback) {

            // One flag, shared by the timeout and every completion closure, lets the callback run
            // at most once, whichever finishes first.
            bool isCallbackCalled = false;

            // Reading LayeredAnimations rebuilds list2dfier, so the loops below use the freshly
            // built lists.
            int totalAnimNum = LayeredAnimations.GetTotalCellNum();
            int completedAnimNum = 0;


            // Resets bacause developers might forget to turn off isStart after whole animations has successfully ended

            if (isWillTimeOut) {
                // The timeout runs as a separate coroutine on this component, so it keeps counting
                // while layers are still being walked.
                StartCoroutine(ProcessTimeOut(timeOut,
                    () => {
                        if (!isCallbackCalled) {
                            isCallbackCalled = true;
                            // On timeout the state is marked reached even if some children never
                            // called back.
                            currentStateIndex = _requestedStateIndex;

                            if (_callback != null) {
                                _callback();
                            }
                        }
                    }));
            }


            // If there's no animation to animate, instantly calls _callback

            if (list2dfier.LayerNum == 0) {
                if (!isCallbackCalled) {
                    isCallbackCalled = true;
                    if (_callback != null) _callback();
                }
            }


            // Animates through all of array list, using multidimensional list

            for (int layerNo = 0; layerNo < list2dfier.LayerNum; layerNo++) {
                // Each active child gets the request with false as its third argument, which a
                // plain animation reads as no smoothing wait and a child controller reads as
                // forward order.
                for (int animNo = 0; animNo < list2dfier.GetCellNum(layerNo); animNo++) {
                    // Checks if target animation is available
                    if (list2dfier[layerNo, animNo] != null && list2dfier[layerNo, animNo].gameObject.activeInHierarchy) {

                        // Animate the animation. If the animation is finished, add the completeAnimNum
                        list2dfier[layerNo, animNo].AcceptSetRequestedStateIndex(_requestedStateIndex,
                            delegate () {
                                // Children may call back in later frames, after this loop has
                                // moved on to later layers; the count is shared through the
                                // closure.
                                completedAnimNum++;

                                // If all animation process is finished, finalize it.
                                if (completedAnimNum == totalAnimNum) {
                                    if (!isCallbackCalled) {
                                        isCallbackCalled = true;
                                        currentStateIndex = _requestedStateIndex;

                                        Delegate.SafeCall(_callback);
                                    }
                                }
                            },
                        false);
                    }
                    else {
                        // Null or inactive cells count as done at once: with a total of 3 and one
                        // inactive child, that cell adds 1 right away and the two active
                        // children's callbacks bring the count to 3.
                        completedAnimNum++;

                        // If all animation process is finished, finalize it.
                        if (completedAnimNum == totalAnimNum) {
                            if (!isCallbackCalled) {
                                isCallbackCalled = true;
                                currentStateIndex = _requestedStateIndex;

                                Delegate.SafeCall(_callback);
                            }
                        }
                    }
                }


                // Waits until the next layer begin to run animation.

                float timePassed = 0.0f;

                // Using <= waits at least one frame even with a zero gap; with 0.1 s and 0.04 s
                // frames it waits three frames (0.04, 0.08, 0.12). The wait also follows the last
                // layer, but completion comes from the callbacks, not from this loop ending.
                while (timePassed <= timeWaitPerLayer) {
                    yield return null;
                    timePassed += Time.deltaTime;
                }
            }
        }


        // If timeOut has passed, calls the _callback
        protected IEnumerator ProcessTimeOut(float _timeOut, Action _callback) {
            float timePassed = 0.0f;

            // Time.deltaTime is scaled time, so with a time scale of 0 the timeout never fires; a
            // 5 s timeout fires on the first frame where the summed frame times reach 5.
            while (timePassed < _timeOut) {

                yield return null;
                timePassed += Time.deltaTime;
            }

            // After time out, calls back
            if (_callback != null) {
                _callback();
            }
        }


        // Reversed order run to make anormation looks... like you know...
        protected IEnumerator ChangeRequestedState_withReversedOrder(int _requestedStateIndex, Delegate.VoidDelegate _callback) {

            bool isCallbackCalled = false;

            int totalAnimNum = LayeredAnimations.GetTotalCellNum();
            int completedAnimNum = 0;


            // Resets bacause developers might forget to turn off isStart after whole animations has successfully ended

            if (isWillTimeOut) {
                StartCoroutine(ProcessTimeOut(timeOut,
                    () => {
                        if (!isCallbackCalled) {
                            isCallbackCalled = true;
                            currentStateIndex = _requestedStateIndex;

                            if (_callback != null) {
                                _callback();
                            }
                        }
                    }));
            }


            // If there's no animation to animate, instantly calls _callback

            if (list2dfier.LayerNum == 0) {
                if (!isCallbackCalled) {
                    isCallbackCalled = true;
                    if (_callback != null) _callback();
                }
            }


            // Animates through all of array list, using multidimensional list

            for (int layerNo = list2dfier.LayerNum - 1; layerNo >= 0; layerNo--) {
                // Last layer first and, inside it, last cell first, so the walk mirrors the
                // forward one.
                for (int animNo = list2dfier.GetCellNum(layerNo) - 1; animNo >= 0; animNo--) {
                    // Checks if target animation is available
                    if (list2dfier[layerNo, animNo] != null && list2dfier[layerNo, animNo].gameObject.activeInHierarchy) {
                        // Child controllers are told to reverse too, so the reversal carries down
                        // nested controllers; other children get the same call as in the forward
                        // walk.
                        if (list2dfier[layerNo, animNo] is TwitchyAnimationController) {
                            // Modified to call last animation

                            // Animate the animation. If the animation is finished, add the completeAnimNum
                            ((TwitchyAnimationController)list2dfier[layerNo, animNo])
                                .AcceptSetRequestedStateIndex(_requestedStateIndex,
                                delegate () {
                                    completedAnimNum++;

                                    // If all animation process is finished, finalize it.
                                    if (completedAnimNum == totalAnimNum) {
                                        if (!isCallbackCalled) {
                                            isCallbackCalled = true;
                                            currentStateIndex = _requestedStateIndex;

                                            Delegate.SafeCall(_callback);
                                        }
                                    }
                                },
                            true, false);
                        }
                        else {
                            // Animate the animation. If the animation is finished, add the completeAnimNum
                            list2dfier[layerNo, animNo].AcceptSetRequestedStateIndex(_requestedStateIndex,
                                    delegate () {
                                        completedAnimNum++;

                                        // If all animation process is finished, finalize it.
                                        if (completedAnimNum == totalAnimNum) {
                                            if (!isCallbackCalled) {
                                                isCallbackCalled = true;
                                                currentStateIndex = _requestedStateIndex;

                                                Delegate.SafeCall(_callback);
                                            }
                                        }
                                    },
                            false);
                        }
                    }
                    else {
                        completedAnimNum++;

                        // If all animation process is finished, finalize it.
                        if (completedAnimNum == totalAnimNum) {
                            if (!isCallbackCalled) {
                                isCallbackCalled = true;
                                currentStateIndex = _requestedStateIndex;

                                Delegate.SafeCall(_callback);
                            }
                        }
                    }
                }

                // Waits until the next layer begin to run animation.

                float timePassed = 0.0f;

                while (timePassed <= timeWaitPerLayer) {
                    yield return null;
                    timePassed += Time.deltaTime;
                }
            }
        }

        /// <summary>
        /// A new list2dfier is built on every call, so changes to animations or
        /// accumulativeLayerSizes take effect the next time this runs.
        /// </summary>
        protected override void Set() {
            list2dfier = new TwitchyList2dfier<TwitchyAnimation>(animations, accumulativeLayerSizes);
        }

        protected void OnEnable() {
            ReportSet();
        }

        // _isRunOrderReversed: if true, will run the animation in a reversed order. Feels more war-ripped.
        public override void AcceptSetRequestedStateIndex(int _stateIndex, Delegate.VoidDelegate _callback, bool _isRunOrderReversed) {
            // For a controller the third bool means reversed order, not smoothing; callers holding
            // the base type get that meaning through virtual dispatch.
            AcceptSetRequestedStateIndex(_stateIndex, _callback, _isRunOrderReversed, true);
        }
        public void AcceptSetRequestedStateIndex(int _stateIndex, Delegate.VoidDelegate _callback, bool _isRunOrderReversed, bool _isUseSmoothFPS) {
			// Unlike the base version, the request is not passed on to next changers here.
			requestedStateIndex = _stateIndex;
			ReportRunAnimation(_callback, _isRunOrderReversed, _isUseSmoothFPS);
        }

        /// <summary>
        /// Only the children are stopped; this override doesn't call the base, so the layer walk
        /// and timeout coroutines on this controller keep running.
        /// </summary>
        public override void AcceptStopAllAnimation() {
            // Stops animations in AnimationArray
            for (int i = 0; i < LayeredAnimations.LayerNum; i++) {
                for (int j = 0; j < LayeredAnimations.GetCellNum(i); j++) {
                    if (LayeredAnimations[i, j] != null) {

                        LayeredAnimations[i, j].AcceptStopAllAnimation();
                    }
                }
            }
        }

        /// <summary>
        /// Inactive children are reset too, unlike in the run paths, which skip them.
        /// </summary>
        public void AcceptResetAnimation() {
            // Resets animations in AnimationArray
            for (int i = 0; i < LayeredAnimations.LayerNum; i++) {
                for (int j = 0; j < LayeredAnimations.GetCellNum(i); j++) {
                    if (LayeredAnimations[i, j] != null) {

                        LayeredAnimations[i, j].AcceptReset();
                    }
                }
            }
        }
        #endregion
    }
}
