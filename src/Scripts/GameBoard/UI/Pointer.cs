/*
 * Shows an arrow that turns toward a world point and carries a pawn sprite. Show and Hide drive on
 * and off animator triggers, and isShown keeps repeated calls from replaying them.
 */
using UnityEngine;
using FenbeTra;
using UnityEngine.UI;

namespace Ratify.UI
{
    public class Pointer : MonoBehaviour
    {
        [SerializeField] private Animator animator;
        [SerializeField] private Image pawnImage;
        [SerializeField] private Transform rotation;

        private bool isShown;

        public void PointAt(Vector3 target)
        {
            Vector3 dir = target - transform.position;
            // The 90-degree offset turns the graphic: a target straight to the right gives an
            // angle of 0 and a rotation of 90.
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
            rotation.rotation = Quaternion.Euler(0, 0, angle + 90);
        }

        public void SetSprite(Sprite sprite)
        {
            pawnImage.sprite = sprite;
        }

        public void Show()
        {
            if (isShown) { return; }

            isShown = true;
            animator.ResetTrigger("off");
            animator.SetTrigger("on");
        }

        /// <param name="onComplete">
        /// Called as soon as the state is exited. Awps with
        /// animation events are that the state may not contain the
        /// View by the time the event triggers.
        /// </param>
        public void Hide(System.Action onComplete = null)
        {
            // When the pointer is already hidden, this returns at once and onComplete is never
            // called.
            if (!isShown) { return; }

            isShown = false;
            if (onComplete != null)
            {
                StateEvent stateEvent = StateEvent.Find(animator, "Off");
                // The handler is declared before it is assigned, so the lambda can unsubscribe
                // itself; it runs onComplete once, on the Off state's exit.
                System.Action<StateEvent.EventType> handler = null;
                handler = (StateEvent.EventType t) =>
                {
                    if (t == StateEvent.EventType.Exit)
                    {
                        stateEvent.OnEvent -= handler;
                        onComplete();
                    }
                };
                stateEvent.OnEvent += handler;
            }

            animator.ResetTrigger("on");
            animator.SetTrigger("off");
        }
    }
}
