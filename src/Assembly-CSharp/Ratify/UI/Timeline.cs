/*
 * Draws a strip of state markers taken from a pool, one per state, stored by state id, in the
 * given order. One subset is moved into a convention group that takes the place of that subset's
 * first entry. SetStateType switches which colored frame a marker shows. Opening and closing run
 * animator triggers. Closing deactivates only when the Off state exits, or at once if there is no
 * Off state event.
 */
using System;
using System.Collections.Generic;
using FenbeTra;
using Ratify.Data;
using TMPro;
using UnityEngine;

namespace Ratify.UI {

    public class Timeline : UIRoot {

        public enum StateType {
            Neutral,
            Federalist,
            AntiFederalist,
        }

        [SerializeField]
        private Pool statePool = default;

        [SerializeField]
        private Animator animator = default;

        [SerializeField]
        private Transform conventionGroup = default;

        /// <summary>
        /// Filled by SetupTimeline; Dictionary.Add throws if orderedStates repeats an id, and
        /// lookups throw for states that were never set up.
        /// </summary>
        private Dictionary<int, GameObject> stateStances = new Dictionary<int, GameObject>();

        //----------

        protected override void HandleOpen() {
            this.gameObject.SetActive(true);
            this.animator.SetTrigger("on");
        }

        protected override void HandleClose() {
            // Without an Off state event there is nothing to wait for, so the object is
            // deactivated at once.
            var stateEvent = FenbeTra.StateEvent.Find(this.animator, "Off");
            if (stateEvent == null) {
                this.gameObject.SetActive(false);
                return;
            }

            // Ignores every event type except Exit and unsubscribes itself on the first one.
            Action<FenbeTra.StateEvent.EventType> handler = null;
            handler = (t) => {
                if (t == FenbeTra.StateEvent.EventType.Exit) {
                    stateEvent.OnEvent -= handler;
                    this.gameObject.SetActive(false);
                }
            };
            stateEvent.OnEvent += handler;

            this.animator.SetTrigger("off");
        }

        //--------------------

        public void SetupTimeline(List<Data.State> orderedStates, List<Data.State> groupedStates) {
            this.stateStances.Clear();
            // Clearing the map and recycling the pool first keeps markers from an earlier setup
            // out of the new strip.
            this.statePool.RecycleAll(true);

            foreach (var state in orderedStates) {
                var go = this.statePool.Create();

                var text = go.transform.GetComponentInChildren<TextMeshProUGUI>(true);
                text.text = state.Abbreviation;

                this.SetType(go, StateType.Neutral);

                this.stateStances.Add(state.Id, go);
                // Appending each marker keeps sibling order the same as orderedStates.
                go.transform.SetAsLastSibling();
            }

            //find the lowest state index to place the convention group at
            var minIndex = stateStances[groupedStates[0].Id].transform.GetSiblingIndex();
            conventionGroup.SetSiblingIndex(minIndex);

            //set those states as children of the group
            foreach (var state in groupedStates) {
                var go = this.stateStances[state.Id];
                // Reparenting moves each marker out of the strip into the group, in groupedStates
                // order.
                go.transform.SetParent(conventionGroup);
                go.transform.SetAsLastSibling();
            }
        }

        //--------------------

        public void SetStateType(Data.State state, StateType type) {
            var go = this.stateStances[state.Id];
            this.SetType(go, type);
        }

        private void SetType(GameObject go, StateType type) {
            // Finds frame children by name and leaves exactly one of the three active for the
            // given type.
            go.transform.Find("AntiFrame").gameObject.SetActive(type == StateType.AntiFederalist);
            go.transform.Find("FedFrame").gameObject.SetActive(type == StateType.Federalist);
            go.transform.Find("NeutralFrame").gameObject.SetActive(type == StateType.Neutral);
        }

    }

}
