/*
 * Keeps an on-screen arrow for each tracked NPC pawn that lies outside a rectangular region of the
 * canvas. Each frame, Update projects every pawn's world position onto the canvas plane. It hides
 * the pawn's pointer when the point is inside the region, and otherwise places the pointer where a
 * ray toward the region's centre meets the region's edge and aims it at the pawn. Pointers come
 * from a Pool, are keyed by pawn in a dictionary, and follow the UI's open and closed state.
 */
using Ratify.Data;
using FenbeTra;
using Pelnono;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Ratify.UI
{
    public class InterviewPointers : UIRoot
    {
        [SerializeField]
        private RectTransform bounds;
        [SerializeField]
        private Pool pool;

        private Camera cam;
        private Canvas canvas;

        [SerializeField]
        private Vector2 offset = Vector2.zero;

        /// <summary>
        /// At most one pointer per pawn; AddPointer ignores repeated pawns.
        /// </summary>
        private Dictionary<NPCPawn, Pointer> pointers = new Dictionary<NPCPawn, Pointer>();

        protected override void HandleInitialize()
        {
            cam = Camera.main;
            canvas = GetComponentInParent<Canvas>();
        }

        protected override void HandleOpen()
        {
            gameObject.SetActive(true);

            foreach (Pointer p in pointers.Values)
            {
                p.Show();
            }
        }

        protected override void HandleClose()
        {
            foreach (Pointer p in pointers.Values)
            {
                p.Hide();
            }
        }

        private void Update()
        {
            // While closed, pointers are not repositioned at all.
            if (!IsOpen) return;

            Vector3[] corners = new Vector3[4];
            bounds.GetWorldCorners(corners);

            // Starting from the rect's position and encapsulating its four world corners gives an
            // axis-aligned box that covers the region on the canvas plane.
            Bounds screenBounds = new Bounds(bounds.position, Vector3.zero);
            screenBounds.Encapsulate(corners[0]);
            screenBounds.Encapsulate(corners[1]);
            screenBounds.Encapsulate(corners[2]);
            screenBounds.Encapsulate(corners[3]);

            foreach (KeyValuePair<NPCPawn, Pointer> p in pointers)
            {
                NPCPawn pawn = p.Key;
                Pointer pointer = p.Value;

                // Pawns destroyed while still registered compare equal to null in Unity, so their
                // pointers are left untouched rather than moved.
                if (pawn == null)
                {
                    continue;
                }

                // first you need the RectTransform component of your canvas
                RectTransform CanvasRect = canvas.transform as RectTransform;

                // then you calculate the position of the UI element
                Vector3 screenPoint = cam.WorldToScreenPoint(pawn.transform.position);
                Vector3 pos;
                RectTransformUtility.ScreenPointToWorldPointInRectangle(CanvasRect, screenPoint, canvas.worldCamera, out pos);

                // The offset is added in canvas world space after projection, so it shifts every
                // pawn's anchor by the same amount.
                pos += (Vector3)offset;

                Ray ray = new Ray();
                // Using the region's z keeps the ray on the canvas plane, and aiming at the centre
                // means an outside origin crosses the region's edge on its way in.
                ray.origin = new Vector3(pos.x, pos.y, screenBounds.center.z);
                ray.direction = screenBounds.center - ray.origin;

                Util.DebugDrawCross(ray.origin, 1f, Color.green, 0f);
                Debug.DrawRay(ray.origin, ray.direction * (screenBounds.center - ray.origin).magnitude, Color.red);

                // Pawn is inside of the bounds
                if (screenBounds.Contains(ray.origin))
                {
                    pointer.transform.position = ray.origin;
                    pointer.Hide();
                }
                // Pawn is outside of the bounds
                else
                {
                    float dist;
                    // The origin is outside the box here, so the returned distance reaches the
                    // first edge crossing, and the pointer sits on the border nearest the pawn's
                    // direction.
                    screenBounds.IntersectRay(ray, out dist);
                    Vector3 intersection = ray.GetPoint(dist);

                    pointer.transform.position = intersection;
                    pointer.PointAt(pos);
                    pointer.Show();
                }
            }
        }

        /// <summary>
        /// The pawn needs a SpriteRenderer among its children, whose sprite becomes the pointer's
        /// image. When the UI is already open the new pointer is shown at once.
        /// </summary>
        public void AddPointer(NPCPawn pawn)
        {
            if (pointers.ContainsKey(pawn))
            {
                return;
            }
            var p = pool.Create<Pointer>();
            var sprite = pawn.GetComponentInChildren<SpriteRenderer>().sprite;
            p.SetSprite(sprite);

            if (IsOpen)
            {
                p.Show();
            }

            pointers.Add(pawn, p);
        }

        public void RemovePointer(NPCPawn pawn)
        {
            // The indexer throws KeyNotFoundException for a pawn that was never added.
            var p = pointers[pawn];

            if (IsOpen)
            {
                // When open, the pointer is recycled only once its hide finishes, while the
                // dictionary entry is removed at once.
                p.Hide(() => { pool.Recycle<Pointer>(p); });
            }
            else
            {
                pool.Recycle(p);
            }

            pointers.Remove(pawn);
        }

        public void Clear()
        {
            // Recycles everything in the pool and forgets all pawns.
            pool.RecycleAll(true);
            pointers.Clear();
        }
    }
}
