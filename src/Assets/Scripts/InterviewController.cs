/*
 * Runs one interview scene. Initialize loads the background scene additively and instantiates the
 * character prefab, rebuilds the token tray from the session, wires UI and input events, then
 * calls StartInterview. Deinitialize removes the same event handlers, writes tray tokens and
 * interview progress back to the session, unloads the scene and saves. The conversation is a
 * RuntimeGraph built from the interview's action nodes plus goodbye and new-question nodes drawn
 * from settings, with links shuffled by Random.value. Picking an option calls DoAction, which
 * records the nodes in the InterviewMemento, shows the response, may award or upgrade a token, and
 * then lists the next options through ShowConnectedOptions.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Object = UnityEngine.Object;
using Ratify.Data;
using FenbeTra;
using Ratify.UI;

namespace Ratify {
	/// <summary>
	/// The interview interaction
	/// </summary>
	public class InterviewController: MonoBehaviour, ISceneController {
		/// <summary>
		/// A runtime node built from XNode nodes in the data
		/// </summary>
		class RuntimeNode {
			/// <summary>
			/// Set by BuildGraphFrom to the node's index in Nodes; ShowConnectedOptions sorts
			/// options by it.
			/// </summary>
			public int Order;
			public Ratify.Data.Interview Interview;
			public ActionNode Action;
			public ResponseNode Response;
			/// <summary>
			/// True when the action requires a token; cleared once that token is deposited, after
			/// which the option is listed as a plain action.
			/// </summary>
			public bool IsLocked;
			/// <summary>
			/// Set by MoveTo and Reset; ShowConnectedOptions passes its negation as AddAction's
			/// second argument.
			/// </summary>
			public bool IsVisited;
            public RuntimeNode(Ratify.Data.Interview interview, ActionNode action, ResponseNode response) {
                Interview = interview;
				Action = action;
				Response = response;
			}
		}

		/// <summary>
		/// A run-time graph of the data
		/// </summary>
		class RuntimeGraph {
			private RuntimeNode current;
			private List<RuntimeNode> history = new List<RuntimeNode>();
			/// <summary>
			/// Adjacency map from node to its outgoing options; the value stays null until the
			/// first Connect, so GetConnections returns null for a node never connected.
			/// Dictionary.Add throws if the same node is added twice.
			/// </summary>
			private Dictionary<RuntimeNode, List<RuntimeNode>> list = new Dictionary<RuntimeNode, List<RuntimeNode>>();

			public RuntimeNode Root { get; set; }
			public System.Collections.ObjectModel.ReadOnlyCollection<RuntimeNode> History {
				get { return history.AsReadOnly(); }
			}
			public System.Collections.ObjectModel.ReadOnlyCollection<RuntimeNode> Nodes {
				// Each read copies the keys into a new list, so callers get a snapshot that later
				// Add calls do not change.
				get { return list.Keys.ToList().AsReadOnly(); }
			}

			public void Add(RuntimeNode node) {
				list.Add(node, null);
			}

			/// <summary>
			/// The from node must already be added, or the indexer throws; repeated targets are
			/// appended, not merged.
			/// </summary>
			public void Connect(RuntimeNode from, params RuntimeNode[] to) {
				if(list[from] == null) {
					var l = new List<RuntimeNode>(to.Length);
					l.AddRange(to);
					list[from] = l;
				} else {
					list[from].AddRange(to);
				}
			}

			public void MoveTo(RuntimeNode node) {
				current = node;
				current.IsVisited = true;
				history.Add(current);
			}

			public List<RuntimeNode> GetConnections(RuntimeNode node) {
				return list[node];
			}

			/// <summary>
			/// Root must be set first; history restarts with only the root in it.
			/// </summary>
			public void Reset() {
				current = Root;
				current.IsVisited = true;
				history.Clear();
				history.Add(current);
			}
		}

		[SerializeField] Ratify.Data.InterviewContext context;
		[SerializeField] Ratify.Data.State location;

		[SerializeField] TokenFactory tokenFactory;
		[SerializeField] TokenTray tray;
		[SerializeField] RectTransform characterMount;
		[SerializeField] Ratify.UI.Nameplate nameplate;
		[SerializeField] Hand hand;

		[SerializeField] PointerListener characterPointerListener;
		[SerializeField] Animator characterNameplateAnimator;

		CharacterPuppet character;
		int questionsAsked;
		Ratify.UI.Interview interviewUI;
		Ratify.UI.TokenInspector tokenInspectorUI;
		Ratify.UI.TokenAward awardUI;

		RuntimeGraph graph;
		Session session;
		/// <summary>
		/// Found or created in StartInterview and held in session.Interviews, so the node lookups
		/// DoAction adds are kept with the session.
		/// </summary>
		InterviewMemento interviewMemento;
		string backgroundScenePath;

		/// <summary>
		/// Set from each shown response and applied when the interview UI raises OnCharTalk.
		/// </summary>
		Character.Expression lastExpression;
		/// <summary>
		/// Lets DoAction cancel a pending delayed tray hide so it cannot hide the tray after a
		/// newer action has shown it.
		/// </summary>
		Coroutine trayHideCR;

		braneVan.WebManager web;

		bool isNameplateOn;

        public Ratify.Data.InterviewContext Context { get { return context; } }
		public Ratify.Data.State Location => location;

        /// <summary>
        /// Session values override the serialized context and location only when set.
        /// LoadInterview_CR must finish before StartInterview, which uses the character instance.
        /// </summary>
        public IEnumerator Initialize(Session session) {
			this.session = session;

			this.web = Object.FindObjectOfType<braneVan.WebManager>();

			if(session.InterviewContext.Value != null) {
				context = session.InterviewContext.Value;
			}

			var characterMemento = session.Characters
				.Where(x => x.Context.Value.Id == context.Id).FirstOrDefault();
			if(characterMemento.Location.Value != null) {
				location = characterMemento.Location.Value;
			}

			// The character's LocationType, cast to int, indexes the location's background scene
			// list; the path is kept for unloading in Deinitialize.
			backgroundScenePath = location.BackgroundScenes[(int)context.Character.LocationType];
			yield return LoadInterview_CR();

			// Tokens are recreated in SortOrder so the tray matches the saved arrangement.
			foreach(var memento in session.Tokens.OrderBy(x => x.SortOrder)) {
				var token = tokenFactory.Create(memento);
				tray.Add(token);
			}

			// While the chat log, help reference or glossary is open, the hand and tray components
			// are disabled; Deinitialize removes these same handlers.
			var chatLogUI = UIDirectory.Instance.Get("ChatLog");
			chatLogUI.OnOpen += DisableInteraction;
			chatLogUI.OnClose += EnableInteraction;

			var helpRefUI = UIDirectory.Instance.Get("HelpReference");
			helpRefUI.OnOpen += DisableInteraction;
			helpRefUI.OnClose += EnableInteraction;

			var glossaryUI = UIDirectory.Instance.Get("Glossary");
			glossaryUI.OnOpen += DisableInteraction;
			glossaryUI.OnClose += EnableInteraction;

			awardUI = UIDirectory.Instance.Get("TokenAward").GetComponent<Ratify.UI.TokenAward>();
			// The tutorial flag is handed to the award UI and then cleared, so later interviews in
			// the session do not show it.
			awardUI.ShowTutorial = session.ShowInterviewTutorial;
			session.ShowInterviewTutorial = false;
			tokenInspectorUI = UIDirectory.Instance.Get("TokenInspector").GetComponent<Ratify.UI.TokenInspector>();
			// Grabbing a token opens the inspector unless the award UI is open; releasing it
			// outside a tray slot closes the inspector.
			hand.OnGrab += g => {
				if(awardUI.IsOpen == false) {
					var token = g.GetComponent<Token>();
					tokenInspectorUI.SetToken(token);
					tokenInspectorUI.Open();
				}
			};
			hand.OnRelease += g => {
				if(tray.IsMouseInSlot == false) {
					tokenInspectorUI.Close();
				}
			};
			// The tray starts disabled and is enabled by the award flow or by a token-locked
			// option.
			tray.Disable();
			tray.OnEnterToken += t => {
				if(hand.HeldObject == null && awardUI.IsOpen == false) {
					tokenInspectorUI.SetToken(t);
					tokenInspectorUI.Open();
				}
			};
			tray.OnExitTray += () => {
				if(hand.HeldObject == null && awardUI.IsOpen == false) {
					tokenInspectorUI.Close();
				}
			};

			interviewUI = UIDirectory.Instance.Get("Interview").GetComponent<Ratify.UI.Interview>();
			interviewUI.Open();
			interviewUI.OnCharTalk += () => {
				character.PlayTalk();
				character.SetExpression(lastExpression);
			};

			// Each click on the character flips the nameplate between the on and off animator
			// triggers.
			characterPointerListener.OnClick += (data) => {
				if(isNameplateOn) {
					isNameplateOn = false;
					characterNameplateAnimator.SetTrigger("off");
				} else {
					isNameplateOn = true;
					characterNameplateAnimator.SetTrigger("on");
				}
			};

			StartInterview();
		}

		public IEnumerator Deinitialize(Session session) {
			var db = GameManager.Instance.Database;
			var settings = GameManager.Instance.Settings;

			var chatLogUI = UIDirectory.Instance.Get("ChatLog");
			chatLogUI.OnOpen -= DisableInteraction;
			chatLogUI.OnClose -= EnableInteraction;

			var helpRefUI = UIDirectory.Instance.Get("HelpReference");
			helpRefUI.OnOpen -= DisableInteraction;
			helpRefUI.OnClose -= EnableInteraction;

			var glossaryUI = UIDirectory.Instance.Get("Glossary");
			glossaryUI.OnOpen -= DisableInteraction;
			glossaryUI.OnClose -= EnableInteraction;

			// Current tray contents replace session.Tokens.
			session.Tokens = tray.GetTokens().Select(x => x.CreateMemento()).ToList();

			var memento = session.Characters
				.Where(x => x.Context.Value.Id == context.Id).FirstOrDefault();
			// The intro sets RoundInterviewed to -1 and resets InterviewsCompleted to 0; any other
			// context counts one more completed interview and records the current round.
			if(context.Id == Constants.InterviewContexts.INTRO) {
				memento.RoundInterviewed = - 1;
				session.InterviewsCompleted = 0;
			} else {
				session.InterviewsCompleted++;
				memento.RoundInterviewed = session.Round;
			}
			session.Phase = GamePhase.NewTurn;

			// Unloading only runs when the background scene is loaded, which also guards the
			// character destroy inside UnloadInterview_CR.
			if(SceneManager.GetSceneByPath(backgroundScenePath).isLoaded) {
				yield return UnloadInterview_CR();
			}

			// No save is made for the four outro contexts, which LeaveInterview sends to the
			// GameOver scene group.
			if(context.Id != Constants.InterviewContexts.OUTRO_A
					&& context.Id != Constants.InterviewContexts.OUTRO_B
					&& context.Id != Constants.InterviewContexts.OUTRO_C
					&& context.Id != Constants.InterviewContexts.OUTRO_D
			) {
				yield return GameManager.Instance.SaveGame();
			}
		}

		void DisableInteraction(UIRoot ui) {
            hand.enabled = false;
            tray.enabled = false;
		}
		void EnableInteraction(UIRoot ui) {
			hand.enabled = true;
            tray.enabled = true;
		}

		/// <summary>
		/// The scene is unloaded first, then the character instance is destroyed and the reference
		/// cleared.
		/// </summary>
		IEnumerator UnloadInterview_CR() {
			yield return SceneManager.UnloadSceneAsync(backgroundScenePath);
			Destroy(character.gameObject);
			character = null;
		}

		IEnumerator LoadInterview_CR() {
			// Load background scene
			yield return SceneManager.LoadSceneAsync(backgroundScenePath, LoadSceneMode.Additive);

			// Load character prefab
			var prefabPath = context.Character.Prefab
				.Replace("Assets/Resources/", string.Empty)
				.Replace(".prefab", string.Empty);
			// Resources.LoadAsync takes a path relative to a Resources folder without extension,
			// so "Assets/Resources/Characters/Guard.prefab" becomes "Characters/Guard".
			var request = Resources.LoadAsync(prefabPath, typeof(CharacterPuppet));
			yield return request;

			character = (CharacterPuppet)Object.Instantiate(request.asset);
			character.transform.SetParent(characterMount, false);

			nameplate.Refresh(
				context.Character.DisplayName,
				context.Character.Occupation,
				location == null ? string.Empty : location.GetLocationName(context.Character.LocationType, true)
			);
		}

		/// <summary>
		/// The memento is matched by context reference; a new one is added to the session if none
		/// exists. Only the root action is offered at first, and the question count restarts at
		/// zero.
		/// </summary>
		void StartInterview() {
			// Load memento
			interviewMemento = session.Interviews.Where(x => x.Context.Value == context).FirstOrDefault();
			if(interviewMemento == null) {
				interviewMemento = new InterviewMemento();
				interviewMemento.Context.Value = context;
				interviewMemento.Location.Value = location;
				session.Interviews.Add(interviewMemento);
			}

			questionsAsked = 0;
			character.SetExpression(Character.Expression.Neutral);
			graph = BuildGraphFrom(context.Interview);
			graph.Reset();
			var locationName = location.GetLocationName(context.Character.LocationType, true);
			interviewUI.AddAction(graph.Root.Action.Content, true, () => DoAction(graph.Root));
			interviewUI.SetBanner(
				context.Character.DisplayName,
				context.Character.Occupation,
				locationName
			);
			interviewUI.PlayTimeline(Ratify.UI.Interview.TimelineType.Intro);
		}

		public void LeaveInterview() {
			if(context.Id == Constants.InterviewContexts.OUTRO_A
					|| context.Id == Constants.InterviewContexts.OUTRO_B
					|| context.Id == Constants.InterviewContexts.OUTRO_C
					|| context.Id == Constants.InterviewContexts.OUTRO_D
			) {
				GameManager.Instance.LoadSceneGroup("GameOver", false);
			} else {
				GameManager.Instance.LoadSceneGroup("Map", false);
			}
		}

		/// <summary>
		/// Any pending delayed hide is stopped and the tray hidden before the chosen node is
		/// handled.
		/// </summary>
		void DoAction(RuntimeNode node) {
			if(trayHideCR != null) {
				StopCoroutine(trayHideCR);
			}
			tray.Hide();

			// The action id, and the response id when present, are stored with the id of the
			// interview that owns the node, so goodbye and new-question nodes record their
			// settings interview's id.
			var lookup = new InterviewMemento.NodeLookup();
			lookup.InterviewId = node.Interview.Id;
			lookup.NodeId = node.Action.Id;
			interviewMemento.Nodes.Add(lookup);
			if(node.Response != null) {
				var lookup2 = new InterviewMemento.NodeLookup();
				lookup2.InterviewId = node.Interview.Id;
				lookup2.NodeId = node.Response.Id;
				interviewMemento.Nodes.Add(lookup2);
			}

			if(node.Action.HasTag(Constants.ContentTags.QUESTION)) {
				questionsAsked++;
			}

			// Goodbye actions leave at once without showing a response.
			if(node.Action.HasTag(Constants.ContentTags.GOODBYE)) {
				LeaveInterview();
			} else {
				if(node.Response.AwardToken != null) {
					interviewUI.SetResponse(node.Response.Content);
					lastExpression = node.Response.Expression;

					// If the award token is already in the tray this is an upgrade, otherwise a
					// new token; the found token is captured by the award callback.
					var token = tray.GetTokens()
						.Where(x => x.Data.Id == node.Response.AwardToken.Id).FirstOrDefault();
					var buttonText = token == null
						? GameManager.Instance.Strings.Get("Interview/TokenButton/Acquired")
						: GameManager.Instance.Strings.Get("Interview/TokenButton/Upgraded");
					// On pressing the award button: the token is counted, the total is sent to the
					// web stats when a WebManager exists, and the award UI opens with the tray
					// shown.
					interviewUI.AddAward(buttonText, node.Response.AwardToken, () => {
						session.CountAcquiredToken(node.Response.AwardToken);

						if (web != null)
						{
							var totalCount = session.GetTotalTokensAquired();
							web.SetStat("token_obtained3", totalCount);
							web.CommitStats();
						}

						if(token == null) {
							token = tokenFactory.Create(node.Response.AwardToken);
							awardUI.AwardNewToken(token, null);
						} else {
							// Remove the token from the tray
							tray.Remove(token);
							awardUI.UpgradeToken(token, null);
						}
						token.ObtainedFrom.Add(context.Character);
						// The close handler removes itself so it runs once per award, then lists
						// the next options, makes the tray non-interactable and hides it after a
						// delay.
						System.Action<UIRoot> closeHandler = null;
						closeHandler = ui => {
							awardUI.OnClose -= closeHandler;
							ShowConnectedOptions(node);
							interviewUI.PlayTimeline(Ratify.UI.Interview.TimelineType.ChangeOptions);
							tray.IsInteractable = false;
							trayHideCR = StartCoroutine(HideTrayDelay_CR());
						};
						awardUI.OnClose += closeHandler;
						awardUI.Open();
						tray.Enable();
						tray.Show();
					});
					interviewUI.PlayTimeline(Ratify.UI.Interview.TimelineType.Transition);
				} else {
					interviewUI.SetResponse(node.Response.Content);
					lastExpression = node.Response.Expression;
					ShowConnectedOptions(node);
					interviewUI.PlayTimeline(Ratify.UI.Interview.TimelineType.Transition);
				}
			}
		}

		/// <summary>
		/// Hides the tray one second after an award closes.
		/// </summary>
		IEnumerator HideTrayDelay_CR() {
			yield return new WaitForSeconds(1.0f);
			tray.Hide();
		}

		/// <summary>
		/// Moves the graph to the node, then lists its connections by Order.
		/// </summary>
		void ShowConnectedOptions(RuntimeNode node) {
			graph.MoveTo(node);
			var connections = graph.GetConnections(node).OrderBy(x => x.Order);
			foreach(var option in connections) {
				// New-question options are dropped once questionsAsked equals
				// MaxVisitableBranches; with a limit of 3, they vanish after the third question.
				if(
					option.Action.HasTag(Constants.ContentTags.NEW_QUESTION)
					&& questionsAsked == context.Interview.MaxVisitableBranches
				) {
					continue;
				}

				// Options without a token requirement, or already unlocked, are shown as plain
				// actions.
				if(option.Action.RequireToken == null || option.IsLocked == false) {
					interviewUI.AddAction(GetNodeContent(option), option.IsVisited == false, () => DoAction(option));
				} else {
					var token = tray.GetTokens()
						.Where(x => x.Data.Id == option.Action.RequireToken.Id)
						.FirstOrDefault();

					// Locked options whose token is not in the tray are not listed at all.
					if(token == null) {
						// Token actions appear if the user owns the token ... otherwise, don't care
						continue;
					}

					// The required token sparkles and a deposit slot is shown; on deposit the
					// token stops being grabbable, leaves the tray, the option unlocks and the
					// sparkle ends.
					token.ToggleSparkle(true);
					// This copy is captured by both deposit callbacks.
					var option2 = option;
					interviewUI.AddDeposit(
						GetNodeContent(option2),
						() => DoAction(option2),
						option.Action.RequireToken,
						t => {
							t.GetComponent<Grabbable>().enabled = false;
							tray.Remove(t);
							option2.IsLocked = false;
							tray.Hide();
							t.ToggleSparkle(false);
						}
					);

					// The tray is enabled and shown so the token can be dragged to the deposit.
					tray.Enable();
					tray.Show();
				}
			}
		}

		string GetNodeContent(RuntimeNode node) {
			return node.Action.Content;
		}

		RuntimeGraph BuildGraphFrom(Ratify.Data.Interview interview) {
			var db = GameManager.Instance.Database;
			var settings = GameManager.Instance.Settings;

			var graph = new RuntimeGraph();
			// The random OrderBy followed by a stable OrderByDescending puts token-required
			// actions first, each group in shuffled order.
			var nodes = interview.nodes.OfType<ActionNode>().OrderBy(x => Random.value).OrderByDescending(x => x.RequireToken != null);
			foreach(var node in nodes) {
				var n = new RuntimeNode(interview, node, node.GetResponse());
				n.IsLocked = node.RequireToken != null;
				graph.Add(n);
			}

			// These queries are lazy and re-run on each enumeration over a fresh Nodes snapshot;
			// goodbye nodes added later have null responses, so they never match detours or
			// arguments.
			var question = graph.Nodes.Where(x => x.Action.HasTag(Constants.ContentTags.QUESTION));
			var detours = graph.Nodes.Where(x => x.Response != null).Where(x => x.Response.HasTag(Constants.ContentTags.DETOUR));
			var arguments = graph.Nodes.Where(x => x.Response != null).Where(x => x.Response.HasTag(Constants.ContentTags.COHERENT_ARGUMENT));

			foreach(var node in graph.Nodes) {
				if(node.Response == null) {
					continue;
				}

				var linked = node.Response.GetActions();
				// Each node links to every graph node whose action appears in its response's
				// linked actions, in random order.
				graph.Connect(node, graph.Nodes.Where(x => linked.Contains(x.Action)).OrderBy(x => Random.value).ToArray());
			}

			// Each detour response gets one random terse goodbye option and each coherent argument
			// a cordial one; these nodes have no response.
			var goodbyes = settings.DynamicNodes.Where(x => x.Id == Constants.Interviews.TERSE_GOODBYES).FirstOrDefault();
			var goodbyeNodes = goodbyes.nodes.OfType<ActionNode>();
			foreach(var node in detours) {
				var action = goodbyeNodes.OrderBy(x => Random.value).FirstOrDefault();
				var n = new RuntimeNode(goodbyes, action, null);
				graph.Add(n);
				graph.Connect(node, n);
			}

			var goodbye2 = settings.DynamicNodes.Where(x => x.Id == Constants.Interviews.CORDIAL_GOODBYES).FirstOrDefault();
			var goodbye2Nodes = goodbye2.nodes.OfType<ActionNode>();
			foreach(var node in arguments) {
				var action = goodbye2Nodes.OrderBy(x => Random.value).FirstOrDefault();
				var n = new RuntimeNode(goodbye2, action, null);
				graph.Add(n);
				graph.Connect(node, n);
			}

			var tree = settings.DynamicNodes.Where(x => x.Id == Constants.Interviews.NEW_QUESTION).FirstOrDefault();
			var questionNodes = tree.nodes;
			// Each detour or argument node, counted once by Union, gets a new-question node with a
			// random action and response, which links on to every QUESTION-tagged node.
			foreach(var node in detours.Union(arguments)) {
				var action = questionNodes.OfType<ActionNode>().OrderBy(x => Random.value).FirstOrDefault();
				var response = questionNodes.OfType<ResponseNode>().OrderBy(x => Random.value).FirstOrDefault();
				var n = new RuntimeNode(tree, action, response);
				graph.Add(n);
				graph.Connect(node, n);
				graph.Connect(n, question.ToArray());
			}

			// The root is the node whose action is the interview's root; Order is then set to each
			// node's index.
			graph.Root = graph.Nodes.Where(x => x.Action == interview.Root).FirstOrDefault();
			for(var i = 0; i < graph.Nodes.Count; i++) {
				graph.Nodes[i].Order = i;
			}
			return graph;
		}
	}
}
