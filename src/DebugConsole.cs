/*
 * Console variables and commands register themselves with DebugConsole by name as they are
 * constructed, and Execute splits a typed line into words and looks up the first one. A command
 * gets the whole line and the words; a variable is set from the second word, if there is one, and
 * then printed. Log keeps every output line in Output and also passes it to Debug.Log.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum VarFlag
{
	None,
	Public
}

public class ConsoleVariable
{
	public string Name { get; private set; }
	public int Integer { get; set; }
	public VarFlag Flags { get; private set; }

	public ConsoleVariable(string name, int defaultValue, VarFlag flags = VarFlag.None)
	{
		Name = name;
		Integer = defaultValue;
		Flags = flags;
		DebugConsole.Register(this);
	}
}

public class ConsoleCommand
{
	/// <summary>
	/// args holds the typed words, the command's name at [0].
	/// </summary>
	public delegate void Handler(string command, string[] args);

	public string Name { get; private set; }
	public string Help { get; private set; }
	public Handler Function { get; private set; }
	public DebugConsole.CommandFlag Flags { get; private set; }

	public ConsoleCommand(string name, string help, Handler function, DebugConsole.CommandFlag flags)
	{
		Name = name;
		Help = help;
		Function = function;
		Flags = flags;
		DebugConsole.Register(this);
	}

	public void LogToConsole(string text)
	{
		DebugConsole.Log(text);
	}
}

/// <summary>
/// Runs a typed line: a command's handler, or "name value" to set a variable.
/// </summary>
public class DebugConsole
{
	public enum CommandFlag
	{
		None,
		Public
	}

	private static Dictionary<string, ConsoleCommand> s_commands = new Dictionary<string, ConsoleCommand>();
	private static Dictionary<string, ConsoleVariable> s_variables = new Dictionary<string, ConsoleVariable>();
	private static List<string> s_output = new List<string>();

	public static List<string> Output
	{
		get { return s_output; }
	}

	public static void Register(ConsoleCommand command)
	{
		// A later registration under the same name replaces the earlier one.
		s_commands[command.Name] = command;
	}

	public static void Register(ConsoleVariable variable)
	{
		s_variables[variable.Name] = variable;
	}

	public static void Log(string text)
	{
		s_output.Add(text);
		Debug.Log(text);
	}

	public static void Execute(string line)
	{
		// Spaces and tabs both separate words, and runs of them give no empty words, so a blank
		// line has no words and does nothing.
		string[] args = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (args.Length == 0)
		{
			return;
		}

		ConsoleCommand command;
		ConsoleVariable variable;
		// Commands are looked up first, so a variable that shares a command's name can't be set
		// from a typed line.
		if (s_commands.TryGetValue(args[0], out command))
		{
			command.Function(line, args);
		}
		else if (s_variables.TryGetValue(args[0], out variable))
		{
			if (args.Length > 1)
			{
				// A second word that isn't an integer leaves the value unchanged; e.g. "speed abc"
				// keeps speed as it was and prints its current value.
				variable.Integer = StringUtils.StringToInteger(args[1], variable.Integer);
			}
			Log(variable.Name + " = " + variable.Integer);
		}
		else
		{
			Log("Unknown command: " + args[0]);
		}
	}
}

public class StringUtils
{
	public static int StringToInteger(string text, int fallback)
	{
		int value;
		// The fallback is returned whenever parsing fails, including for an empty or out-of-range
		// word.
		return int.TryParse(text, out value) ? value : fallback;
	}
}
