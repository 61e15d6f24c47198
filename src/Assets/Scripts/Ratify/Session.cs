/*
 * Holds every saved value of one game: customization, map, pamphlet and per-state, character,
 * interview and token mementos, per-category token stats, convention order, phase, round and
 * counters. Serialize writes or reads them under fixed keys after the base state. The lookup
 * helpers search linearly by data asset and return null when nothing matches. Round indexes both
 * Mode.Rounds and each category's Rounds counts.
 */
using BeauData;
using Ratify.Data;
using System.Collections.Generic;
using System.Linq;

namespace Ratify
{
	/// <summary>
	/// The whole save of a game.
	/// </summary>
	public class Session : braneVan.SaveState
	{
		private CustomizationMemento customization = new CustomizationMemento();
		private MapMemento map = new MapMemento();
		private PampletMemento pamplet = new PampletMemento();
		private List<StateMemento> states = new List<StateMemento>();
		private List<CharacterMemento> characters = new List<CharacterMemento>();
		private List<InterviewMemento> interviews = new List<InterviewMemento>();
		private List<TokenMemento> tokens = new List<TokenMemento>();
		private List<TokenCategoryStats> tokenStats = new List<TokenCategoryStats>();
		private List<DatabaseRef<Data.State>> conventions = new List<DatabaseRef<Data.State>>();
		private GamePhase phase = GamePhase.FriendIntro;
		private int round;
		private int interviewsCompleted;
		private int score;
		private int starsEarned;
		private int starsMax;
		private float playtime;
		private bool showInterviewTutorial = true;
		private bool hasGameEndedEarly;
		/// <summary>
		/// These lists hold indices already used from each response collection, so the same line
		/// can be skipped later.
		/// </summary>
		private List<int> neutralResponsesUsed = new List<int>();
		private List<int> positiveResponsesUsed = new List<int>();

		// The interview to play when the Interview scenes load
		public DatabaseRef<InterviewContext> InterviewContext;

		public CustomizationMemento Customization
		{
			get { return customization; }
		}
		public MapMemento Map
		{
			get { return map; }
		}
		public PampletMemento Pamplet
		{
			get { return pamplet; }
		}
		public List<StateMemento> States
		{
			get { return states; }
			set { states = value; }
		}
		public List<CharacterMemento> Characters
		{
			get { return characters; }
		}
		public List<InterviewMemento> Interviews
		{
			get { return interviews; }
		}
		public List<TokenMemento> Tokens
		{
			get { return tokens; }
			set { tokens = value; }
		}
		public List<TokenCategoryStats> TokenStats
		{
			get { return tokenStats; }
		}
		// Convention states of the whole game, in the order they are held
		public List<DatabaseRef<Data.State>> Conventions
		{
			get { return conventions; }
			set { conventions = value; }
		}
		public GamePhase Phase
		{
			get { return phase; }
			set { phase = value; }
		}
		public int Round
		{
			get { return round; }
			set { round = value; }
		}
		public int InterviewsCompleted
		{
			get { return interviewsCompleted; }
			set { interviewsCompleted = value; }
		}
		public int Score
		{
			get { return score; }
			set { score = value; }
		}
		public int StarsEarned
		{
			get { return starsEarned; }
			set { starsEarned = value; }
		}
		public int StarsMax
		{
			get { return starsMax; }
			set { starsMax = value; }
		}
		public float Playtime
		{
			get { return playtime; }
			set { playtime = value; }
		}
		public bool ShowInterviewTutorial
		{
			get { return showInterviewTutorial; }
			set { showInterviewTutorial = value; }
		}
		public bool HasGameEndedEarly
		{
			get { return hasGameEndedEarly; }
			set { hasGameEndedEarly = value; }
		}
		// Indices into the NEUTRAL_PAMPHLET_RESPONSES collection
		public List<int> NeutralResponsesUsed
		{
			get { return neutralResponsesUsed; }
			set { neutralResponsesUsed = value; }
		}
		// Indices into the POSITIVE_PAMPHLET_RESPONSES collection
		public List<int> PositiveResponsesUsed
		{
			get { return positiveResponsesUsed; }
			set { positiveResponsesUsed = value; }
		}

		/// <summary>
		/// Counts a token earned in the current round.
		/// </summary>
		public void CountAcquiredToken(Data.Token token)
		{
			GetTokenCategoryStats(token.Category).Rounds[round]++;
		}

		/// <summary>
		/// Sums every round of every category; an empty stats list gives 0.
		/// </summary>
		public int GetTotalTokensAquired()
		{
			return tokenStats.Sum(x => x.Rounds.Sum());
		}

		/// <summary>
		/// Sums one round across all categories.
		/// </summary>
		public int GetTotalTokensAquired(int round)
		{
			return tokenStats.Sum(x => x.Rounds[round]);
		}

		/// <summary>
		/// The attitude change the pamphlet brings to each state in range of the press:
		/// per star, toward the player's stance (positive = Federalist).
		/// </summary>
		public float GetPamphletInfluence()
		{
			float influence = GameManager.Instance.Settings.PamphletInfluence * pamplet.Persuasiveness;
			return customization.Stance.Value.Id == Constants.Stances.FEDERALIST ? influence : -influence;
		}

		/// <summary>
		/// The states that hold a convention at the end of that round.
		/// </summary>
		public List<Data.State> GetConventionsForRound(int round)
		{
			var rounds = customization.Mode.Value.Rounds;
			int start = rounds.Take(round).Sum(x => x.ConventionCount);
			return conventions.Skip(start).Take(rounds[round].ConventionCount).Select(x => x.Value).ToList();
		}

		/// <summary>
		/// Matches by asset reference and returns the first entry, or null.
		/// </summary>
		public StateMemento GetStateMemento(Data.State state)
		{
			return states.Where(x => x.Data.Value == state).FirstOrDefault();
		}

		public TokenMemento GetTokenMemento(Data.Token token)
		{
			return tokens.Where(x => x.Data.Value == token).FirstOrDefault();
		}

		public TokenCategoryStats GetTokenCategoryStats(TokenCategory category)
		{
			return tokenStats.Where(x => x.Category.Value == category).FirstOrDefault();
		}

		/// <summary>
		/// The key strings link saved values to fields, so renaming one leaves that field unread in
		/// existing data; the base state is handled first.
		/// </summary>
		public override void Serialize(DataSerializer ioSerializer)
		{
			base.Serialize(ioSerializer);

			ioSerializer.Object("Customization", ref customization);
			ioSerializer.Object("Map", ref map);
			ioSerializer.Object("Pamplet", ref pamplet);
			ioSerializer.ObjectArray("States", ref states);
			ioSerializer.ObjectArray("Characters", ref characters);
			ioSerializer.ObjectArray("Interviews", ref interviews);
			ioSerializer.ObjectArray("Tokens", ref tokens);
			ioSerializer.ObjectArray("TokenStats", ref tokenStats);
			ioSerializer.ObjectArray("Conventions", ref conventions);
			// Saved as the context's Id, with 0 for none, through DatabaseRef.
			ioSerializer.Object("InterviewContext", ref InterviewContext);

			ioSerializer.Serialize("Phase", ref phase);
			ioSerializer.Serialize("Round", ref round);
			ioSerializer.Serialize("InterviewsCompleted", ref interviewsCompleted);
			ioSerializer.Serialize("Score", ref score);
			ioSerializer.Serialize("StarsEarned", ref starsEarned);
			ioSerializer.Serialize("StarsMax", ref starsMax);
			ioSerializer.Serialize("Playtime", ref playtime);
			ioSerializer.Serialize("ShowInterviewTutorial", ref showInterviewTutorial);
			ioSerializer.Serialize("HasGameEndedEarly", ref hasGameEndedEarly);
			// Plain int lists use Array, whereas mementos and refs above use Object or
			// ObjectArray.
			ioSerializer.Array("NeutralResponsesUsed", ref neutralResponsesUsed);
			ioSerializer.Array("PositiveResponsesUsed", ref positiveResponsesUsed);
		}
	}
}
