/*
 * Lays out tokens in a row under tokenContainer, keeping one slot object in activeSlots per
 * container child, with sibling order as the row order. Tokens join through Add or a drop on the
 * dropzone, move by grab and release, and leave through Remove; each change sets tokensDirty, and
 * Update re-lays the row once per frame, animated while open and snapped while closed. UpdateInput
 * casts a ray from the last touch position onto the TokenSlot layer to track the hovered slot,
 * raising enter and exit events, showing the token name and driving hover scaling and sound. A
 * divider splits the row, and ApplySortOrder records each token's index relative to it so
 * PlaceTokenInLastPosition can restore it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;

namespace Ratify
{
	public class TokenTray : MonoBehaviour
	{
		[SerializeField]
		private Camera targetCamera;
		[SerializeField]
		private GameObject tokenContainer;
		[SerializeField]
		private SpriteRenderer sprite;
		[SerializeField]
		private FenbeTra.Pool slotPool;
		[SerializeField]
		private GameObject activeSlots;
		[SerializeField]
		private Dropzone tokenDropzone;
		[SerializeField]
		private HandTrigger handTrigger;
		[SerializeField]
		private TMP_Text tokenName;
		[SerializeField]
		private AudioSource addTokenSfx;
		[SerializeField]
		private AudioSource hoverTokenSfx;
		[SerializeField]
		private PlayableDirector onTimeline;
		[SerializeField]
		private PlayableDirector offTimeline;
		[SerializeField]
		private GameObject container;
		[SerializeField]
		private GameObject divider;

		/// <summary>
		/// Token under the hovered slot, or null; UpdateInput sets it and the animated layout
		/// enlarges it.
		/// </summary>
		private Token selectedToken;
		/// <summary>
		/// Any number of changes in a frame collapse into one relayout in Update.
		/// </summary>
		private bool tokensDirty;
		/// <summary>
		/// Set while a hand is inside the tray trigger; when null, UpdateInput clears hovering and
		/// PlaceToken falls back to the saved order.
		/// </summary>
		private Hand hand;
		/// <summary>
		/// Child index of the hovered slot; outside the slots it becomes an insertion index, which
		/// the animated layout uses as the gap for a held token.
		/// </summary>
		private int mouseSlot;
		/// <summary>
		/// Cleared by add, grab and release and set after the next hover change, so the first hover
		/// afterwards plays no sound.
		/// </summary>
		private bool canPlayHoverSfx;
		private bool isInteractable;
		private bool isOpen;

		[SerializeField]
		private float tokenSpacing = 5f;
		[SerializeField]
		private Vector3 rotation = Vector3.zero;
		[SerializeField]
		private Vector3 selectedTokenOffset = Vector3.zero;
		[SerializeField]
		private float selectedTokenScale = 1.2f;
		[SerializeField]
		private AnimationCurve selectedTokenScaleDropoff = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		[SerializeField]
		private AnimationCurve animateCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		[SerializeField]
		private float animateSpeed = 0.5f;

		/// <summary>
		/// Membership only; row order lives in the transform hierarchy, not in this set.
		/// </summary>
		private HashSet<Token> tokens = new HashSet<Token>();
		/// <summary>
		/// At most one running layout animation per transform; AnimateToken uses Dictionary.Add,
		/// which throws on a key already present, so entries are cleared before new ones start.
		/// </summary>
		private Dictionary<Transform, Coroutine> routines = new Dictionary<Transform, Coroutine>();
		/// <summary>
		/// Kept between frames, so without an active touch the last touch position, initially zero,
		/// is used for the ray.
		/// </summary>
		private Touch touch = default(Touch);

		public event Action<Token> OnEnterToken;
		public event Action<Token> OnExitToken;
		public event Action OnEnterTray;
		public event Action OnExitTray;

		public bool IsMouseInSlot { get; private set; }

		public bool IsInteractable
		{
			get { return isInteractable; }
			// Setting marks the row dirty and enables or disables every token's Grabbable to
			// match.
			set
			{
				isInteractable = value;
				tokensDirty = true;
				foreach (Token token in tokens)
				{
					token.GetComponent<Grabbable>().enabled = isInteractable;
				}
			}
		}

		private void Awake()
		{
			tokenDropzone.OnDrop += HandleDropInTray;
			handTrigger.OnHandEnter += HandleHandEnter;
			handTrigger.OnHandExit += HandleHandExit;
			tokenName.text = string.Empty;
			// One slot per child already under the container, whether or not that child holds a
			// Token, so slot and child indices line up.
			foreach (Transform child in tokenContainer.transform)
			{
				AddSlot();
			}
			UpdateSlotPositions();
		}

		private void Update()
		{
			UpdateInput();
			if (tokensDirty)
			{
				tokensDirty = false;
				// Open trays animate into place; closed ones snap.
				if (isOpen)
				{
					SortTokensWithAnimation();
				}
				else
				{
					SortTokens();
				}
			}
		}

		public void Enable()
		{
			container.SetActive(true);
		}

		public void Disable()
		{
			container.SetActive(false);
		}

		public void Show()
		{
			if (isOpen)
			{
				return;
			}
			// Drops the handler Hide subscribes, so an off timeline stopping after Show doesn't
			// stop animations and snap the row.
			offTimeline.stopped -= HandleHideComplete;
			onTimeline.Play();
			isOpen = true;
			// Assigns the field, not the property, so the row is not marked dirty; the loop below
			// enables grabbing itself.
			isInteractable = true;
			foreach (Token token in tokens)
			{
				token.GetComponent<Grabbable>().enabled = true;
			}
		}

		public void Hide()
		{
			if (!isOpen)
			{
				return;
			}
			isOpen = false;
			isInteractable = false;
			foreach (Token token in tokens)
			{
				token.ToggleSparkle(false);
				token.GetComponent<Grabbable>().enabled = false;
			}
			// Subscribed before Play and left attached until the next Show, so HandleHideComplete
			// runs whenever the off timeline stops in between.
			offTimeline.stopped += HandleHideComplete;
			offTimeline.Play();
		}

		private void HandleHideComplete(PlayableDirector director)
		{
			// Stops the tray's layout animations and each token's own coroutines, such as hover
			// scaling, then places every child at rest with scale one.
			StopAllTokenRoutines();
			foreach (Token token in tokens)
			{
				token.StopAllCoroutines();
			}
			SortTokens();
		}

		private void HandleHandEnter(Hand h)
		{
			hand = h;
			if (hand.HeldObject != null)
			{
				Token token = hand.HeldObject.GetComponent<Token>();
				if (token != null)
				{
					// Runs on the token rather than the tray, so StopAllTokenRoutines leaves it
					// alone; a held token grows to selectedTokenScale over 0.25 s.
					token.StartCoroutine(ScaleToken_CR(token, token.transform.localScale, Vector3.one * selectedTokenScale, 0.25f));
				}
			}
			if (OnEnterTray != null)
			{
				OnEnterTray();
			}
		}

		private void HandleHandExit(Hand h)
		{
			if (hand.HeldObject != null)
			{
				Token token = hand.HeldObject.GetComponent<Token>();
				if (token != null)
				{
					token.StartCoroutine(ScaleToken_CR(token, token.transform.localScale, Vector3.one, 0.25f));
				}
			}
			hand = null;
			if (OnExitTray != null)
			{
				OnExitTray();
			}
		}

		private void HandleDropInTray(Grabbable grabbable)
		{
			Token token = grabbable.GetComponent<Token>();
			if (token == null)
			{
				return;
			}
			// Tokens already in the tray come back through HandleTokenRelease instead.
			if (tokens.Contains(token))
			{
				return;
			}
			addTokenSfx.Play();
			// Add first puts the token at its saved sort position; PlaceToken then moves it by
			// hover or hand side, and ApplySortOrder saves the resulting order.
			Add(token);
			PlaceToken(token);
			ApplySortOrder();
		}

		private void PlaceToken(Token token)
		{
			// Priority: the hovered slot index, then the tray half the token is over while a hand
			// is present, then its saved position.
			if (IsMouseInSlot)
			{
				token.transform.SetSiblingIndex(mouseSlot);
			}
			else if (hand != null)
			{
				if (token.transform.position.x < sprite.transform.position.x)
				{
					token.transform.SetAsFirstSibling();
				}
				else
				{
					token.transform.SetAsLastSibling();
				}
			}
			else
			{
				PlaceTokenInLastPosition(token);
			}
		}

		private void HandleTokenGrab(Grabbable grabbable)
		{
			// Grab and release handlers are swapped each time, so one of the two is hooked while
			// the token is in the tray.
			grabbable.OnGrab -= HandleTokenGrab;
			grabbable.OnRelease += HandleTokenRelease;
			Token token = grabbable.GetComponent<Token>();
			// Sort orders are saved and the slot lowered while the token still has its row index,
			// before it is moved to the end.
			ApplySortOrder();
			DeselectTokenSlot(token);
			// Set one unit below the container on z, with rotation reset and its layout animation
			// stopped so the coroutine doesn't pull it back while dragged.
			Vector3 position = token.transform.position;
			position.z = tokenContainer.transform.position.z - 1f;
			token.transform.position = position;
			token.transform.rotation = Quaternion.identity;
			token.transform.SetAsLastSibling();
			if (routines.ContainsKey(token.transform))
			{
				StopCoroutine(routines[token.transform]);
				routines.Remove(token.transform);
			}
			canPlayHoverSfx = false;
		}

		private IEnumerator ScaleToken_CR(Token token, Vector3 start, Vector3 end, float duration)
		{
			float time = 0f;
			while (time < duration)
			{
				// Linear over duration; the final assignment lands exactly on end even when the
				// last frame overshoots.
				float t = time / duration;
				token.transform.localScale = Vector3.Lerp(start, end, t);
				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			token.transform.localScale = end;
		}

		private void HandleTokenRelease(Grabbable grabbable)
		{
			grabbable.OnRelease -= HandleTokenRelease;
			grabbable.OnGrab += HandleTokenGrab;
			addTokenSfx.Play();
			Token token = grabbable.GetComponent<Token>();
			PlaceToken(token);
			ApplySortOrder();
			selectedToken = null;
			// mouseSlot takes the token's stored SortOrder, which for tokens right of the divider
			// counts from the divider.
			mouseSlot = token.SortOrder;
			canPlayHoverSfx = false;
			tokensDirty = true;
		}

		private void AddSlot()
		{
			GameObject slot = slotPool.Create();
			slot.transform.SetParent(activeSlots.transform);
		}

		/// <summary>
		/// Always recycles the last slot; slots carry no token identity and UpdateSlotPositions
		/// re-spaces what remains. Needs at least one slot.
		/// </summary>
		private void RemoveSlot()
		{
			int lastIndex = activeSlots.transform.childCount - 1;
			Transform slot = activeSlots.transform.GetChild(lastIndex);
			slotPool.Recycle(slot.gameObject);
		}

		public void Add(Token token)
		{
			if (tokens.Contains(token))
			{
				return;
			}
			TokenSlot slot = token.GetComponentInParent<TokenSlot>();
			if (slot != null)
			{
				slot.ClearToken();
			}
			Grabbable grabbable = token.GetComponent<Grabbable>();
			grabbable.enabled = isInteractable;
			grabbable.OnGrab += HandleTokenGrab;
			token.transform.SetParent(tokenContainer.transform);
			PlaceTokenInLastPosition(token);
			canPlayHoverSfx = false;
			tokensDirty = true;
			tokens.Add(token);
			// A slot is added only when the counts differ, keeping one slot per container child.
			if (activeSlots.transform.childCount != tokenContainer.transform.childCount)
			{
				AddSlot();
			}
			UpdateSlotPositions();
		}

		public void Remove(Token token)
		{
			Grabbable grabbable = token.GetComponent<Grabbable>();
			// Grabbing is re-enabled whatever the tray state, and both handlers are unhooked since
			// either may be attached.
			grabbable.enabled = true;
			grabbable.OnRelease -= HandleTokenRelease;
			grabbable.OnGrab -= HandleTokenGrab;
			if (routines.ContainsKey(token.transform))
			{
				Coroutine routine = routines[token.transform];
				if (routine != null)
				{
					StopCoroutine(routine);
				}
				routines.Remove(token.transform);
			}
			tokensDirty = true;
			tokens.Remove(token);
			RemoveSlot();
			UpdateSlotPositions();
		}

		public Token[] GetTokens()
		{
			return tokens.ToArray();
		}

		public bool Contains(Token token)
		{
			return tokens.Contains(token);
		}

		public bool Contains(Data.Token token)
		{
			foreach (Token trayToken in tokens)
			{
				if (trayToken.Data == token)
				{
					return true;
				}
			}
			return false;
		}

		private Vector3 CalculateFirstSlotPosition()
		{
			Vector3 position = Vector3.zero;
			// Centres the row on half the sprite width: width 20, spacing 5 and 3 slots give 10 -
			// 7.5 + 2.5 = 5, so slots sit at 5, 10 and 15. Tokens use the slot count too.
			position.x = sprite.bounds.size.x * 0.5f - tokenSpacing * activeSlots.transform.childCount * 0.5f + tokenSpacing * 0.5f;
			return position;
		}

		private void UpdateSlotPositions()
		{
			Vector3 position = CalculateFirstSlotPosition();
			int count = activeSlots.transform.childCount;
			for (int i = 0; i < count; i++)
			{
				Transform slot = activeSlots.transform.GetChild(i);
				slot.transform.localPosition = position;
				position += Vector3.right * tokenSpacing;
			}
		}

		private Token GetHeldToken()
		{
			if (hand == null)
			{
				return null;
			}
			if (hand.HeldObject == null)
			{
				return null;
			}
			return hand.HeldObject.GetComponent<Token>();
		}

		private void SortTokens()
		{
			Vector3 position = CalculateFirstSlotPosition();
			int count = tokenContainer.transform.childCount;
			// Places every child, token or not, at its slot with the base rotation and scale one,
			// without animation.
			for (int i = 0; i < count; i++)
			{
				Transform child = tokenContainer.transform.GetChild(i);
				child.localPosition = position;
				child.rotation = Quaternion.Euler(rotation.x, rotation.y, rotation.z);
				child.localScale = Vector3.one;
				position += Vector3.right * tokenSpacing;
			}
		}

		private void PlaceTokenInLastPosition(Token token)
		{
			// Left of the divider the sort order is the absolute index; right of it, an offset:
			// divider at 3 and SortOrder 1 gives index 4, matching ApplySortOrder's 4 - 3.
			if (token.LeftOfDivider)
			{
				token.transform.SetSiblingIndex(token.SortOrder);
			}
			else
			{
				int dividerIndex = divider.transform.GetSiblingIndex();
				token.transform.SetSiblingIndex(dividerIndex + token.SortOrder);
			}
		}

		private void ApplySortOrder()
		{
			int dividerIndex = divider.transform.GetSiblingIndex();
			foreach (Token token in tokens)
			{
				int index = token.transform.GetSiblingIndex();
				if (index < dividerIndex)
				{
					token.SortOrder = index;
					token.LeftOfDivider = true;
				}
				else
				{
					token.SortOrder = index - dividerIndex;
					token.LeftOfDivider = false;
				}
			}
		}

		private void SortTokensWithAnimation()
		{
			// Must come first, because AnimateToken adds a fresh entry for every child.
			StopAllTokenRoutines();
			Vector3 position = CalculateFirstSlotPosition();
			bool turned = false;
			Token heldToken = GetHeldToken();
			int count = tokenContainer.transform.childCount;
			for (int i = 0; i < count; i++)
			{
				Transform child = tokenContainer.transform.GetChild(i);
				Token token = child.GetComponent<Token>();
				Vector3 scale = Vector3.one;
				if (selectedToken != null)
				{
					if (token == selectedToken && heldToken == null)
					{
						scale = Vector3.one * selectedTokenScale;
					}
					else
					{
						// Distance from the hovered slot, pushed one further at or right of it
						// while a token is held to leave room for the gap; count 5, mouseSlot 2
						// and i 2 with a held token give 1, read at 0.2 on the dropoff curve.
						// Scale never drops below one.
						int distance = i - mouseSlot;
						if (heldToken != null && distance >= 0)
						{
							distance++;
						}
						float dropoff = selectedTokenScaleDropoff.Evaluate((float)Mathf.Abs(distance) / count);
						scale = Vector3.Max(Vector3.one, Vector3.one * selectedTokenScale * dropoff);
					}
				}

				bool isHeld = heldToken != null && token == heldToken;
				// The held token follows the hand and gets no animation, but position still
				// advances so its old slot stays open.
				if (!isHeld)
				{
					// Opens a one-slot gap at the insertion point; tokens after it, and after the
					// selected token, are turned 90 degrees on y.
					if (heldToken != null && i == mouseSlot)
					{
						position += Vector3.right * tokenSpacing;
						turned = true;
					}

					// Children without a Token move with identity rotation and keep their scale.
					if (token == null)
					{
						AnimateToken(child, position, Quaternion.identity, child.localScale);
					}
					else if (token == selectedToken)
					{
						if (heldToken == null)
						{
							AnimateToken(child, position + selectedTokenOffset, Quaternion.identity, scale);
						}
						else
						{
							AnimateToken(child, position, Quaternion.Euler(rotation.x, rotation.y - 90f, rotation.z), scale);
						}
						turned = true;
					}
					else if (turned)
					{
						AnimateToken(child, position, Quaternion.Euler(rotation.x, rotation.y - 90f, rotation.z), scale);
					}
					else
					{
						AnimateToken(child, position, Quaternion.Euler(rotation.x, rotation.y, rotation.z), scale);
					}
				}
				position += Vector3.right * tokenSpacing;
			}
		}

		private void UpdateInput()
		{
			// Without an open, interactable tray and a hand inside it, nothing is hovered.
			if (!isOpen || !isInteractable || hand == null)
			{
				selectedToken = null;
				IsMouseInSlot = false;
				return;
			}

			if (Input.touchCount > 0)
			{
				touch = Input.GetTouch(0);
			}

			Token heldToken = GetHeldToken();
			Ray ray = targetCamera.ScreenPointToRay(touch.position);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 1000f, LayerMask.GetMask("TokenSlot")))
			{
				IsMouseInSlot = true;
				// The hit collider's parent is a slot, and its index doubles as the index into the
				// token container; a child without a Token yields a null hover.
				mouseSlot = hit.transform.parent.GetSiblingIndex();
				Token hoveredToken = tokenContainer.transform.GetChild(mouseSlot).GetComponent<Token>();
				if (selectedToken != hoveredToken)
				{
					if (selectedToken != null)
					{
						if (OnExitToken != null)
						{
							OnExitToken(selectedToken);
						}
						tokenName.text = string.Empty;
						DeselectTokenSlot(selectedToken);
					}
					if (hoveredToken != null)
					{
						if (OnEnterToken != null)
						{
							OnEnterToken(hoveredToken);
						}
						if (heldToken == null)
						{
							tokenName.text = hoveredToken.Data.DisplayName;
						}
						if (canPlayHoverSfx)
						{
							// Pitch falls 0.01 per slot: slot 5 plays at 0.95.
							hoverTokenSfx.pitch = 1f - mouseSlot * 0.01f;
							hoverTokenSfx.PlayOneShot(hoverTokenSfx.clip);
						}
						SelectTokenSlot(hoveredToken);
					}
					canPlayHoverSfx = true;
					selectedToken = hoveredToken;
					tokensDirty = true;
				}
			}
			else
			{
				IsMouseInSlot = false;
				if (selectedToken != null)
				{
					if (OnExitToken != null)
					{
						OnExitToken(selectedToken);
					}
					tokenName.text = string.Empty;
					DeselectTokenSlot(selectedToken);
					selectedToken = null;
					tokenName.text = string.Empty;
					tokensDirty = true;
				}

				// Outside the slots mouseSlot becomes the insertion point: 0 left of the tray
				// centre, otherwise after the last token, one further when the held token is not
				// yet in the tray.
				if (hand.transform.position.x < sprite.transform.position.x)
				{
					mouseSlot = 0;
				}
				else if (tokens.Contains(heldToken))
				{
					mouseSlot = tokens.Count();
				}
				else
				{
					mouseSlot = tokens.Count() + 1;
				}
			}
		}

		private void SelectTokenSlot(Token token)
		{
			// Raises the slot at the token's row index to z = -0.3; DeselectTokenSlot returns it
			// to 0.
			int index = token.transform.GetSiblingIndex();
			Transform slot = activeSlots.transform.GetChild(index);
			Vector3 position = slot.transform.localPosition;
			position.z = -0.3f;
			slot.transform.localPosition = position;
		}

		private void DeselectTokenSlot(Token token)
		{
			int index = token.transform.GetSiblingIndex();
			Transform slot = activeSlots.transform.GetChild(index);
			Vector3 position = slot.transform.localPosition;
			position.z = 0f;
			slot.transform.localPosition = position;
		}

		private void StopAllTokenRoutines()
		{
			foreach (Coroutine routine in routines.Values)
			{
				StopCoroutine(routine);
			}
			routines.Clear();
		}

		private void AnimateToken(Transform target, Vector3 endPos, Quaternion endRot, Vector3 endScale)
		{
			Coroutine routine = StartCoroutine(AnimateToken_CR(target, endPos, endRot, endScale, animateSpeed));
			routines.Add(target, routine);
		}

		/// <summary>
		/// Position is local and rotation world; progress is shaped by animateCurve and snapped to
		/// the end values after duration.
		/// </summary>
		private IEnumerator AnimateToken_CR(Transform target, Vector3 endPos, Quaternion endRot, Vector3 endScale, float duration)
		{
			Quaternion startRot = target.rotation;
			Vector3 startPos = target.localPosition;
			Vector3 startScale = target.localScale;
			float time = 0f;
			while (time < duration)
			{
				float t = animateCurve.Evaluate(time / duration);
				target.localPosition = Vector3.Lerp(startPos, endPos, t);
				target.rotation = Quaternion.Slerp(startRot, endRot, t);
				target.localScale = Vector3.Lerp(startScale, endScale, t);
				time += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
			target.localPosition = endPos;
			target.rotation = endRot;
			target.localScale = endScale;
		}
	}
}
