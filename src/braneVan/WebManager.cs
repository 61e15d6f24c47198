/*
 * Coordinates the game's online services. Boot connects through the braneVan connector, and login,
 * user confirmation, stat reporting and save, load and complete operations then run as BeauRoutine
 * coroutines that callers can wait on. Each connector call goes through a CallbackSlot, which
 * pauses the running routine until the success or failure callback resumes it. Results reach
 * callers through Ref<T> arguments. Login status, user id, display name and the Connected and
 * UserConfirmed flags stay on the component for later calls. Boot loads config and derives the
 * login state the other methods read, and ConfirmUser must succeed before SetStat or CommitStats
 * send anything.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using BeauRoutine;
using BeauData;
using FenbeTra;

namespace braneVan
{
    public class WebManager : MonoBehaviour
    {
        /// <summary>
        /// Unverified is chosen only when the braneVan connector reports Error_UnverifiedUser;
        /// every other outcome gives LoggedIn or NotLoggedIn.
        /// </summary>
        public enum LoginStatus
        {
            NotLoggedIn,
            LoggedIn,
            Unverified,
        }

        /// <summary>
        /// Seconds that Boot_ConnectBraneVan waits for the connect callback before giving up; it is
        /// counted down by Time.deltaTime each frame.
        /// </summary>
        [SerializeField] private int bootTimeout = 30;
        [SerializeField] private braneVanConnector m_braneVan = null;
        [SerializeField] private BrainpopConnector m_Brainpop = null;
        [SerializeField] private Analytics m_Analytics = null;

        /// <summary>
        /// Rewritten by boot, login and LogOut; AttemptLogin leaves it unchanged when its connect
        /// step fails.
        /// </summary>
        private LoginStatus m_LoginStatus = LoginStatus.NotLoggedIn;
        private string m_UserID;
        private string m_UserDisplayName;

        #region Getters/Setters

        public LoginStatus UserStatus { get { return m_LoginStatus; } }
        public string UserID { get { return m_UserID; } }
        public string UserDisplayName { get { return m_UserDisplayName; } }
        /// <summary>
        /// Boot always sets this to false.
        /// </summary>
        public bool SkipLoginPage { get; private set; }
        public bool Connected { get; private set; }
        /// <summary>
        /// Set from the RegisterStats result in ConfirmUser and cleared by LogOut. While it is
        /// false, SetStat and CommitStats do nothing and SaveData skips committing stats.
        /// </summary>
        public bool UserConfirmed { get; private set; }
        public Analytics Analytics { get { return m_Analytics; } }

        #endregion // Getters/Setters

        #region Boot and Setup

        /// <summary>
        /// Each public entry point runs its work through one of these handles via Replace, so
        /// starting an operation replaces an earlier one on the same handle. NewData, SaveData,
        /// LoadData and CompleteData share m_SaveRoutine, while AttemptLogin and ConfirmUser share
        /// m_UserRoutine. CallbackSlot pauses and resumes the routine held in these handles.
        /// </summary>
        private Routine m_BootRoutine;
        private Routine m_ReconnectRoutine;
        private Routine m_SaveRoutine;
        private Routine m_UserRoutine;

        /// <summary>
        /// Starts the boot sequence on m_BootRoutine and returns an enumerator the caller can yield
        /// on until boot ends.
        /// </summary>
        public IEnumerator Boot()
        {
            return m_BootRoutine.Replace(this, Boot_Root()).Wait();
        }

        private IEnumerator Boot_Root()
        {
            // Config is loaded before connecting. A missing config only logs a warning, so boot
            // always goes on to the connect step.
            yield return Boot_LoadConfig();
            yield return Boot_ConnectBraneVan();

            Debug.LogFormat("[WebManager] Boot completed\nLogin: {0} (userid {1})\nSkip Login Page: {2}", m_LoginStatus, m_UserID, SkipLoginPage);

            // Analytics is initialized last, once the login status and user id are set.
            m_Analytics.Initialize();
        }

        private IEnumerator Boot_LoadConfig()
        {
            // The slot pauses and resumes the routine in m_BootRoutine while this step waits on
            // the LoadConfig callback.
            using (var slot = new CallbackSlot(m_BootRoutine))
            {
                m_braneVan.LoadConfig(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                yield return slot.Wait();
                if (!slot.Success)
                {
                    Debug.LogWarning("[WebManager] No config found.");
                }
            }
        }

        /// <summary>
        /// Initializes m_Brainpop and logs in only if Init succeeds and the connector is enabled.
        /// m_LoginStatus becomes LoggedIn only when m_Brainpop reports isLoggedIn afterward.
        /// </summary>
        private IEnumerator Boot_ConnectBrainpop()
        {
            using (var slot = new CallbackSlot(m_BootRoutine))
            {
                m_Brainpop.Init(slot.OnSuccess, slot.OnFailure);
                yield return slot.Wait();
                if (slot.Success && m_Brainpop.isEnabled)
                {
                    // Reset clears the Init result so the next Wait pauses again until the login
                    // callback arrives.
                    slot.Reset();
                    m_Brainpop.Login(slot.OnSuccess, slot.OnFailure);
                    yield return slot.Wait();
                    if (m_Brainpop.isLoggedIn)
                    {
                        m_LoginStatus = LoginStatus.LoggedIn;
                    }
                    else
                    {
                        m_LoginStatus = LoginStatus.NotLoggedIn;
                    }
                }
                else
                {
                    m_LoginStatus = LoginStatus.NotLoggedIn;
                }
            }
        }

        private IEnumerator Boot_ConnectBraneVan()
        {
            using (var slot = new CallbackSlot(m_BootRoutine))
            {
                m_braneVan.Connect(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                // Polls the slot each frame instead of calling Wait so the connect can time out.
                // With bootTimeout at 30, about 30 seconds of frame time pass before the loop
                // breaks. After a timeout the slot is still Unfinished, and the status below comes
                // only from the connectors' flags.
                float bootTimeout = this.bootTimeout;
                while (slot.Status == CallbackSlot.CallbackResult.Unfinished)
                {
                    if (bootTimeout <= 0)
                    {
                        Debug.Log("[WebManager] Boot_ConnectBraneVan timed out!");
                        break;
                    }

                    bootTimeout -= Time.deltaTime;
                    yield return null;
                }
                
                // Status priority: a braneVan login wins. Otherwise an Error_UnverifiedUser result
                // gives Unverified, then a logged-in m_Brainpop gives LoggedIn, and anything else
                // gives NotLoggedIn. GetUserData runs in both branches so the user id follows the
                // chosen status.
                if (m_braneVan.isLoggedIn)
                {
                    m_LoginStatus = LoginStatus.LoggedIn;
                    GetUserData();
                }
                else
                {
                    if (slot.braneVanResult == braneVanConnector.CallResult.Error_UnverifiedUser)
                    {
                        m_LoginStatus = LoginStatus.Unverified;
                    }
                    else if (m_Brainpop.isLoggedIn)
                    {
                        m_LoginStatus = LoginStatus.LoggedIn;
                    }
                    else
                    {
                        m_LoginStatus = LoginStatus.NotLoggedIn;
                    }

                    GetUserData();
                }

                SkipLoginPage = false;
                // Connected mirrors the connector at the end of boot, whether or not the connect
                // callback arrived.
                Connected = m_braneVan.isConnected;
            }
        }

        /// <summary>
        /// Both guards must pass: UserConfirmed from ConfirmUser and a logged-in braneVan
        /// connector. If either fails, the call is dropped silently.
        /// </summary>
        public void SetStat(string inStatName, string inValue)
        {
            if (!UserConfirmed)
                return;

            if (m_braneVan.isLoggedIn)
            {
                Debug.LogFormat("[WebManager] Stat '{0}' set to '{1}'", inStatName, inValue);
                m_braneVan.SetStat(inStatName, JSON.CreateValue(inValue));
            }
        }

        /// <summary>
        /// Same guards as the string overload; the int is wrapped with JSON.CreateValue.
        /// </summary>
        public void SetStat(string inStatName, int inValue)
        {
            if (!UserConfirmed)
                return;

            if (m_braneVan.isLoggedIn)
            {
                Debug.LogFormat("[WebManager] Stat '{0}' set to '{1}'", inStatName, inValue);
                m_braneVan.SetStat(inStatName, JSON.CreateValue(inValue));
            }
        }

        /// <summary>
        /// Builds a JSON array with one string per element, in input order. An empty array sends an
        /// empty JSON array, and a null array throws once past the guards. Unlike the scalar
        /// overloads, this one logs nothing.
        /// </summary>
        public void SetStat(string inStatName, string[] inValues)
        {
            if (!UserConfirmed)
                return;

            if (m_braneVan.isLoggedIn)
            {
                var value = JSON.CreateArray();
                for (int i = 0; i < inValues.Length; i++)
                {
                    value[i].AsString = inValues[i];
                }
                m_braneVan.SetStat(inStatName, value);
            }
        }

        /// <summary>
        /// Passes null callbacks, so the commit's result is not observed here. SaveData and
        /// CompleteData commit with callbacks when they need the outcome.
        /// </summary>
        public void CommitStats()
        {
            if (!UserConfirmed)
                return;

            if (m_braneVan.isLoggedIn)
            {
                m_braneVan.CommitStats(null, null);
            }
        }

        #endregion // Boot and Setup

        #region Reconnection

        /// <summary>
        /// Sends a braneVan heartbeat to test the connection. ioSuccess is written only when
        /// braneVan is logged in; otherwise it keeps whatever value the caller put in it.
        /// </summary>
        public IEnumerator AttemptReconnect(Ref<bool> ioSuccess)
        {
            return m_ReconnectRoutine.Replace(this, AttemptReconnect_Root(ioSuccess)).Wait();
        }

        private IEnumerator AttemptReconnect_Root(Ref<bool> ioSuccess)
        {
            yield return AttemptReconnect_braneVan(ioSuccess);
        }

        private IEnumerator AttemptReconnect_braneVan(Ref<bool> ioSuccess)
        {
            if (m_braneVan.isLoggedIn)
            {
                using (var slot = new CallbackSlot(m_ReconnectRoutine))
                {
                    m_braneVan.Heartbeat(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                    yield return slot.Wait();

                    if (slot.Success)
                    {
                        ioSuccess.Value = true;
                        // A successful heartbeat restarts periodic heartbeating only if it was
                        // running before, as recorded in m_Heartbeating.
                        if (m_Heartbeating)
                        {
                            StartHeartbeat();
                        }
                    }
                    else
                    {
                        ioSuccess.Value = false;
                    }
                }
            }
        }

        private IEnumerator AttemptReconnect_Brainpop(Ref<bool> ioSuccess)
        {
            if (m_Brainpop.isEnabled)
                yield break;
        }

        /// <summary>
        /// Picks the identity by priority: braneVan, then m_Brainpop, then anonymous. A braneVan
        /// uid of 42 gives braneVan_42 with the connector's display name. A logged-in m_Brainpop
        /// user with uid 7 gives brainpop_7 with a fixed display name.
        /// </summary>
        private void GetUserData()
        {
            if (m_braneVan.isLoggedIn)
            {
                m_UserID = "braneVan_" + m_braneVan.uid;
                m_UserDisplayName = m_braneVan.displayUserName;
            }
            else if (m_Brainpop.isLoggedIn)
            {
                m_UserID = "brainpop_" + m_Brainpop.uid;
                m_UserDisplayName = "brainpopUser";
            }
            else
            {
                m_UserID = "anon";
                m_UserDisplayName = "Anonymous User";
            }
        }

        #endregion // Reconnection

        #region Login

        /// <summary>
        /// Logs in through braneVan on m_UserRoutine, replacing a ConfirmUser still running there,
        /// and reports the resulting LoginStatus through ioSuccess.
        /// </summary>
        public IEnumerator AttemptLogin(Ref<LoginStatus> ioSuccess, string inUsername, string inPassword)
        {
            return m_UserRoutine.Replace(this, AttemptLogin_braneVan(ioSuccess, inUsername, inPassword)).Wait();
        }

        private IEnumerator AttemptLogin_braneVan(Ref<LoginStatus> ioSuccess, string inUsername, string inPassword)
        {
            using (var slot = new CallbackSlot(m_UserRoutine))
            {
                // Connects first when needed. If connecting fails, Connected becomes false and
                // ioSuccess is NotLoggedIn, but m_LoginStatus and the user data are left as they
                // were.
                if (!m_braneVan.isConnected)
                {
                    m_braneVan.Connect(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                    yield return slot.Wait();

                    if (!slot.Success)
                    {
                        ioSuccess.Value = LoginStatus.NotLoggedIn;
                        Connected = false;
                        yield break;
                    }

                    // Reset clears both the connect result and its CallResult, so the Unverified
                    // check below reads only the login's outcome.
                    slot.Reset();
                }

                m_braneVan.Login(inUsername, inPassword, slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                yield return slot.Wait();

                // Each outcome stores the status in both ioSuccess and m_LoginStatus and then
                // refreshes the user id. After a failed login, GetUserData can still pick an
                // m_Brainpop or anonymous identity.
                if (slot.Success)
                {
                    ioSuccess.Value = (m_LoginStatus = LoginStatus.LoggedIn);
                    GetUserData();
                    Debug.LogFormat("[WebManager] braneVan Login Succeeded\nUser: " + m_UserID);
                }
                else if (slot.braneVanResult == braneVanConnector.CallResult.Error_UnverifiedUser)
                {
                    ioSuccess.Value = (m_LoginStatus = LoginStatus.Unverified);
                    GetUserData();
                    Debug.LogFormat("[WebManager] braneVan Login Failed: Unverified\nUser: " + m_UserID);
                }
                else
                {
                    ioSuccess.Value = (m_LoginStatus = LoginStatus.NotLoggedIn);
                    GetUserData();
                    Debug.LogFormat("[WebManager] braneVan Login Failed\nUser: " + m_UserID);
                }
            }
        }

        /// <summary>
        /// Logs out of both connectors and resets status and confirmation, so stats stop being sent
        /// until ConfirmUser succeeds again. It then recomputes the user id from connector state.
        /// </summary>
        public void LogOut()
        {
            m_braneVan.Logout();
            m_Brainpop.Logout();
            m_LoginStatus = LoginStatus.NotLoggedIn;
            UserConfirmed = false;

            Debug.LogFormat("[WebManager] Logged out");
            GetUserData();
        }
        #endregion // Login

        #region User Confirmation

        /// <summary>
        /// Runs confirmation on m_UserRoutine, replacing an AttemptLogin still running there.
        /// </summary>
        public IEnumerator ConfirmUser()
        {
            return m_UserRoutine.Replace(this, ConfirmUser_Root()).Wait();
        }

        /// <summary>
        /// Calls EnableSnapthought for an enabled, logged-in m_Brainpop, then confirms through
        /// braneVan RegisterStats when logged in there. With no braneVan login the user is
        /// confirmed at once, yet SetStat still sends nothing because its login guard fails.
        /// </summary>
        private IEnumerator ConfirmUser_Root()
        {
            if (m_Brainpop.isEnabled && m_Brainpop.isLoggedIn)
            {
                m_Brainpop.EnableSnapthought();
                Debug.LogFormat("[WebManager] Brainpop logged in - enabling snapthought");
            }

            if (m_braneVan.isLoggedIn)
            {
                using (var slot = new CallbackSlot(m_UserRoutine))
                {
                    m_braneVan.RegisterStats(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                    yield return slot.Wait();

                    // Only a successful RegisterStats confirms the user. A failure leaves
                    // UserConfirmed false, which blocks stats and the stat commit during SaveData.
                    UserConfirmed = slot.Success;

                    if (UserConfirmed)
                    {
                        Debug.LogFormat("[WebManager] User confirmed");
                    }
                    else
                    {
                        Debug.LogError("[WebManager] User was not confirmed!");
                    }
                }
            }
            else
            {
                UserConfirmed = true;
                Debug.LogFormat("[WebManager] braneVan not logged in - User confirmed");
            }
        }

        #endregion // User Confirmation

        #region Data Saving

        /// <summary>
        /// Starts a fresh braneVan save of inState on m_SaveRoutine, replacing any save, load or
        /// complete still running on that handle.
        /// </summary>
        public IEnumerator NewData(SaveState inState, Ref<bool> ioSuccess)
        {
            return m_SaveRoutine.Replace(this, NewData_Root(inState, ioSuccess)).Wait();
        }

        private IEnumerator NewData_Root(SaveState inState, Ref<bool> ioSuccess)
        {
            // The state is serialized once, in binary form, before any network call, and the later
            // steps send this string.
            string serializedState = Serializer.Write(ref inState, OutputOptions.None, Serializer.Format.Binary);
            yield return NewData_braneVan(serializedState, ioSuccess);
        }

        private IEnumerator NewData_braneVan(string inSerializedState, Ref<bool> ioSuccess)
        {
            if (m_braneVan.isLoggedIn)
            {
                using (var slot = new CallbackSlot(m_SaveRoutine))
                {
                    // StartNewGame must succeed before SaveGame is tried; a failure of either
                    // reports false.
                    m_braneVan.StartNewGame(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                    yield return slot.Wait();
                    if (slot.Success)
                    {
                        slot.Reset();
                        m_braneVan.SaveGame(inSerializedState, slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                        yield return slot.Wait();
                        ioSuccess.Value = slot.Success;
                    }
                    else
                    {
                        ioSuccess.Value = false;
                    }
                }
            }
            else
            {
                // With no braneVan login, nothing is sent and the save counts as successful.
                ioSuccess.Value = true;
            }
        }

        /// <summary>
        /// Same two-step pattern for m_Brainpop: NewGame, then Save with the same serialized state.
        /// It reports success when not logged in.
        /// </summary>
        private IEnumerator NewData_Brainpop(string inSerializedState, Ref<bool> ioSuccess)
        {
            if (m_Brainpop.isLoggedIn)
            {
                using (var slot = new CallbackSlot(m_SaveRoutine))
                {
                    m_Brainpop.NewGame(inSerializedState, slot.OnSuccess, slot.OnFailure);
                    yield return slot.Wait();
                    if (slot.Success)
                    {
                        slot.Reset();
                        m_Brainpop.Save(inSerializedState, slot.OnSuccess, slot.OnFailure);
                        yield return slot.Wait();
                        ioSuccess.Value = slot.Success;
                    }
                    else
                    {
                        ioSuccess.Value = false;
                    }
                }
            }
            else
            {
                ioSuccess.Value = true;
            }
        }

        /// <summary>
        /// Saves inState to braneVan on m_SaveRoutine and commits stats afterward when the user is
        /// confirmed.
        /// </summary>
        public IEnumerator SaveData(SaveState inState, Ref<bool> ioSuccess)
        {
            return m_SaveRoutine.Replace(this, SaveData_Root(inState, ioSuccess)).Wait();
        }

        private IEnumerator SaveData_Root(SaveState inState, Ref<bool> ioSuccess)
        {
            string serializedState = Serializer.Write(ref inState, OutputOptions.None, Serializer.Format.Binary);
            yield return SaveData_braneVan(serializedState, ioSuccess);
        }

        private IEnumerator SaveData_braneVan(string inSerializedState, Ref<bool> ioSuccess)
        {
            if (m_braneVan.isLoggedIn)
            {
                using (var slot = new CallbackSlot(m_SaveRoutine))
                {
                    // When the connector is not connected, a heartbeat acts as the reconnect. If
                    // it fails, the save ends with false before SaveGame is tried.
                    if (!m_braneVan.isConnected)
                    {
                        m_braneVan.Heartbeat(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                        yield return slot.Wait();

                        if (slot.Success)
                        {
                            ioSuccess.Value = true;
                        }
                        else
                        {
                            ioSuccess.Value = false;
                            yield break;
                        }

                        // Periodic heartbeats resume only if they were running before.
                        if (m_Heartbeating)
                        {
                            StartHeartbeat();
                        }

                        slot.Reset();
                    }

                    m_braneVan.SaveGame(inSerializedState, slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                    yield return slot.Wait();
                    if (slot.Success)
                    {
                        // Stats are committed only for a confirmed user, and then the commit
                        // result decides ioSuccess. For an unconfirmed user, success rests on
                        // SaveGame alone.
                        if (UserConfirmed)
                        {
                            slot.Reset();
                            m_braneVan.CommitStats(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                            yield return slot.Wait();
                            ioSuccess.Value = slot.Success;
                        }
                        else
                        {
                            ioSuccess.Value = true;
                        }
                    }
                    else
                    {
                        ioSuccess.Value = false;
                    }
                }
            }
            else
            {
                ioSuccess.Value = true;
            }
        }

        /// <summary>
        /// Chooses NewGame when m_Brainpop has no save yet and Save otherwise. ioSuccess is the
        /// result of whichever call ran.
        /// </summary>
        private IEnumerator SaveData_Brainpop(string inSerializedState, Ref<bool> ioSuccess)
        {
            if (m_Brainpop.isLoggedIn)
            {
                using (var slot = new CallbackSlot(m_SaveRoutine))
                {
                    if (!m_Brainpop.hasSave)
                    {
                        m_Brainpop.NewGame(inSerializedState, slot.OnSuccess, slot.OnFailure);
                        yield return slot.Wait();
                    }
                    else
                    {
                        m_Brainpop.Save(inSerializedState, slot.OnSuccess, slot.OnFailure);
                        yield return slot.Wait();
                    }
                    ioSuccess.Value = slot.Success;
                }
            }
            else
            {
                ioSuccess.Value = true;
            }
        }

        /// <summary>
        /// Loads the braneVan save into ioState on m_SaveRoutine. A loaded state comes with true. A
        /// null state with true means not logged in, no save, or unreadable data. A null state with
        /// false means a call failed. A failed reconnect heartbeat gives false and leaves ioState
        /// as passed in.
        /// </summary>
        public IEnumerator LoadData(Ref<SaveState> ioState, Ref<bool> ioSuccess)
        {
            return m_SaveRoutine.Replace(this, LoadData_Root(ioState, ioSuccess)).Wait();
        }

        private IEnumerator LoadData_Root(Ref<SaveState> ioState, Ref<bool> ioSuccess)
        {
            yield return LoadData_braneVan(ioState, ioSuccess);
        }

        private IEnumerator LoadData_braneVan(Ref<SaveState> ioState, Ref<bool> ioSuccess)
        {
            if (m_braneVan.isLoggedIn)
            {
                using (var slot = new CallbackSlot(m_SaveRoutine))
                {
                    if (!m_braneVan.isConnected)
                    {
                        m_braneVan.Heartbeat(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                        yield return slot.Wait();

                        if (slot.Success)
                        {
                            ioSuccess.Value = true;
                        }
                        else
                        {
                            ioSuccess.Value = false;
                            yield break;
                        }

                        if (m_Heartbeating)
                        {
                            StartHeartbeat();
                        }

                        slot.Reset();
                    }

                    // CheckForSaves sets hasSave. Only then is ResumeGame called, and after it
                    // succeeds loadedSaveData is deserialized.
                    m_braneVan.CheckForSaves(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                    yield return slot.Wait();
                    if (slot.Success)
                    {
                        ioSuccess.Value = true;
                        if (m_braneVan.hasSave)
                        {
                            slot.Reset();
                            m_braneVan.ResumeGame(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                            yield return slot.Wait();
                            if (slot.Success)
                            {
                                ioSuccess.Value = true;
                                // Read uses Format.Unknown, not the Binary format used when
                                // writing. A failed read nulls ioState and logs an error but
                                // leaves ioSuccess true, so the caller sees the same result as
                                // having no save.
                                if (!Serializer.Read(ref ioState.Value, m_braneVan.loadedSaveData, Serializer.Format.Unknown))
                                {
                                    ioState.Value = null;
                                    Debug.LogError("[WebManager] Errors encountered when loading save data from braneVan!");
                                }
                            }
                            else
                            {
                                ioState.Value = null;
                                ioSuccess.Value = false;
                            }
                        }
                        else
                        {
                            ioState.Value = null;
                        }
                    }
                    else
                    {
                        ioState.Value = null;
                        ioSuccess.Value = false;
                    }
                }
            }
            else
            {
                ioState.Value = null;
                ioSuccess.Value = true;
            }
        }

        /// <summary>
        /// Fetches saves from m_Brainpop with GetSaves and deserializes loadedSaveData when hasSave
        /// is set. It follows the same ioState and ioSuccess rules as the braneVan path.
        /// </summary>
        private IEnumerator LoadData_Brainpop(Ref<SaveState> ioState, Ref<bool> ioSuccess)
        {
            if (m_Brainpop.isLoggedIn)
            {
                using (var slot = new CallbackSlot(m_SaveRoutine))
                {
                    m_Brainpop.GetSaves(slot.OnSuccess, slot.OnFailure);
                    yield return slot.Wait();

                    if (slot.Success)
                    {
                        ioSuccess.Value = true;
                        if (m_Brainpop.hasSave)
                        {
                            if (!Serializer.Read(ref ioState.Value, m_Brainpop.loadedSaveData, Serializer.Format.Unknown))
                            {
                                ioState.Value = null;
                                Debug.LogError("[WebManager] Errors encountered when loading save data from Brainpop!");
                            }
                        }
                        else
                        {
                            ioState.Value = null;
                        }
                    }
                    else
                    {
                        ioState.Value = null;
                        ioSuccess.Value = false;
                    }
                }
            }
            else
            {
                ioState.Value = null;
                ioSuccess.Value = true;
            }
        }

        /// <summary>
        /// Finishes the current braneVan game with inScore on m_SaveRoutine.
        /// </summary>
        public IEnumerator CompleteData(float inScore, Ref<bool> ioSuccess)
        {
            return m_SaveRoutine.Replace(this, CompleteData_Root(inScore, ioSuccess)).Wait();
        }

        /// <summary>
        /// Runs exactly the same routine as CompleteData.
        /// </summary>
        public IEnumerator RetryCompleteData(float inScore, Ref<bool> ioSuccess)
        {
            return m_SaveRoutine.Replace(this, CompleteData_Root(inScore, ioSuccess)).Wait();
        }

        private IEnumerator CompleteData_Root(float inScore, Ref<bool> ioSuccess)
        {
            yield return CompleteData_braneVan(inScore, ioSuccess);
        }

        private IEnumerator CompleteData_braneVan(float inScore, Ref<bool> ioSuccess)
        {
            // Heartbeating is stopped before any check, so it stays off even when the user is
            // logged out or there is nothing to complete.
            CancelHeartbeat();

            if (m_braneVan.isLoggedIn)
            {
                // Without loaded save data there is no game to complete, so this reports success
                // without contacting the service.
                if (!m_braneVan.hasLoadedSaveData)
                {
                    ioSuccess.Value = true;
                    Debug.LogFormat("[WebManager] braneVan CompleteData skipped - no save data to complete");
                    yield break;
                }

                using (var slot = new CallbackSlot(m_SaveRoutine))
                {
                    if (!m_braneVan.isConnected)
                    {
                        m_braneVan.Heartbeat(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                        yield return slot.Wait();

                        if (!slot.Success)
                        {
                            ioSuccess.Value = false;
                            yield break;
                        }

                        slot.Reset();
                    }

                    // Stats are committed first, and CompleteGame is called only after a
                    // successful commit. ioSuccess ends as the result of the last call made.
                    m_braneVan.CommitStats(slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                    yield return slot.Wait();
                    ioSuccess.Value = slot.Success;

                    if (ioSuccess.Value)
                    {
                        slot.Reset();
                        m_braneVan.CompleteGame(inScore, slot.OnSuccessBraneVan, slot.OnFailureBraneVan);
                        yield return slot.Wait();
                        ioSuccess.Value = slot.Success;
                    }

                    // slot.Success holds the result of the last call, either the commit or
                    // CompleteGame, so it matches ioSuccess.
                    if (slot.Success)
                    {
                        Debug.LogFormat("[WebManager] braneVan CompleteData succeeded");
                    }
                    else
                    {
                        Debug.LogError("[WebManager] braneVan CompleteData failed!");
                    }
                }
            }
            else
            {
                ioSuccess.Value = true;
            }
        }

        /// <summary>
        /// Clears m_Brainpop's save by starting a new game; having no save to clear counts as
        /// success.
        /// </summary>
        private IEnumerator CompleteData_Brainpop(float inScore, Ref<bool> ioSuccess)
        {
            if (m_Brainpop.isLoggedIn)
            {
                if (!m_Brainpop.hasSave)
                {
                    ioSuccess.Value = true;
                    Debug.LogFormat("[WebManager] Brainpop CompleteData skipped - no save data to clear");
                    yield break;
                }

                using (var slot = new CallbackSlot(m_SaveRoutine))
                {
                    // Passing null data makes this NewGame the clearing step rather than a save.
                    m_Brainpop.NewGame(null, slot.OnSuccess, slot.OnFailure);
                    yield return slot.Wait();
                    ioSuccess.Value = slot.Success;

                    if (slot.Success)
                    {
                        Debug.LogFormat("[WebManager] Brainpop CompleteData succeeded");
                    }
                    else
                    {
                        Debug.LogError("[WebManager] Brainpop CompleteData failed!");
                    }
                }
            }
            else
            {
                ioSuccess.Value = true;
            }
        }

        /// <summary>
        /// Turns callback-style connector calls into a paused routine. The call receives this
        /// slot's On* methods, and Wait pauses the routine while the result is Unfinished. The
        /// callback then records Success or Failure and resumes the routine. One slot can serve
        /// several calls in sequence if Reset runs between them.
        /// </summary>
        private class CallbackSlot : System.IDisposable
        {
            public enum CallbackResult
            {
                Unfinished,
                Success,
                Failure
            }

            private CallbackResult m_Result;
            private Routine m_Routine;
            private braneVanConnector.CallResult m_braneVanResult;

            /// <summary>
            /// Keeps the routine handle passed in; that routine is what Wait pauses and the
            /// callbacks resume.
            /// </summary>
            public CallbackSlot(Routine inRoutine)
            {
                m_Routine = inRoutine;
                m_Result = CallbackResult.Unfinished;
            }

            public CallbackResult Status { get { return m_Result; } }
            public bool Success { get { return m_Result == CallbackResult.Success; } }
            public braneVanConnector.CallResult braneVanResult { get { return m_braneVanResult; } }

            /// <summary>
            /// Returns the slot to Unfinished and sets the braneVan result to Success, so an
            /// earlier code such as Error_UnverifiedUser is not read after the next call.
            /// </summary>
            public void Reset()
            {
                m_Result = CallbackResult.Unfinished;
                m_braneVanResult = braneVanConnector.CallResult.Success;
            }

            /// <summary>
            /// Not an iterator: it pauses at once and returns null, so the caller's yield waits one
            /// step, and no further steps run until a callback resumes the routine. If the callback
            /// already fired during the connector call, the result is no longer Unfinished and
            /// nothing is paused.
            /// </summary>
            public IEnumerator Wait()
            {
                if (m_Result == CallbackResult.Unfinished)
                    m_Routine.Pause();
                return null;
            }

            public void OnSuccess()
            {
                m_Result = CallbackResult.Success;
                m_Routine.Resume();
            }

            /// <summary>
            /// The braneVan variants also keep the CallResult, on success as well as on failure,
            /// for callers that check Error_UnverifiedUser.
            /// </summary>
            public void OnSuccessBraneVan(braneVanConnector.CallResult inResult)
            {
                m_Result = CallbackResult.Success;
                m_braneVanResult = inResult;
                m_Routine.Resume();
            }

            public void OnFailure()
            {
                m_Result = CallbackResult.Failure;
                m_Routine.Resume();
            }

            public void OnFailureBraneVan(braneVanConnector.CallResult inResult)
            {
                m_Result = CallbackResult.Failure;
                m_braneVanResult = inResult;
                m_Routine.Resume();
            }

            /// <summary>
            /// Points the slot at Routine.Null, so callbacks arriving after the using block no
            /// longer target the routine that owned it.
            /// </summary>
            public void Dispose()
            {
                m_Routine = Routine.Null;
            }
        }

        #endregion // Data Saving

        #region Heartbeating

        /// <summary>
        /// True from a StartHeartbeat made while logged in until CancelHeartbeat. Reconnect, save
        /// and load check it to restart heartbeats after a successful heartbeat call.
        /// </summary>
        private bool m_Heartbeating = false;

        /// <summary>
        /// Does nothing, and leaves m_Heartbeating unchanged, when braneVan is not logged in.
        /// </summary>
        public void StartHeartbeat()
        {
            if (m_braneVan.isLoggedIn)
            {
                m_braneVan.StartHeartbeat();
                m_Heartbeating = true;
            }
        }

        /// <summary>
        /// Stops heartbeats and clears the flag whether or not heartbeats were started.
        /// </summary>
        public void CancelHeartbeat()
        {
            m_braneVan.StopHeartbeat();
            m_Heartbeating = false;
        }

        #endregion // Heartbeating
    }
}
