// Stand-in for Wenzil.Console: the console window. OnSubmit splits a line into command + arguments,
// runs it through ConsoleCommandsDatabase and appends the answer to the output (also logged).
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Wenzil.Console
{
	public class ConsoleUI : MonoBehaviour
	{
		private readonly StringBuilder _output = new StringBuilder();

		public bool isConsoleOpen
		{
			get { return gameObject.activeSelf; }
		}

		public string output
		{
			get { return _output.ToString(); }
		}

		public void OpenConsole()
		{
			SetOpen(true);
		}

		public void CloseConsole()
		{
			SetOpen(false);
		}

		public void ToggleConsole()
		{
			SetOpen(!isConsoleOpen);
		}

		private void SetOpen(bool open)
		{
			gameObject.SetActive(open);
		}

		public void OnSubmit(string input)
		{
			string[] parts = Split(input);
			if (parts.Length == 0)
				return;
			string[] args = new string[parts.Length - 1];
			Array.Copy(parts, 1, args, 0, args.Length);
			string answer;
			try
			{
				answer = ConsoleCommandsDatabase.ExecuteCommand(parts[0], args);
			}
			catch (Exception e)
			{
				answer = string.Format("{0} failed: {1}", parts[0], e.Message);
			}
			AppendLine("> " + input);
			if (!string.IsNullOrEmpty(answer))
				AppendLine(answer);
		}

		private void AppendLine(string line)
		{
			_output.AppendLine(line);
			Debug.Log("[Console] " + line);
		}

		// Words separated by spaces; double quotes keep spaces inside one argument.
		private static string[] Split(string input)
		{
			List<string> parts = new List<string>();
			if (input == null)
				return parts.ToArray();
			StringBuilder cur = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char c in input)
			{
				if (c == '"') { quoted = !quoted; any = true; }
				else if (char.IsWhiteSpace(c) && !quoted)
				{
					if (any) parts.Add(cur.ToString());
					cur.Length = 0;
					any = false;
				}
				else { cur.Append(c); any = true; }
			}
			if (any) parts.Add(cur.ToString());
			return parts.ToArray();
		}
	}
}
