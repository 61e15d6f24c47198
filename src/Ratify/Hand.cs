using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Represents hand animations and physics of the cursor interface
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Hand : MonoBehaviour
    {
        [SerializeField]
        private Camera targetCamera = null;

        [SerializeField]
        private Vector3 planeDir = Vector3.up;
        [SerializeField]
        private Vector3 planePos = Vector3.zero;

        private Touch touch = new Touch();

        /// <summary>
        /// Event to trigger when a grab attempt succeeds
        /// </summary>
        public event System.Action<Grabbable> OnGrab;
        /// <summary>
        /// Event to trigger when an object is released from grab or until mouse up
        /// </summary>
        public event System.Action<Grabbable> OnRelease;
        /// <summary>
        /// Event to trigger when the cursor clicks on the game and no objects are found
        /// </summary>
        public event System.Action OnFailedAttempt;

        /// <summary>
        /// The current grabbable held by this object
        /// </summary>
        public Grabbable HeldObject { get; private set; }

        private void Update()
        {
            // Only the first touch drives the hand.
            if (Input.touchCount == 0)
                return;

            touch = Input.GetTouch(0);

            var touchPos = touch.position;
            // Clamped so the ray always starts from a point on screen.
            touchPos.x = Mathf.Clamp(touch.position.x, 0, Screen.width);
            touchPos.y = Mathf.Clamp(touch.position.y, 0, Screen.height);

            // Assume horizontal plane
            var plane = new Plane(planeDir, planePos);
            
            // Find the point on the plane
            var ray = targetCamera.ScreenPointToRay(touchPos);
            var distance = 0F;

            // Follow the ray
            if (plane.Raycast(ray, out distance))
            {
                transform.position = ray.GetPoint(distance);
            }

            // Just started touching
            if (touch.phase == TouchPhase.Began)
            {
                ray = targetCamera.ScreenPointToRay(touchPos);
                RaycastHit hit;
                // Only the Grabbable layer is tested, up to 1000 units away. When a transform has
                // both components, grabbing takes precedence over clicking.
                if (Physics.Raycast(ray, out hit, 1000f, LayerMask.GetMask("Grabbable")))
                {
                    var clickable = hit.transform.GetComponent<Clickable>();
                    var grabbable = hit.transform.GetComponent<Grabbable>();
                    if (grabbable != null)
                    {
                        Grab(grabbable);
                    }
                    else if (clickable != null)
                    {
                        Click(clickable);
                    }
                }
                else
                {
                    // A hit with neither component raises nothing. Only a complete miss counts as
                    // a failed attempt.
                    OnFailedAttempt?.Invoke();
                }
            }
            // Finish grabbing
            else if (touch.phase == TouchPhase.Ended)
            {
                Release();
            }
        }

        /// <summary>
        /// Shortcut to release an object without touch
        /// </summary>
        public void Release()
        {
            if (HeldObject == null)
                return;

            var previouslyHeld = HeldObject;
            // HeldObject is cleared before any event runs. A Release re-entered from a handler
            // then returns early, and handlers see nothing held.
            HeldObject = null;

            previouslyHeld.Release();

            // Destroy is deferred, so the joint still exists until the end of the frame.
            Destroy(previouslyHeld.GetComponent<FixedJoint>());

            OnRelease?.Invoke(previouslyHeld);
        }

        /// <summary>
        /// Trigger a click event on a clickable
        /// </summary>
        public void Click(Clickable clickable)
        {
            clickable.Click();
        }

        /// <summary>
        /// Shortcut to grab object without touch. You will not need to
        /// invoke this unless there is a scripted sequence.
        /// </summary>
        /// <param name="grabbable"></param>
        public void Grab(Grabbable grabbable)
        {
            // A disabled grabbable is ignored, and the current held object is kept.
            if (!grabbable.enabled)
                return;

            // The current object is released first, so at most one object is held and joined.
            Release();

            HeldObject = grabbable;
            HeldObject.Grab();

            // The joint ties the grabbable to the hand's rigidbody so it follows the hand.
            var joint = HeldObject.gameObject.AddComponent<FixedJoint>();
            joint.connectedBody = GetComponent<Rigidbody>();

            OnGrab?.Invoke(grabbable);
        }
    }
}
