// Stand-in for Wenzil.Console: the registry of console commands (names match case-insensitively).
using System;
using System.Collections.Generic;
using System.Text;

namespace Wenzil.Console
{
	public delegate string ConsoleCommandCallback(params string[] args);

	public struct ConsoleCommand
	{
		public string name;
		public string description;
		public string usage;
		public ConsoleCommandCallback callback;

		public ConsoleCommand(string name, string description, string usage, ConsoleCommandCallback callback)
		{
			this.name = name;
			this.description = description;
			this.usage = usage;
			this.callback = callback;
		}
	}

	public static class ConsoleCommandsDatabase
	{
		private static readonly Dictionary<string, ConsoleCommand> _database =
			new Dictionary<string, ConsoleCommand>(StringComparer.OrdinalIgnoreCase);

		static ConsoleCommandsDatabase()
		{
			RegisterCommand("HELP", Help, "List the commands, or describe one", "HELP [command]");
		}

		public static IEnumerable<ConsoleCommand> commands
		{
			get { return _database.Values; }
		}

		// A second registration under the same name replaces the first.
		public static void RegisterCommand(string command, ConsoleCommandCallback callback, string description, string usage)
		{
			_database[command] = new ConsoleCommand(command, description, usage, callback);
		}

		public static bool TryGetCommand(string command, out ConsoleCommand result)
		{
			return _database.TryGetValue(command, out result);
		}

		public static ConsoleCommand GetCommand(string command)
		{
			ConsoleCommand result;
			if (!TryGetCommand(command, out result))
				throw new KeyNotFoundException("Command " + command + " not found");
			return result;
		}

		public static string ExecuteCommand(string command, params string[] args)
		{
			ConsoleCommand result;
			if (!TryGetCommand(command, out result))
				return "Command " + command + " not found. Type HELP for the list of commands.";
			return result.callback(args);
		}

		private static string Help(params string[] args)
		{
			StringBuilder sb = new StringBuilder();
			if (args.Length > 0)
			{
				ConsoleCommand c;
				if (!TryGetCommand(args[0], out c))
					return "Command " + args[0] + " not found";
				return string.Format("{0}: {1}\nUsage: {2}", c.name, c.description, c.usage);
			}
			List<string> names = new List<string>(_database.Keys);
			names.Sort(StringComparer.OrdinalIgnoreCase);
			foreach (string name in names)
				sb.AppendFormat("{0}: {1}\n", name, _database[name].description);
			return sb.ToString().TrimEnd('\n');
		}
	}
}
