// Stand-in for Yarn Spinner's Unity runtime (Yarn.Unity.DialogueRunner): runs the game's .yarn
// dialogue source with only the syntax it uses (nodes of "title:", "---", body lines, "===";
// <<jump Node>>; other <<command args>> go to the handlers added for them). Each line is printed,
// one a frame, as the line view would show it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Yarn.Unity
{
    public class DialogueRunner : MonoBehaviour
    {
        /// <summary>The .yarn source; in Unity, the YarnProject asset.</summary>
        [SerializeField] private string yarnScript;
        private readonly Dictionary<string, Delegate> commands = new Dictionary<string, Delegate>();
        public bool IsDialogueRunning { get; private set; }

        public void AddCommandHandler<T1>(string commandName, System.Action<T1> handler) => commands[commandName] = handler;
        public void AddCommandHandler<T1, T2>(string commandName, System.Action<T1, T2> handler) => commands[commandName] = handler;

        public void StartDialogue(string startNode)
        {
            IsDialogueRunning = true;
            StartCoroutine(Run(startNode));
        }

        private IEnumerator Run(string node)
        {
            var nodes = Parse(yarnScript);
            var lines = new Queue<string>(nodes[node]);
            while (lines.Count > 0)
            {
                var line = lines.Dequeue();
                if (!line.StartsWith("<<"))
                {
                    Debug.Log(line);
                    yield return null;
                    continue;
                }
                var words = line.Trim('<', '>').Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words[0] == "jump")
                {
                    lines = new Queue<string>(nodes[words[1]]);
                    continue;
                }
                var handler = commands[words[0]];
                var parameters = handler.Method.GetParameters();
                handler.DynamicInvoke(words.Skip(1).Select((word, i) =>
                    Convert.ChangeType(word, parameters[i].ParameterType, CultureInfo.InvariantCulture)).ToArray());
            }
            IsDialogueRunning = false;
        }

        private static Dictionary<string, List<string>> Parse(string source)
        {
            var nodes = new Dictionary<string, List<string>>();
            string title = null;
            List<string> body = null;
            foreach (var line in source.Split('\n').Select(l => l.Trim()))
            {
                if (body == null && line.StartsWith("title:")) title = line.Substring("title:".Length).Trim();
                else if (body == null && line == "---") nodes[title] = body = new List<string>();
                else if (line == "===") body = null;
                else if (body != null && line.Length > 0) body.Add(line);
            }
            return nodes;
        }
    }
}
