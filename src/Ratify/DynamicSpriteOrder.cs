/*
 * Sets the sprite's sorting order from its world z, so objects with larger z draw behind those
 * with smaller z; static objects are sorted only once, in Awake.
 */
using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Sorts sprites based on z position.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class DynamicSpriteOrder : MonoBehaviour
    {
        private SpriteRenderer spriteRenderer;

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            Resort();
        }

        private void Update()
        {
            if (!gameObject.isStatic) Resort();
        }

        private void Resort()                                                                                           
        {
            // Example: z = 1.234 gives order 123 and sorting order -123; the clamp keeps the
            // result within -32768 to 32767.
            var order = Mathf.FloorToInt(transform.position.z * 100);
            spriteRenderer.sortingOrder = Mathf.Clamp(-order, -32768, 32767);
        }
    }
}
