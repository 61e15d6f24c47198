/*
 * Drives one token in the scene: its tier look, a repeating sheen animation, some scripted
 * effects, and saving and restoring its state through a memento. The TokenFactory on the
 * PooledObject's owner supplies the per-tier materials, and Refresh pairs the material with the
 * category's icon for the same tier. The sheen runs as a loop: a coroutine shows the sheen object
 * and subscribes to its "Complete" state event, and that event's End hides it and schedules the
 * next run after a random delay. RestoreMemento sets state, shine and sorting orders but not the
 * material or icons, so Refresh must follow it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FenbeTra;
using Ratify;
using Ratify.Data;
using System.Linq;

namespace Ratify {
    [RequireComponent(typeof(Grabbable), typeof(Rigidbody), typeof(PooledObject))]
    public class Token : MonoBehaviour, IMementoCreator<TokenMemento> {
        [SerializeField] private MeshRenderer mesh;
        [SerializeField] private SpriteRenderer[] iconRenderers = new SpriteRenderer[0];
        [SerializeField] private GameObject sparkleFx;
        [SerializeField] private Animator sheenEffect;
        [SerializeField] private SpriteRenderer highlightFrontRenderer;
        [SerializeField] private SpriteMask highlightFrontMask;
        [SerializeField] private SpriteRenderer highlightBackRenderer;
        [SerializeField] private SpriteMask highlightBackMask;

        /// <summary>
        /// Seconds bounds for the random pause between sheen runs, drawn with Random.Range each
        /// cycle.
        /// </summary>
        [SerializeField] private float sheenDelayMin = 5f;
        [SerializeField] private float sheenDelayMax = 10f;

        [Space]
        [SerializeField] private Ratify.Data.Token data;
        /// <summary>
        /// Indexes both the factory's TierMaterials and the category's TokenIcons, so it must be
        /// valid for both arrays.
        /// </summary>
        [SerializeField] private int tier;
        [SerializeField] private HashSet<Character> obtainedFrom = new HashSet<Character>();
        [SerializeField] private int sortOrder;
        [SerializeField] private bool leftOfDivider;
        [SerializeField] private bool hasPublished;
        [SerializeField] private bool isShiny = true;

        private Coroutine sheenCR;
        /// <summary>
        /// Kept so StopShine can unsubscribe this exact delegate instance; a newly written lambda
        /// would not match it.
        /// </summary>
        private System.Action<StateEvent.EventType> sheenHandler;

        public HashSet<Character> ObtainedFrom { get { return obtainedFrom; } }
        public int SortOrder { get { return sortOrder; } set { sortOrder = value; } }
        public bool LeftOfDivider { get { return leftOfDivider; } set { leftOfDivider = value; } }
        public Ratify.Data.Token Data { get { return data; } }
        public int Tier { get { return tier; } }
        public bool HasPublished {
            get { return hasPublished; }
            set { hasPublished = value; }
        }

        public bool IsShiny {
            get { return isShiny; }
            set { isShiny = value; }
        }

        private void Awake() {
            sheenEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Unity stops a component's coroutines when its object is deactivated, so enabling
        /// restarts or clears the sheen loop to match isShiny.
        /// </summary>
        private void OnEnable() {
            if (isShiny) {
                StartShine();
            }
            else {
                StopShine();
            }
        }

        public void Refresh() {
            // The factory is looked up on every call, so the token must come from a pool whose
            // owner carries a TokenFactory.
            TokenFactory tokenFactory = GetComponent<PooledObject>().Owner.GetComponent<TokenFactory>();
            mesh.material = tokenFactory.TierMaterials[tier];

            foreach (var iconRenderer in iconRenderers) {
                iconRenderer.sprite = data.Category.TokenIcons[tier];
            }
        }

        public void ToggleSparkle(bool enable) {
            sparkleFx.SetActive(enable);
        }

        public void Upgrade() {
            TokenFactory tokenFactory = GetComponent<PooledObject>().Owner.GetComponent<TokenFactory>();
            // The top tier is the last material index: with three materials, tiers run 0 to 2, and
            // a token at 2 stays unchanged.
            if (tier == tokenFactory.TierMaterials.Length - 1) {
                // Don't upgrade above max tier index.
                return;
            }

            // An upgrade always makes the token shiny and restarts the sheen at once, even if it
            // had been turned off.
            isShiny = true;
            StartShine();

            tier++;
            Refresh();
        }

        private void StartShine() {
            // Stopping first removes any earlier coroutine and handler, so only one sheen loop and
            // one subscription exist at a time.
            StopShine();
            sheenCR = StartCoroutine(SheenFX_CR(0f));
        }

        private void StopShine() {
            if (sheenCR != null) {
                StopCoroutine(sheenCR);
                sheenCR = null;
            }
            if (sheenHandler != null) {
                StateEvent.Find(sheenEffect, "Complete").OnEvent -= sheenHandler;
                sheenHandler = null;
            }
            sheenEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// One sheen run: the coroutine ends right after subscribing, and the next run is started
        /// from the End handler.
        /// </summary>
        private IEnumerator SheenFX_CR(float delay) {
            if (delay > 0) {
                yield return new WaitForSeconds(delay);
            }

            sheenEffect.gameObject.SetActive(true);

            var stateEvent = StateEvent.Find(sheenEffect, "Complete");
            System.Action<StateEvent.EventType> handler = null;
            // Declared before being assigned so the lambda can unsubscribe itself; event types
            // other than End are ignored.
            handler = (t) => {
                if (t == StateEvent.EventType.End) {
                    stateEvent.OnEvent -= handler;
                    sheenHandler = null;
                    sheenEffect.gameObject.SetActive(false);

                    var newDelay = UnityEngine.Random.Range(sheenDelayMin, sheenDelayMax);
                    sheenCR = StartCoroutine(SheenFX_CR(newDelay));
                }
            };
            stateEvent.OnEvent += handler;
            sheenHandler = handler;
        }

        /// <summary>
        /// Lerps every icon's alpha over duration seconds of frame time, then sets end exactly.
        /// With duration 0.5, a frame at 0.25 gives t = 0.5 and the midway alpha; with duration 0
        /// or less, end is applied at once.
        /// </summary>
        public IEnumerator FadeIcon_CR(float start, float end, float duration) {
            float time = 0;
            while (time < duration) {
                var t = time / duration;
                var alpha = Mathf.Lerp(start, end, t);
                foreach (var iconRenderer in iconRenderers) {
                    var color = iconRenderer.color;
                    color.a = alpha;
                    iconRenderer.color = color;
                }
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            foreach (var iconRenderer in iconRenderers) {
                var color = iconRenderer.color;
                color.a = end;
                iconRenderer.color = color;
            }
        }

        /// <summary>
        /// Same timing as FadeIcon_CR, writing through the MaterialColor component that must sit on
        /// the mesh's object.
        /// </summary>
        public IEnumerator Tint_CR(Color start, Color end, float duration) {
            float time = 0;
            var materialColor = mesh.GetComponent<MaterialColor>();
            while (time < duration) {
                var t = time / duration;
                materialColor.Color = Color.Lerp(start, end, t);
                time += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            materialColor.Color  = end;
        }

        /// <summary>
        /// Splits duration evenly per turn: 2 revolutions over 1 second gives 0.5 seconds per 0 to
        /// 360 sweep around Y, overwriting rotation each frame. It always ends at identity; with 0
        /// revolutions it only resets the rotation.
        /// </summary>
        public IEnumerator Spin_CR(int revolutions, float duration) {
            var revDuration = duration / revolutions;
            for (int i = 0; i < revolutions; ++i) {
                float time = 0;
                while (time < revDuration) {
                    var t = time / revDuration;
                    var angle = Mathf.Lerp(0, 360, t);
                    transform.rotation = Quaternion.Euler(0, angle, 0);
                    time += Time.deltaTime;
                    yield return new WaitForEndOfFrame();
                }
            }
            transform.rotation = Quaternion.identity;
        }

        public TokenMemento CreateMemento() {
            // The nested Data initializer sets Value on the Data object the new memento already
            // holds rather than assigning a new one.
            return new TokenMemento {
                Data = { Value = data },
                ObtainedFrom = obtainedFrom.Select(x => new DatabaseRef<Character>(x)).ToList(),
                SortOrder = sortOrder,
                LeftOfDivider = leftOfDivider,
                Tier = tier,
                HasPublished = hasPublished,
                IsShiny = isShiny,
            };
        }

        public void RestoreMemento(TokenMemento memento) {
            data = memento.Data.Value;
            // Rebuilt as a new set, so repeated characters collapse to one entry.
            obtainedFrom = new HashSet<Character>(memento.ObtainedFrom.Select(x => x.Value));
            sortOrder = memento.SortOrder;
            leftOfDivider = memento.LeftOfDivider;
            tier = memento.Tier;
            hasPublished = memento.HasPublished;
            isShiny = memento.IsShiny;
            if (isShiny) {
                StartShine();
            }
            else {
                StopShine();
            }

            // Each Id gets three consecutive sorting orders so neighbouring Ids never overlap: Id
            // 2 gives 7, the front renderer at 7 with its mask covering 6 to 8, while Id 3 uses 9
            // to 11. The back highlight mirrors this in negative orders, -7 with mask -8 to -6.
            var highlightOrder = data.Id * 3 + 1;

            highlightFrontRenderer.sortingOrder = highlightOrder;
            highlightFrontMask.frontSortingOrder = highlightOrder + 1;
            highlightFrontMask.backSortingOrder = highlightOrder - 1;

            highlightBackRenderer.sortingOrder = -highlightOrder;
            highlightBackMask.frontSortingOrder = -highlightOrder + 1;
            highlightBackMask.backSortingOrder = -highlightOrder - 1;
        }
    }
}
