/*
 * Caches the States under this object in Awake and offers lookup by id plus bulk toggles over
 * them: showing or hiding NPC pawns, showing or hiding convention pawns, and switching the
 * convention wiggle together with the border pulse. The cache is filled once, so states added
 * later are not seen.
 */
using System.Linq;
using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Holds the collection of states and territories.
    /// </summary>
    public class Map : MonoBehaviour
    {
        private State[] states;

        /// <summary>
        /// All cached states.
        /// </summary>
        public State[] States { get { return states; } }

        private void Awake()
        {
            // Without the include-inactive flag, inactive states are left out of the cache.
            states = GetComponentsInChildren<State>();
        }

        public State GetState(Data.State data)
        {
            return GetState(data.Id);
        }

        public State GetState(int id)
        {
            // Returns the first state with that id, or null when none matches.
            return states.Where(x => x.Data.Id == id).FirstOrDefault();
        }

        public void ToggleNpcs(bool enabled)
        {
            foreach(var e in states)
            {
                // Passing true also finds inactive pawns, so they can be switched back on.
                var npcs = e.GetComponentsInChildren<NPCPawn>(true);

                foreach (var npc in npcs)
                {
                    npc.gameObject.SetActive(enabled);
                }
            }
        }

        public void ToggleConventionAnim(bool enabled)
        {
            foreach (var e in states)
            {
                // The pulse is turned off for every state first, then back on only where an active
                // convention pawn is found.
                e.ToggleBorderPulse(false);

                var convention = e.GetComponentInChildren<ConventionPawn>();
                if (convention != null)
                {
                    convention.ToggleWiggle(enabled);
                    e.ToggleBorderPulse(enabled);
                }
            }
        }

        public void ToggleConventions(bool enabled)
        {
            foreach (var e in states)
            {
                // Inactive pawns are included here so hidden conventions can be shown again.
                var convention = e.GetComponentInChildren<ConventionPawn>(true);
                if (convention != null)
                {
                    convention.gameObject.SetActive(enabled);
                }
            }
        }
    }
}
