/*
 * Draws a pie from filled Images. Refresh scales each slice's value by the sum of all values, and
 * rotates each image to start where the previous slice ended.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ratify.UI
{
    public class PieChart : MonoBehaviour
    {

        [SerializeField] private PieSlice[] slices = new PieSlice[0];

        void OnValidate()
        {
            Refresh();
        }

        public void Refresh()
        {
            float total = 0;
            float rotation = 0;
            foreach (PieSlice slice in slices)
            {
                total += slice.Value;
            }

            // With a zero sum every fill is cleared, which also keeps the division below from
            // running on zero.
            if (total == 0)
            {
                foreach (PieSlice slice in slices)
                {
                    slice.Image.fillAmount = 0;
                }

                return;
            }

            foreach (PieSlice slice in slices)
            {
                slice.Image.fillAmount = slice.Value / total;
                slice.Image.transform.localRotation = Quaternion.Euler(0, 0, rotation);
                // Example: values 0.2 and 0.3 give fills 0.4 and 0.6; the first image sits at 0
                // degrees and the second at -144.
                rotation -= slice.Image.fillAmount * 360;
            }
        }

        /// <summary>
        /// Only stores the value; the chart changes on the next Refresh.
        /// </summary>
        public void SetSlice(int i, float value)
        {
            slices[i].Value = value;
        }

        [Serializable]
        class PieSlice
        {
            public Image Image;
            [Range(0, 1)]
            public float Value;
        }
    }
}
