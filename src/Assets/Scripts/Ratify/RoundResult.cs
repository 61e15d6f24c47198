/*
 * Builds the summary of one finished round from a Session. For each convention state it works out
 * the pamphlet's attitude change, the convention result if that state votes this round, and
 * whether that vote carries the player's side to the ratification threshold. It then chooses the
 * pamphlet response lines, first from the player's tokens, then from random unused positive lines,
 * then neutral filler. Finally it totals the star, token and state points on top of the session
 * score.
 */
using Ratify.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Ratify
{
    public class RoundResult
    {
        public class StateResult
        {
            public Data.State State;
            public Attitude OldAttitude = Attitude.Neutral;
            public Attitude NewAttitude = Attitude.Neutral;
            public Data.Stance ConventionResult = null;
            public bool HeldConventionThisRound = false;
            public float AttitudeChange = 0;
            /// <summary>
            /// Set on each state that votes this round and brings the player's count of matching
            /// results to the required number or beyond. Each such state earns state points.
            /// </summary>
            public bool VictoryThresholdBonus = false;
        }

        public struct PamphletResponse
        {
            /// <summary>
            /// Position of the line within its string collection, in the same terms as the
            /// session's sets of used response indices.
            /// </summary>
            public int Index;
            public string Response;
        }

        public int RoundIndex;
        public int Persuasiveness;
        public int MaxPersuasiveness;
        public int TokensEarned;
        public List<string> TokenResponses = new List<string>();
        public List<PamphletResponse> NeutralResponses = new List<PamphletResponse>();
        public List<PamphletResponse> PositiveResponses = new List<PamphletResponse>();
        public int PrevTotalScore;
        public int NewTotalScore;
        public int StarPoints;
        public int TokenPoints;
        public int StatePoints;
        public List<StateResult> States = new List<StateResult>();
        public Data.Mode Mode;

        public static RoundResult GetResults(Session session)
        {
            Database db = GameManager.Instance.Database;
            Settings settings = GameManager.Instance.Settings;

            List<Data.State> loc = session.Pamplet.AffectedStates.Select((DatabaseRef<Data.State> x) => x.Value).ToList();
            RoundResult result = new RoundResult();

            result.RoundIndex = session.Round;
            result.Mode = session.Customization.Mode.Value;
            result.TokensEarned = session.GetTotalTokensAquired(result.RoundIndex);

            // The Federalist side needs the threshold number of its own results. The other side
            // needs one more than conventions minus threshold. Example: 13 conventions with
            // threshold 9 give 9 for Federalist and 13 - 9 + 1 = 5 otherwise.
            int required = session.Customization.Stance.Value.Id == Constants.Stances.FEDERALIST ? settings.RatificationThreshold : (session.Customization.Mode.Value.Conventions.Length - settings.RatificationThreshold) + 1;
            float influence = session.GetPamphletInfluence();

            int achieved = 0;

            foreach (StateMemento memento in session.Conventions.Select((DatabaseRef<Data.State> x) => session.GetStateMemento(x.Value)))
            {
                StateResult stateResult = new StateResult();
                stateResult.State = memento.Data.Value;
                stateResult.OldAttitude = memento.Attitude;
                // The pamphlet's influence applies only to affected states whose convention has
                // not yet decided a stance.
                if (loc.Contains(memento.Data.Value) && memento.FinalStance.Value == null) //was in the pamphlet state
                {
                    stateResult.AttitudeChange += influence;
                    stateResult.NewAttitude = stateResult.OldAttitude + stateResult.AttitudeChange;
                }
                else
                {
                    stateResult.NewAttitude = stateResult.OldAttitude;
                    stateResult.ConventionResult = memento.FinalStance.Value;

                }
                // The convention result is settled here. A state voting this round gets a new
                // stance from its new attitude, which replaces any stored result. Every other
                // state keeps its stored final stance, which may be null.
                List<Data.State> roundConventions = session.GetConventionsForRound(result.RoundIndex);
                if (roundConventions.Contains(memento.Data.Value))
                {
                    stateResult.ConventionResult = GetFinalStance(stateResult.NewAttitude); //update any prev results
                    stateResult.HeldConventionThisRound = true;
                }
                else
                {
                    stateResult.ConventionResult = memento.FinalStance.Value;
                }
                if (stateResult.ConventionResult != null && stateResult.ConventionResult.Id == session.Customization.Stance.Value.Id)
                {
                    achieved++;
                    // achieved counts matching results in Conventions order. With required set to
                    // 5, the fifth matching state and every later one get the bonus, but only if
                    // they voted this round.
                    if (achieved >= required && stateResult.HeldConventionThisRound)
                    {
                        stateResult.VictoryThresholdBonus = true;
                    }
                }

                result.States.Add(stateResult);
            }

            result.Persuasiveness = session.Pamplet.Persuasiveness;
            result.MaxPersuasiveness = session.Pamplet.MaxPersuasiveness;
            int sufficientTokenResponses = session.Pamplet.Persuasiveness;
            // There are three response slots in all. Persuasiveness 2 gives two positive slots and
            // one neutral slot, while 3 or more leaves no neutral slot.
            int insufficientTokenCount = 3 - sufficientTokenResponses;

            // Token lines come from the pamphlet's unpublished tokens whose stance equals the
            // player's. Their responses are flattened, empty entries are dropped, and at most
            // persuasiveness lines are kept.
            result.TokenResponses = session.Pamplet.Tokens.Select((DatabaseRef<Data.Token> x) => session.GetTokenMemento(x.Value)).Where((TokenMemento x) => !x.HasPublished).Where((TokenMemento x) => x.Data.Value.Stance == session.Customization.Stance.Value).SelectMany((TokenMemento x) => x.Data.Value.PamphletResponse).Where((string x) => !string.IsNullOrEmpty(x)).Take(sufficientTokenResponses).ToList();
            if (result.TokenResponses.Count < sufficientTokenResponses)
            {
                string[] allGeneralPositive = db.Get<Data.StringCollection>(Constants.StringCollections.POSITIVE_PAMPHLET_RESPONSES).Strings;
                // Unused positive indices are shuffled with random sort keys, and only enough are
                // taken to fill the positive slots left. If too few unused lines remain, the
                // result has fewer lines.
                result.PositiveResponses = Enumerable.Range(0, allGeneralPositive.Length).Where((int x) => !session.PositiveResponsesUsed.Contains(x)).OrderBy((int x) => Random.value).Take(sufficientTokenResponses - result.TokenResponses.Count).Select((int x) => new PamphletResponse() { Index = x,  Response = allGeneralPositive[x] }).ToList();
            }

            if (insufficientTokenCount > 0)
            {
                string[] allNeutral = db.Get<Data.StringCollection>(Constants.StringCollections.NEUTRAL_PAMPHLET_RESPONSES).Strings;
                result.NeutralResponses = Enumerable.Range(0, allNeutral.Length).Where((int x) => !session.NeutralResponsesUsed.Contains(x)).OrderBy((int x) => Random.value).Take(insufficientTokenCount).Select((int x) => new PamphletResponse() { Index = x, Response = allNeutral[x]}).ToList();
            }

            
            // Each state with the threshold bonus is worth a fixed number of points, and the value
            // per state depends on the player's stance.
            int amountToConvention = result.States.Where((StateResult x) => x.VictoryThresholdBonus).Count();
            if (session.Customization.Stance.Value.Id == Constants.Stances.FEDERALIST)
            {
                result.StatePoints = settings.StatePointWorthFed * amountToConvention;
            }
            else
            {
                result.StatePoints = settings.StatePointWorthAntiFed * amountToConvention;
            }
            result.StarPoints = settings.StarPointWorth * result.Persuasiveness;
            result.TokenPoints = settings.TokenPointWorth * result.TokensEarned;
            // Example: session score 100, persuasiveness 2 at StarPointWorth 10, one token at
            // TokenPointWorth 5 and no bonus states give 100 + 20 + 5 + 0 = 125.
            result.NewTotalScore = session.Score + result.StarPoints + result.TokenPoints + result.StatePoints;
            result.PrevTotalScore = session.Score;
            return result;
        }

        private static Data.Stance GetFinalStance(Attitude attitude)
        {
            Database db = GameManager.Instance.Database;
            // An Anti-Federalist leaning is checked first. An attitude that leans neither way gets
            // an even random choice between the two stances.
            if (attitude.IsLeaningAntiFederalist)
            {
                return db.Get<Data.Stance>(Constants.Stances.ANTIFEDERALIST);
            }
            if (attitude.IsLeaningFederalist)
            {
                return db.Get<Data.Stance>(Constants.Stances.FEDERALIST);
            }

            return Random.value < 0.5f ? db.Get<Data.Stance>(Constants.Stances.ANTIFEDERALIST) : db.Get<Data.Stance>(Constants.Stances.FEDERALIST);
        }
    }
}
