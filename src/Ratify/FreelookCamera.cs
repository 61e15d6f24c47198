/*
 * Lets a single finger drag the move target across the plane set by planeUp and planeNormal, then
 * flicks it with an impulse on lift-off. Update reads the first touch and starts a pan only on a
 * Began phase that is not over a UI element, storing the start cursor and target positions and
 * making the body kinematic. FixedUpdate then places the target from the offset since that start
 * while the touch moves, and on Ended returns the body to physics with an impulse from the last
 * cursor change. Factor scales the drag and starts at 1.
 */
using Cinemachine;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;

namespace Ratify
{
    /// <summary>
    /// Will drag the map on cursor input.
    /// </summary>
    [RequireComponent(typeof(ICinemachineCamera))]
    public class FreelookCamera : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody moveTarget = null;

        private bool isPanning = false;

        [SerializeField]
        private float sensitivity = 1f;
        [SerializeField]
        private float force = 1f;

        [SerializeField]
        private Vector3 planeNormal = Vector3.forward;
        [SerializeField]
        private Vector3 planeUp = Vector3.up;

        private Vector3 startCursorPos = Vector3.zero;
        private Vector3 startMapPos = Vector3.zero;
        private Vector3 cursorPosLastFrame = Vector3.zero;
        /// <summary>
        /// The touch is kept between Update and FixedUpdate, so FixedUpdate acts on the latest
        /// phase Update stored.
        /// </summary>
        private Touch touch = new Touch();

        public float Factor { get; set; }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawRay(transform.position, planeUp);

            Gizmos.color = Color.blue;
            Gizmos.DrawRay(transform.position, planeNormal);

            Gizmos.color = Color.red;
            Gizmos.DrawRay(transform.position, Vector3.Cross(planeNormal, planeUp));
        }

        private void Awake()
        {
            Factor = 1f;
        }

        private void OnEnable()
        {
            cursorPosLastFrame = Input.mousePosition;
            isPanning = false;

            // If the mouse is already down when enabled, the start positions are taken right away.
            if(Input.GetMouseButton(0))
            {
                // Set base cursor and position early
                startCursorPos = Input.mousePosition;
                startMapPos = moveTarget.transform.position;
            }
        }

        private void Update()
        {
            // Zero touches or several touches end any pan; only exactly one finger drives this
            // camera.
            if (Input.touchCount != 1)
            {
                if (isPanning)
                {
                    // A pan cut short (a second finger, or the touch lost) lets go of the target
                    moveTarget.isKinematic = false;
                }
                isPanning = false;
                return;
            }

            // The previous touch position is saved before the new touch is read, giving the
            // per-frame change used for the flick.
            cursorPosLastFrame = touch.position;
            touch = Input.GetTouch(0);
            var cursorPos = touch.position;

            if (!isPanning)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    // Touches that begin over a UI element do not start a pan.
                    if (!(EventSystem.current != null && EventSystem.current.IsPointerOverGameObject(touch.fingerId)))
                    {
                        startCursorPos = cursorPos;
                        startMapPos = moveTarget.transform.position;
                        moveTarget.isKinematic = true;
                        isPanning = true;
                    }
                }
            }
        }

        private void FixedUpdate()
        {
            Vector3 cursorPos = touch.position;

            if (isPanning)
            {
                if (touch.phase == TouchPhase.Moved)
                {
                    // Position comes from the start positions rather than being added each step,
                    // so the target follows the finger's total offset; a 100 pixel drag right with
                    // sensitivity 1, Factor 1 and a 0.02 step moves it 2 units along the right
                    // axis.
                    var dPos = (cursorPos - startCursorPos) * sensitivity;
                    var mapPos = startMapPos + GetMovementVector(dPos) * Time.deltaTime * Factor;
                    moveTarget.transform.position = mapPos;
                }
                else if (touch.phase == TouchPhase.Ended)
                {
                    // The finger has given up and stopped touching the screen
                    isPanning = false;
                    // Only the last frame's cursor change, scaled by force, feeds the impulse.
                    var diff = (cursorPos - cursorPosLastFrame) * force;
                    moveTarget.isKinematic = false;

                    moveTarget.AddForce(GetMovementVector(diff), ForceMode.Impulse);
                }
            }
        }

        private Vector3 GetMovementVector(Vector3 v)
        {
            var right = Vector3.Cross(planeUp, planeNormal);
            return right * v.x + planeUp * v.y;
        }
    }
}
