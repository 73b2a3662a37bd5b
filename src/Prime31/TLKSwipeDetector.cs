/*
 * Detects one swipe from the first live touch tracked by TouchKitLite and raises onSwipeDeteced
 * with its direction. A touch that begins resets the candidate directions to _swipesToDetect and
 * records the start point and time. Each move rules out directions opposite to that frame's
 * motion. It then checks whether travel from the start, in centimetres, exceeds the minimum
 * distance while staying within the allowed sideways variance. At most one event is raised per
 * touch, and swipeVelocity keeps the centimetres per second of the last detected swipe.
 */
using Prime31;
using System;
using UnityEngine;

namespace Prime31 {
    public class TLKSwipeDetector : MonoBehaviour {
        public event Action<SwipeDirection> onSwipeDeteced;
        /// <summary>
        /// Seconds allowed for a swipe; 0 or less removes the limit.
        /// </summary>
        public float timeToSwipe = 0.5f;
        /// <summary>
        /// Centimetres along the swipe axis that must be exceeded.
        /// </summary>
        public float _minimumDistance = 2f;
        /// <summary>
        /// Centimetres of perpendicular drift still accepted.
        /// </summary>
        public float _allowedVariance = 1.5f;
        public SwipeDirection _swipesToDetect = SwipeDirection.All;
        public float swipeVelocity;
        /// <summary>
        /// Starts true so nothing is checked before a touch begins, and is set true again once a
        /// swipe is reported.
        /// </summary>
        private bool _didCompleteDetection = true;
        private SwipeDirection completedSwipeDirection;

        private Vector2 _startPoint;
        private float _startTime;
        /// <summary>
        /// Bit set of directions still possible for the current touch.
        /// </summary>
        private SwipeDirection _swipeDetectionState;
        private void Update() {
            if (TouchKitLite.instance.liveTouches.Count == 0) {
                return;
            }

            TKTouch t = TouchKitLite.instance.liveTouches[0];
            if (t.phase == UnityEngine.TouchPhase.Began) {
                _swipeDetectionState = _swipesToDetect;
                _startPoint = t.position;
                _startTime = Time.time;
                _didCompleteDetection = false;
            }

            if (!_didCompleteDetection && t.phase == UnityEngine.TouchPhase.Moved) {
                if (checkForSwipeCompletion(t)) {
                    _didCompleteDetection = true;
                    if (onSwipeDeteced != null) {
                        onSwipeDeteced(completedSwipeDirection);
                    }
                }
            }
        }
        private bool checkForSwipeCompletion(TKTouch touch) {

            // A slow swipe does not end detection, but every later move also fails until a new
            // touch begins.
            if (timeToSwipe > 0f && (Time.time - _startTime) > timeToSwipe) {
                return false;
            }

            // Any rightward motion in a single frame rules out Left for the rest of the touch.
            if (touch.deltaPosition.x > 0f) {
                _swipeDetectionState &= ~SwipeDirection.Left;
            }

            if (touch.deltaPosition.x < 0f) {
                _swipeDetectionState &= ~SwipeDirection.Right;
            }

            if (touch.deltaPosition.y < 0f) {
                _swipeDetectionState &= ~SwipeDirection.Up;
            }

            if (touch.deltaPosition.y > 0f) {
                _swipeDetectionState &= ~SwipeDirection.Down;
            }

            // Pixels become centimetres: at 60 pixels per cm a 150-pixel move is 2.5, past the
            // default 2.
            float distX = Mathf.Abs(_startPoint.x - touch.position.x) / TouchKitLite.instance.screenPixelsPerCm;
            float distY = Mathf.Abs(_startPoint.y - touch.position.y) / TouchKitLite.instance.screenPixelsPerCm;

            // swipe left
            if ((_swipeDetectionState & SwipeDirection.Left) != 0 && distX > _minimumDistance) {
                if (distY < _allowedVariance) {
                    completedSwipeDirection = SwipeDirection.Left;
                    swipeVelocity = distX / (Time.time - _startTime);
                    return true;
                }

                // Passing the distance with too much drift drops this direction for good, so a
                // diagonal drag cannot later count as it.
                _swipeDetectionState &= ~SwipeDirection.Left;
            }

            // swipe right
            if ((_swipeDetectionState & SwipeDirection.Right) != 0 && distX > _minimumDistance) {
                if (distY < _allowedVariance) {
                    completedSwipeDirection = SwipeDirection.Right;
                    swipeVelocity = distX / (Time.time - _startTime);
                    return true;
                }

                _swipeDetectionState &= ~SwipeDirection.Right;
            }

            // swipe up
            if ((_swipeDetectionState & SwipeDirection.Up) != 0 && distY > _minimumDistance) {
                if (distX < _allowedVariance) {
                    completedSwipeDirection = SwipeDirection.Up;
                    swipeVelocity = distY / (Time.time - _startTime);
                    return true;
                }

                _swipeDetectionState &= ~SwipeDirection.Up;
            }

            // swipe down
            if ((_swipeDetectionState & SwipeDirection.Down) != 0 && distY > _minimumDistance) {
                if (distX < _allowedVariance) {
                    completedSwipeDirection = SwipeDirection.Down;
                    swipeVelocity = distY / (Time.time - _startTime);
                    return true;
                }

                _swipeDetectionState &= ~SwipeDirection.Down;
            }

            return false;
        }
    }
}
