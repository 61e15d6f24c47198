/*
 * Defines the save records for a play session: the player's setup, map positions, and per-token,
 * per-state, pamphlet, character, interview and token-category data. Each record both writes and
 * reads itself through one Serialize method on a DataSerializer, so the same string keys tie
 * stored values back to fields in both directions. Database entries are held as DatabaseRef
 * fields. InterviewMemento reports a version number and reads its node list differently for data
 * stored at an earlier version.
 */
using BeauData;
using Ratify.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ratify
{
    /// <summary>
    /// Save data for the Customization Scene.
    /// </summary>
    [Serializable]
    public class CustomizationMemento : IMemento
    {
        public DatabaseRef<Mode> Mode;
        public DatabaseRef<Stance> Stance;
        /// <summary>
        /// These three fields are plain integer indices, stored as they are.
        /// </summary>
        public int PlayerNameIndex;
        public int PlayerPawnIndex;
        public int PamphletTitleIndex;

        public void Serialize(DataSerializer ioSerializer)
        {
            // Object is used for refs and nested serializable values, and Serialize for plain
            // fields. The key strings must stay unchanged for stored data to map back to these
            // fields.
            ioSerializer.Object("Mode", ref Mode);
            ioSerializer.Object("Stance", ref Stance);
            ioSerializer.Serialize("PlayerNameIndex", ref PlayerNameIndex);
            ioSerializer.Serialize("PlayerPawnIndex", ref PlayerPawnIndex);
            ioSerializer.Serialize("PamphletTitleIndex", ref PamphletTitleIndex);
        }
    }
    /// <summary>
    /// Save data for the Map Scene.
    /// </summary>
    [Serializable]
    public class MapMemento : IMemento
    {
        public Vector3Ref PlayerLocation;
        public Vector3Ref PressLocation;
        public DatabaseRef<Data.State> OpponentLocation;

        public void Serialize(DataSerializer ioSerializer)
        {
            ioSerializer.Object("PlayerLocation", ref PlayerLocation);
            ioSerializer.Object("PressLocation", ref PressLocation);            
            ioSerializer.Object("OpponentLocation", ref OpponentLocation);
        }
    }

    /// <summary>
    /// Save data for a given Token.
    /// </summary>
    [Serializable]
    public class TokenMemento : IMemento
    {
        public DatabaseRef<Data.Token> Data;
        public int Tier;
        /// <summary>
        /// Starts as an empty list, so a new token has no characters recorded.
        /// </summary>
        public List<DatabaseRef<Character>> ObtainedFrom = new List<DatabaseRef<Character>>();        
        public int SortOrder;
        public bool LeftOfDivider;
        /// <summary>
        /// Starts false. RoundResult only takes response lines from tokens that are still
        /// unpublished.
        /// </summary>
        public bool HasPublished = false;
        public bool IsShiny = true;

        public void Serialize(DataSerializer ioSerializer)
        {
            ioSerializer.Object("Data", ref Data);
            ioSerializer.Serialize("Tier", ref Tier);
            ioSerializer.ObjectArray("ObtainedFrom", ref ObtainedFrom);
            ioSerializer.Serialize("SortOrder", ref SortOrder);
            ioSerializer.Serialize("LeftOfDivider", ref LeftOfDivider);
            ioSerializer.Serialize("HasPublished", ref HasPublished);
            ioSerializer.Serialize("IsShiny", ref IsShiny);
        }
    }

    /// <summary>
    /// Save data for a given State.
    /// </summary>
    [Serializable]
    public class StateMemento : IMemento
    {
        public DatabaseRef<Data.State> Data;
        /// <summary>
        /// Holds no stance until a convention decides the state. RoundResult treats a null value as
        /// still open to pamphlet influence.
        /// </summary>
        public DatabaseRef<Stance> FinalStance;
        public bool IsAttitudeRevealed;
        /// <summary>
        /// Starts Neutral, the same default RoundResult uses for both of its attitude fields.
        /// </summary>
        public Attitude Attitude = Attitude.Neutral;

        public void Serialize(DataSerializer ioSerializer)
        {
            ioSerializer.Object("Data", ref Data);
            // The write order differs from the declaration order. The keys identify each field,
            // and reading and writing share this one method.
            ioSerializer.Object("Attitude", ref Attitude);
            ioSerializer.Object("FinalStance", ref FinalStance);
            ioSerializer.Serialize("IsAttitudeRevealed", ref IsAttitudeRevealed);
        }
    }

    /// <summary>
    /// the save data for the Pamphlet
    /// </summary>
    [Serializable]
    public class PampletMemento : IMemento
    {
        /// <summary>
        /// RoundResult reads Tokens for response lines and AffectedStates to decide which states
        /// the pamphlet's influence reaches.
        /// </summary>
        public List<DatabaseRef<Data.Token>> Tokens = new List<DatabaseRef<Data.Token>>();
        public List<DatabaseRef<Data.State>> AffectedStates = new List<DatabaseRef<Data.State>>();
        public DatabaseRef<Data.State> Location;
        /// <summary>
        /// Persuasiveness sets both the star points and the split between positive and neutral
        /// response lines in RoundResult.
        /// </summary>
        public int Persuasiveness;
        public int MaxPersuasiveness;

        public void Serialize(DataSerializer ioSerializer)
        {
            ioSerializer.ObjectArray("Tokens", ref Tokens);
            ioSerializer.ObjectArray("AffectedStates", ref AffectedStates);
            ioSerializer.Object("Location", ref Location);
            ioSerializer.Serialize("Persuasiveness", ref Persuasiveness);
            ioSerializer.Serialize("MaxPersuasiveness", ref MaxPersuasiveness);
        }
    }
    /// <summary>
    /// Save data for a Character.
    /// </summary>
    [Serializable]
    public class CharacterMemento : IMemento
    {
        public DatabaseRef<InterviewContext> Context;
        public DatabaseRef<Data.State> Location; //We need to make sure that the character spawns in their correct
        public bool IsOnMap;
        public bool IsPending; //Flag that determines if this character will be spawning in the next round.
        /// <summary>
        /// Holds the round interviewed so that we do not interview a character twice. SHOULD be stored for loading games.
        /// </summary>
        public int RoundInterviewed = -1;
        public void Serialize(DataSerializer ioSerializer)
        {
            ioSerializer.Object("Context", ref Context);
            ioSerializer.Object("Location", ref Location);
            // Fields are written under their own keys, here in a different order from their
            // declarations.
            ioSerializer.Serialize("RoundInterviewed", ref RoundInterviewed);
            ioSerializer.Serialize("IsOnMap", ref IsOnMap);
            ioSerializer.Serialize("IsPending", ref IsPending);
        }
    }

    /// <summary>
    /// Save data for an Interview.
    /// </summary>
    [Serializable]
    public class InterviewMemento : IMemento, ISerializedVersion
    {
        [Serializable]
        public class NodeLookup : ISerializedObject
        {
            /// <summary>
            /// Pairs an interview id with a node id, and the list in InterviewMemento holds these
            /// pairs.
            /// </summary>
            public int InterviewId;
            public int NodeId;
            public void Serialize(DataSerializer ioSerializer)
            {
                ioSerializer.Serialize("InterviewId", ref InterviewId);
                ioSerializer.Serialize("NodeId", ref NodeId);
            }
        }
        public DatabaseRef<InterviewContext> Context;
        public DatabaseRef<Data.State> Location; //We need to make sure that the character spawns in their correct
        public List<NodeLookup> Nodes = new List<NodeLookup>();

        public ushort Version
        {
            get
            {
                // Reports 2 as this record's version, which Serialize compares with ObjectVersion
                // to choose how to handle Nodes.
                return 2;
            }
        }

        public void Serialize(DataSerializer ioSerializer)
        {
            ioSerializer.Object("Context", ref Context);
            ioSerializer.Object("Location", ref Location);
            // For data stored below version 2, the node entries are read into a local list and
            // dropped, so Nodes stays empty for those saves.
            if (ioSerializer.ObjectVersion >= 2)
            {
                ioSerializer.ObjectArray("Nodes", ref Nodes);
            }
            else
            {
                List<NodeLookup> oldNodes = null;
                ioSerializer.ObjectArray("Nodes", ref oldNodes);
            }
        }
    }
    
    /// <summary>
    /// data for the token stats screen
    /// </summary>
    [Serializable]
    public class TokenCategoryStats : ISerializedObject
    {
        public DatabaseRef<TokenCategory> Category;
        /// <summary>
        /// A list of plain ints goes through Array, while the lists of serializable objects
        /// elsewhere use ObjectArray.
        /// </summary>
        public List<int> Rounds = new List<int>();
        /// <summary>
        /// Both publish counts start at zero for a new category record.
        /// </summary>
        public int PublishedCorrectly = 0;
        public int PublishedIncorrectly = 0;
        public void Serialize(DataSerializer ioSerializer)
        {
            ioSerializer.Object("Category", ref Category);
            ioSerializer.Array("Rounds", ref Rounds);
            ioSerializer.Serialize("PublishedCorrectly", ref PublishedCorrectly);
            ioSerializer.Serialize("PublishedIncorrectly", ref PublishedIncorrectly);
        }
    }
}
