/*
 * Reads a typed console line, expands aliases, splits it into a command name and arguments, and
 * runs the matching Command. Pressing Enter in the input field and clicking the submit button both
 * reach OnSubmitCommand, which acts only while this component is open and clears the field
 * afterwards. GetCommand fills the reused m_CachedArgs list, so the argument list handed to
 * Execute is refilled on the next submission.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Pelnono.Debugging.Internal
{
    public sealed class CommandComponent : ConsoleComponent
    {
        [SerializeField] private InputField m_InputField = null;
        [SerializeField] private Button m_SubmitButton = null;

        /// <summary>
        /// Splits on spaces followed by an even number of quote marks up to the end of the text,
        /// which means spaces outside quotes: alias fr "framerate 60" gives alias, fr and
        /// "framerate 60". GetCommand then strips the quote marks.
        /// </summary>
        private static readonly Regex SPLIT_REGEX = new Regex(" (?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)");
        private List<string> m_CachedArgs;
        /// <summary>
        /// Alias words already expanded while parsing the current line. ExecuteCommand clears the
        /// set before each parse.
        /// </summary>
        private readonly HashSet<string> m_ResolvedAliases = new HashSet<string>();

        public override void Initialize(DebugConsole inConsole)
        {
            base.Initialize(inConsole);
            m_InputField.onEndEdit.AddListener(OnEndEdit);
            m_SubmitButton.onClick.AddListener(OnSubmitCommand);
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
        }

        protected override void OnOpen()
        {
            base.OnOpen();
        }

        protected override void OnClose()
        {
            base.OnClose();
        }

        private void OnSubmitCommand()
        {
            if (!IsOpen)
                return;

            ExecuteCommand();
            m_InputField.text = string.Empty;
        }

        private void ExecuteCommand()
        {
            Debug.Log("> " + m_InputField.text);
            m_ResolvedAliases.Clear();
            string commandName = GetCommand(m_InputField.text, ref m_CachedArgs);
            if (commandName != null)
            {
                // A null lookup result is reported as a missing command rather than executed.
                Command command = Command.GetCommand(commandName);
                if (command != null)
                    command.Execute(m_CachedArgs);
                else
                    Debug.LogWarning("[Command] Command with alias " + commandName + " does not exist.");
            }
        }

        private void OnEndEdit(string inFinal)
        {
            // onEndEdit also fires when focus leaves the field, so only a Return press submits.
            // StartCoroutine runs the iterator up to its first yield at once, so the submit
            // happens within this call.
            if (Input.GetKeyDown(KeyCode.Return))
                StartCoroutine(ExecuteCoroutine());
        }
        
        private IEnumerator ExecuteCoroutine()
        {
            OnSubmitCommand();
            yield break;
        }

        private string GetCommand(string inText, ref List<string> ioArgs)
        {
            if (ioArgs == null)
                ioArgs = new List<string>();
            else
                ioArgs.Clear();

            if (string.IsNullOrEmpty(inText))
                return null;

            string[] split = SPLIT_REGEX.Split(inText);
            if (split.Length < 1)
                return null;

            string command = split[0].Replace("\"", string.Empty);
            // Expands each alias word at most once per line. With fr mapped to framerate 60, the
            // line "fr" is rebuilt as "framerate 60" plus any remaining parts and parsed again. If
            // aliases form a loop, the repeated word fails Add and is returned as the command
            // name, which ends the recursion.
            if (m_ResolvedAliases.Add(command) && DefaultCommands.GetAlias(command, out var actualCommand))
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(actualCommand);
                for (int i = 1; i < split.Length; ++i)
                    builder.Append(" ").Append(split[i]);
                
                return GetCommand(builder.ToString(), ref ioArgs);
            }

            for (int i = 1; i < split.Length; ++i)
                ioArgs.Add(split[i].Replace("\"", string.Empty));

            return command;
        }
    }
}
