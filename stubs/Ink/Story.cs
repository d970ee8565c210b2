// Stand-in for the ink narrative runtime (Ink.Runtime): a Story that plays the story's ink text
// directly, in a plain subset of the language: knots (=== name ===), lines of text with # tags and
// {variable} values, one level of choices (* once-only, + sticky, [bracketed] choice-only text),
// gathers (-), diverts (-> knot, -> END, -> DONE), VAR declarations, ~ assignments and ~ calls of
// functions that the game binds. // comments are skipped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Ink.Runtime
{
	public class StoryException : Exception
	{
		public StoryException(string message)
			: base(message)
		{
		}
	}

	public class Choice
	{
		public string text;
		public int index;
		internal int statement;
	}

	/// <summary>
	/// The story's variables by name: VAR declarations, ~ assignments and the game's own sets.
	/// </summary>
	public class VariablesState
	{
		private readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public object this[string variableName]
		{
			get
			{
				object value;
				return values.TryGetValue(variableName, out value) ? value : null;
			}
			set { values[variableName] = value; }
		}

		public bool Contains(string variableName)
		{
			return values.ContainsKey(variableName);
		}
	}

	public class Story
	{
		private enum Kind { Text, Choice, Gather, Divert, Call, Assign, Knot }

		private class Statement
		{
			public Kind kind;
			public string text;
			public string output;
			public string target;
			public bool sticky;
			public List<string> tags = new List<string>();
		}

		private static readonly Regex CallPattern = new Regex(@"^(\w+)\s*\((.*)\)$");

		private readonly List<Statement> statements = new List<Statement>();
		private readonly Dictionary<string, int> knots = new Dictionary<string, int>();
		private readonly Dictionary<string, Func<object[], object>> externals = new Dictionary<string, Func<object[], object>>();
		private readonly HashSet<int> chosen = new HashSet<int>();
		private int pc;
		private bool resolved;
		private List<Choice> choices = new List<Choice>();
		private bool inChoiceBody;
		private Statement pendingLine;

		public VariablesState variablesState { get; private set; }
		public List<Choice> currentChoices
		{
			get
			{
				Resolve();
				return choices;
			}
		}

		public List<string> currentTags { get; private set; }
		public string currentText { get; private set; }

		public bool canContinue
		{
			get
			{
				Resolve();
				return pendingLine != null;
			}
		}

		public Story(string inkText)
		{
			if (inkText == null)
			{
				throw new ArgumentNullException("inkText");
			}
			variablesState = new VariablesState();
			currentTags = new List<string>();
			Parse(inkText);
		}

		/// <summary>
		/// Runs the story to the end of its next line and returns the line with a line break.
		/// </summary>
		public string Continue()
		{
			Resolve();
			if (pendingLine == null)
			{
				throw new StoryException("Can't continue: the story is at a choice or at its end");
			}
			Statement line = pendingLine;
			currentText = Interpolate(line.text) + "\n";
			currentTags = new List<string>(line.tags);
			pendingLine = null;
			resolved = false;
			return currentText;
		}

		/// <summary>
		/// Takes a choice: its text outside brackets becomes the next line, then its lines run up to
		/// the next choice of its block, and the story goes on after the block's gather.
		/// </summary>
		public void ChooseChoiceIndex(int choiceIdx)
		{
			if (choiceIdx < 0 || choiceIdx >= currentChoices.Count)
			{
				throw new StoryException("Choice index out of range: " + choiceIdx);
			}
			int index = currentChoices[choiceIdx].statement;
			Statement choice = statements[index];
			if (!choice.sticky)
			{
				chosen.Add(index);
			}
			choices = new List<Choice>();
			pc = index + 1;
			inChoiceBody = true;
			if (choice.target != null)
			{
				Divert(choice.target);
			}
			if (choice.output.Length > 0)
			{
				pendingLine = new Statement { kind = Kind.Text, text = choice.output, tags = choice.tags };
			}
			resolved = pendingLine != null;
		}

		public void BindExternalFunctionGeneral(string funcName, Func<object[], object> func)
		{
			externals[funcName] = func;
		}

		public void BindExternalFunction(string funcName, Action func)
		{
			BindExternalFunctionGeneral(funcName, args => { func(); return null; });
		}

		public void BindExternalFunction<T>(string funcName, Action<T> func)
		{
			BindExternalFunctionGeneral(funcName, args => { func(Arg<T>(args, 0)); return null; });
		}

		public void BindExternalFunction<T1, T2>(string funcName, Action<T1, T2> func)
		{
			BindExternalFunctionGeneral(funcName, args => { func(Arg<T1>(args, 0), Arg<T2>(args, 1)); return null; });
		}

		public void UnbindExternalFunction(string funcName)
		{
			externals.Remove(funcName);
		}

		private static T Arg<T>(object[] args, int index)
		{
			if (index >= args.Length)
			{
				throw new StoryException("Too few arguments for the bound function");
			}
			return (T)Convert.ChangeType(args[index], typeof(T), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The story runs on only when it is next read, so that functions are called after the game
		/// has shown the lines before them (and, at the start, after it has bound them).
		/// </summary>
		private void Resolve()
		{
			if (!resolved)
			{
				resolved = true;
				Advance();
			}
		}

		/// <summary>
		/// Runs from pc until a line of text, a set of choices or the end.
		/// </summary>
		private void Advance()
		{
			pendingLine = null;
			while (pc < statements.Count)
			{
				Statement statement = statements[pc];
				switch (statement.kind)
				{
					case Kind.Knot:
						pc = statements.Count;
						return;
					case Kind.Text:
						pc++;
						pendingLine = statement;
						return;
					case Kind.Choice:
						if (inChoiceBody)
						{
							// The chosen choice's lines end at its next sibling: skip to the gather.
							while (pc < statements.Count && statements[pc].kind != Kind.Gather && statements[pc].kind != Kind.Knot)
							{
								pc++;
							}
							inChoiceBody = false;
							break;
						}
						CollectChoices();
						if (choices.Count > 0)
						{
							return;
						}
						break;
					case Kind.Gather:
						pc++;
						inChoiceBody = false;
						if (statement.text.Length > 0)
						{
							pendingLine = statement;
							return;
						}
						break;
					case Kind.Divert:
						pc++;
						Divert(statement.target);
						break;
					case Kind.Call:
						pc++;
						Call(statement.text);
						break;
					case Kind.Assign:
						pc++;
						variablesState[statement.target] = Evaluate(statement.text);
						break;
				}
			}
		}

		/// <summary>
		/// Lists the choices of the block at pc that can still be taken, and moves pc to the block's
		/// gather so that a block with none left falls through.
		/// </summary>
		private void CollectChoices()
		{
			choices = new List<Choice>();
			while (pc < statements.Count && statements[pc].kind != Kind.Gather && statements[pc].kind != Kind.Knot)
			{
				Statement statement = statements[pc];
				if (statement.kind == Kind.Choice && !chosen.Contains(pc))
				{
					choices.Add(new Choice { text = Interpolate(statement.text), index = choices.Count, statement = pc });
				}
				pc++;
			}
		}

		private void Divert(string target)
		{
			inChoiceBody = false;
			if (target == "END" || target == "DONE")
			{
				pc = statements.Count;
				return;
			}
			int knot;
			if (!knots.TryGetValue(target, out knot))
			{
				throw new StoryException("Divert target not found: " + target);
			}
			pc = knot + 1;
		}

		private void Call(string call)
		{
			Match match = CallPattern.Match(call);
			if (!match.Success)
			{
				throw new StoryException("Not a function call: " + call);
			}
			Func<object[], object> func;
			if (!externals.TryGetValue(match.Groups[1].Value, out func))
			{
				throw new StoryException("Missing function binding for external '" + match.Groups[1].Value + "'");
			}
			List<object> args = new List<object>();
			foreach (string arg in match.Groups[2].Value.Split(','))
			{
				if (arg.Trim().Length > 0)
				{
					args.Add(Evaluate(arg));
				}
			}
			func(args.ToArray());
		}

		/// <summary>
		/// A literal (number, true/false, "text") or a variable name.
		/// </summary>
		private object Evaluate(string expression)
		{
			string text = expression.Trim();
			int intValue;
			float floatValue;
			if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
			{
				return text.Substring(1, text.Length - 2);
			}
			if (text == "true" || text == "false")
			{
				return text == "true";
			}
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
			{
				return intValue;
			}
			if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
			{
				return floatValue;
			}
			if (variablesState.Contains(text))
			{
				return variablesState[text];
			}
			throw new StoryException("Unknown value: " + text);
		}

		private string Interpolate(string text)
		{
			return Regex.Replace(text, @"\{(\w+)\}", m => Convert.ToString(variablesState[m.Groups[1].Value], CultureInfo.InvariantCulture));
		}

		private void Parse(string inkText)
		{
			List<string> heldTags = new List<string>();
			foreach (string rawLine in inkText.Replace("\r", string.Empty).Split('\n'))
			{
				int comment = rawLine.IndexOf("//", StringComparison.Ordinal);
				string line = (comment >= 0 ? rawLine.Substring(0, comment) : rawLine).Trim();
				if (line.Length == 0)
				{
					continue;
				}
				if (line.StartsWith("==", StringComparison.Ordinal))
				{
					knots[line.Trim('=', ' ')] = statements.Count;
					statements.Add(new Statement { kind = Kind.Knot });
					continue;
				}
				if (line.StartsWith("VAR ", StringComparison.Ordinal) || line.StartsWith("~", StringComparison.Ordinal))
				{
					string body = line.Substring(line[0] == '~' ? 1 : 4).Trim();
					int equals = body.IndexOf('=');
					if (equals > 0 && !CallPattern.IsMatch(body))
					{
						string name = body.Substring(0, equals).Trim();
						if (line[0] == 'V')
						{
							variablesState[name] = Evaluate(body.Substring(equals + 1));
						}
						else
						{
							statements.Add(new Statement { kind = Kind.Assign, target = name, text = body.Substring(equals + 1) });
						}
					}
					else
					{
						statements.Add(new Statement { kind = Kind.Call, text = body });
					}
					continue;
				}
				if (line[0] == '#')
				{
					heldTags.AddRange(SplitTags(ref line));
					continue;
				}
				Statement statement = new Statement { kind = Kind.Text };
				if (line[0] == '*' || line[0] == '+')
				{
					statement.kind = Kind.Choice;
					statement.sticky = line[0] == '+';
					line = line.Substring(1).Trim();
				}
				else if (line[0] == '-' && !line.StartsWith("->", StringComparison.Ordinal))
				{
					statement.kind = Kind.Gather;
					line = line.Substring(1).Trim();
				}
				statement.tags.AddRange(heldTags);
				heldTags.Clear();
				statement.tags.AddRange(SplitTags(ref line));
				int arrow = line.IndexOf("->", StringComparison.Ordinal);
				string target = arrow >= 0 ? line.Substring(arrow + 2).Trim() : null;
				line = arrow >= 0 ? line.Substring(0, arrow).Trim() : line;
				if (statement.kind == Kind.Choice)
				{
					int open = line.IndexOf('[');
					int close = line.IndexOf(']');
					statement.target = target;
					statement.text = open >= 0 && close > open ? Join(line.Substring(0, open), line.Substring(open + 1, close - open - 1)) : line;
					statement.output = open >= 0 && close > open ? Join(line.Substring(0, open), line.Substring(close + 1)) : line;
					statements.Add(statement);
					continue;
				}
				if (line.Length > 0 || statement.kind == Kind.Gather)
				{
					statement.text = line;
					statements.Add(statement);
				}
				if (target != null)
				{
					statements.Add(new Statement { kind = Kind.Divert, target = target });
				}
			}
		}

		private static string Join(string first, string second)
		{
			return Regex.Replace(first + second, @"\s+", " ").Trim();
		}

		private static List<string> SplitTags(ref string line)
		{
			List<string> tags = new List<string>();
			int hash = line.IndexOf('#');
			if (hash < 0)
			{
				return tags;
			}
			foreach (string tag in line.Substring(hash + 1).Split('#'))
			{
				if (tag.Trim().Length > 0)
				{
					tags.Add(tag.Trim());
				}
			}
			line = line.Substring(0, hash).Trim();
			return tags;
		}
	}
}
