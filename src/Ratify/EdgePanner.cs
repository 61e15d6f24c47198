/*
 * Pans the camera rig's rigidbody while the mouse sits in a band along a screen edge, faster the
 * nearer it is to the edge as shaped by speedCurve. Each FixedUpdate checks the horizontal and
 * vertical bands separately, so a corner moves the target along both axes at once. Each edge uses
 * a fixed direction in plane coordinates, which GetMovementVector maps onto the plane given by
 * planeUp and planeNormal.
 */
using Cinemachine;
using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Will pan the custom camera rig based on mouse coordinates when the cursor is near the left/right/bottom/up boundaries of the screen.
    /// </summary>
    [RequireComponent(typeof(ICinemachineCamera))]
    public class EdgePanner : MonoBehaviour
    {
        [SerializeField]
        private Rigidbody moveTarget = null;

        [SerializeField]
        [Range(0f, 1f)]
        private float width = 0.25f;
        [SerializeField]
        [Range(0f, 1f)]
        private float height = 0.25f;
        [SerializeField]
        private float speed = 1f;
        [SerializeField]
        private AnimationCurve speedCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        [SerializeField]
        private Vector3 planeNormal = Vector3.forward;
        [SerializeField]
        private Vector3 planeUp = Vector3.up;

        private void FixedUpdate()
        {
            // width and height are fractions of the screen: width 0.25 on a 1920 pixel screen
            // gives a 480 pixel band on each side.
            var screenWidth = Screen.width * width;
            if (Input.mousePosition.x < screenWidth)
            {
                // t is 1 at the very edge and falls to 0 at the band's inner border; for example x
                // = 120 in a 480 pixel band gives t = 0.75.
                Move(Vector3.up, 1f - Mathf.Clamp01(Input.mousePosition.x / screenWidth));
            }
            else if (Input.mousePosition.x > Screen.width - screenWidth)
            {
                Move(Vector3.down, Mathf.Clamp01((Input.mousePosition.x - (Screen.width - screenWidth)) / screenWidth));
            }

            var screenHeight = Screen.height * height;
            if (Input.mousePosition.y < screenHeight)
            {
                Move(Vector3.left, 1f - Mathf.Clamp01(Input.mousePosition.y / screenHeight));
            }
            else if (Input.mousePosition.y > Screen.height - screenHeight)
            {
                Move(Vector3.right, Mathf.Clamp01((Input.mousePosition.y - (Screen.height - screenHeight)) / screenHeight));
            }
        }

        private Vector3 GetMovementVector(Vector3 v)
        {
            // The x component maps to the cross product of planeUp and planeNormal, the y
            // component to planeUp, and z is dropped.
            var right = Vector3.Cross(planeUp, planeNormal);
            return right * v.x + planeUp * v.y;
        }

        private void Move(Vector3 direction, float t)
        {
            // The body is made kinematic while its transform is moved directly, then handed back
            // to physics.
            moveTarget.isKinematic = true;
            moveTarget.transform.position += GetMovementVector(direction * speed * speedCurve.Evaluate(t) * Time.deltaTime);
            moveTarget.isKinematic = false;
        }
    }
}
