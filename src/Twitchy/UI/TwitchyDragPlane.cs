/*
 * Moves a set of UI objects together by dragging, keeping them covering a border rectangle the way
 * scroll content does, and lets them coast after release. Start takes the canvas from
 * MainUIController, then Set caches the world units per pixel, the border's corners and each
 * mover's RectTransform. While the component is enabled, DragListener's drag events are scaled per
 * axis, converted from pixels to world units and passed to Move. Move damps vertical motion that
 * would pull a mover's edge further inside the border and stops horizontal motion at the side
 * edges; after release, Sliding keeps moving the objects in the last direction at a shrinking
 * speed.
 */
namespace Twitchy.UI
{
    using Math;

    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class TwitchyDragPlane : MonoBehaviour
    {
        protected DragAnalyser dragAnalyser;
        protected bool isSet;

        [SerializeField]
        [HideInInspector]
        public GameObject borderGO;

        [SerializeField]
        protected List<GameObject> movers;
        protected List<RectTransform> moversRectTrasforms;

        [SerializeField]
        protected DragDropEventListener dragListener;
        [SerializeField]
        protected Canvas can;
        [SerializeField]
        protected Camera cam;
        [SerializeField]
        protected Vector2 dragDeltaEffectiveness = new Vector2(1.0f, 1.0f);
        [SerializeField]
        protected float deceleration = 1.0f;

        [SerializeField]
        [HideInInspector]
        public bool isBordered = true;
        [SerializeField]
        [HideInInspector]
        public float elasticity = 0.10f;

        /// <summary>
        /// World corners of the border in Unity's order: 0 bottom-left, 1 top-left, 2 top-right, 3
        /// bottom-right.
        /// </summary>
        protected Vector3[] borderVectorAry = new Vector3[4];

        protected float pixelRatio = 1.0f;

        public float Deceleration { get { return deceleration; } }
        public bool IsBordered { get { return isBordered; } }
        public float Elasticity { get { return elasticity; } }
        public GameObject BorderGO { get { return borderGO; } }
        public float PixelRatio { get { return pixelRatio; } }
        public bool IsSet { get { return isSet; } }
        public List<GameObject> Movers { get { return movers; } }
        public List<RectTransform> MoversRectTrasforms { get { return moversRectTrasforms; } }
        public DragDropEventListener DragListener { get { return dragListener; } }
        public Canvas Can { get { return can; } set { can = value; } }
        public Camera Cam { get { return cam; } set { cam = value; } }

        protected bool IsUnderTopBoundary(RectTransform _comparer)
        {
            Vector3[] targetArray = new Vector3[4];
            _comparer.GetWorldCorners(targetArray);

            // True while the mover's top edge is at or below the border's top, leaving a gap above
            // it.
            if (targetArray[1].y <= borderVectorAry[1].y)
            {
                return true;
            }

            return false;
        }

        protected bool IsOverBottomBoundary(RectTransform _comparer)
        {
            Vector3[] targetArray = new Vector3[4];
            _comparer.GetWorldCorners(targetArray);

            if (targetArray[0].y >= borderVectorAry[0].y)
            {
                return true;
            }

            return false;
        }

        protected float RetrieveOverBorderRatio(RectTransform _comparer)
        {
            Vector3[] targetArray = new Vector3[4];
            _comparer.GetWorldCorners(targetArray);

            float height = targetArray[1].y - targetArray[0].y;
            float elasticHeight = height * Elasticity;

            // Bottom is checked first; the result is how far the exposed edge has moved into the
            // elastic band, as a fraction of that band, and 0 when neither edge is exposed.
            if (IsOverBottomBoundary(_comparer))
            {
                return (targetArray[0].y - borderVectorAry[0].y) / elasticHeight;
            }
            else if (IsUnderTopBoundary(_comparer))
            {
                return (borderVectorAry[1].y - targetArray[1].y) / elasticHeight;
            }

            return 0.0f;
        }

        protected void Move(Vector3 _delta)
        {
            if (IsBordered)
            {
                // Every mover can shrink the same _delta, and the final value moves all of them,
                // so they stay aligned.
                for (int i = 0; i < movers.Count; i++)
                {
                    Vector3[] targetArray = new Vector3[4];
                    MoversRectTrasforms[i].GetWorldCorners(targetArray);

                    float height = targetArray[1].y - targetArray[0].y;
                    float elasticHeight = height * Elasticity;

                    // Calculating delta when crossing bottom or top boundaries

                    if (_delta.y > 0.0f && IsOverBottomBoundary(MoversRectTrasforms[i]))
                    {
                        // With a mover 10 high and elasticity 0.1 the band is 1; a bottom edge 0.4
                        // above the border's bottom gives a ratio of 0.4, so the delta is scaled
                        // by 0.6. Past a full band the factor turns negative and reverses the
                        // motion.
                        float ratio = (targetArray[0].y - borderVectorAry[0].y) / elasticHeight;
                        _delta.y *= 1.0f - ratio;
                    }
                    else if (_delta.y < 0.0f && IsUnderTopBoundary(MoversRectTrasforms[i]))
                    {
                        float ratio = (borderVectorAry[1].y - targetArray[1].y) / elasticHeight;
                        _delta.y *= 1.0f - ratio;
                    }

                    // Calculating delta when crossing left or right boundaries

                    if (_delta.x > 0.0f && targetArray[0].x >= borderVectorAry[0].x)
                    {
                        // Horizontal motion stops outright once the mover's left edge reaches
                        // the border's left edge; there is no elastic give on this axis.
                        _delta.x = 0.0f;
                    }
                    else if (_delta.x < 0.0f && targetArray[2].x <= borderVectorAry[2].x)
                    {
                        _delta.x = 0.0f;
                    }
                }
            }

            // Finaly moves the position

            for (int i = 0; i < movers.Count; i++)
            {
                // Position is shifted in world space, which is why drag input is converted with
                // pixelRatio first.
                movers[i].transform.position += _delta;
            }
        }

        protected IEnumerator Sliding(Vector3 _endDragSpeed)
        {
            // Speed is the end-drag delta's length in world units, reduced by Deceleration once
            // per frame regardless of frame time: starting from 3.5 with Deceleration 1, it moves
            // 2.5, 1.5 and 0.5, then stops.
            float speed = _endDragSpeed.magnitude;
            Vector3 direction = _endDragSpeed.normalized;

            while (true)
            {
            	// Decelerate
                speed -= Deceleration;
                if (speed <= 0.0f) break;

                // When one of movers has been crossed a threasure, stop the sliding
                for (int i = 0; i < Movers.Count; i++)
                {
                    // Sliding ends once any mover is at least 90% into the elastic band.
                    if (RetrieveOverBorderRatio(MoversRectTrasforms[i]) >= 0.9f)
                    {
                        yield break;
                    }
                }

                // positional move the gameobject
                Move(direction * speed);

                yield return null;
            }


        }


        protected void HandleOnDrag(Vector2 _delta)
        {
            // Each axis is scaled separately, so a value of 0 locks that axis.
            _delta = new Vector2(_delta.x * dragDeltaEffectiveness.x, _delta.y * dragDeltaEffectiveness.y);

            if (dragAnalyser == null)
                dragAnalyser = new DragAnalyser(_delta, 10);

            // changes pixel to world position
            Move(new Vector3(_delta.x * pixelRatio, _delta.y * pixelRatio, 0.0f));

        }

        private void HandleOnEndDrag(Vector2 _delta)
        {
            _delta = new Vector2(_delta.x * dragDeltaEffectiveness.x, _delta.y * dragDeltaEffectiveness.y);
            Move(new Vector3(_delta.x * pixelRatio, _delta.y * pixelRatio, 0.0f));
            // The release delta moves the objects once more and then seeds the slide with the same
            // world-space value.
            StartCoroutine(Sliding(new Vector3(_delta.x * pixelRatio, _delta.y * pixelRatio, 0.0f)));
        }

        protected void Set()
        {
            // Runs only once, so later changes to the camera, the border or the movers are not
            // picked up.
            if (isSet) return;

            isSet = true;

            // An orthographic camera shows orthographicSize * 2 world units over pixelHeight
            // pixels; size 5 over 1000 pixels gives 0.01 world units per pixel.
            pixelRatio = Can.worldCamera.orthographicSize * 2.0f / Can.worldCamera.pixelHeight;
            borderGO.GetComponent<RectTransform>().GetWorldCorners(borderVectorAry);

            moversRectTrasforms = new List<RectTransform>();
            foreach (GameObject eachMover in movers)
            {
                moversRectTrasforms.Add(eachMover.GetComponent<RectTransform>());
            }
        }

        /// <summary>
        /// The handlers are added on every enable and removed on disable.
        /// </summary>
        private void OnEnable()
        {
            DragListener.onDrag += HandleOnDrag;
            DragListener.onEndDrag += HandleOnEndDrag;
        }

        private void OnDisable()
        {
            DragListener.onDrag -= HandleOnDrag;
            DragListener.onEndDrag -= HandleOnEndDrag;
        }

        private void Start()
        {
            // The canvas set in the Inspector is replaced before Set reads its world camera.
            can = MainUIController.Instance.FrontUICanvas;
            Set();
        }
    }
}
