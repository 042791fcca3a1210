// The host example: does Unity's part and no more. It builds the scene, then reads commands from
// standard input (call, click, touch, wait, pause, show; see README.md) and runs one frame after each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Runs the scene from text commands: Main reads each line, skips blank lines and lines starting
/// with "#", and passes the rest to Execute, which chooses what to do by the first word.
/// </summary>
public static class HostExample
{
	public static void Main()
	{
		// The game's first use of Adunion4Unity, and the engine services that the scene holds at start.
		_ = GameEngineGameCenter.Instance;
		_ = GameEngineInAppPurchase.Instance;
		Adunion4Unity.Instance.CloseBanner();
		Scene.Build();
		Host.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
			Host.Print("> " + line.Trim());
			// An error stops only its own line, and reading goes on. A method called by reflection
			// throws a TargetInvocationException that wraps the real exception, so the inner
			// message is printed.
			try { Execute(line); }
			catch (Exception e) { Host.Print("error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message); }
		}
	}

	public static void Execute(string line)
	{
		// Splits the line into words: a double-quoted run becomes one word without its quotes,
		// spaces included, and anything else splits at whitespace. For example, call X M "a b" 3
		// gives call, X, M, a b and 3. A missing word throws when it is indexed.
		List<string> words = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
		switch (words[0])
		{
			case "call":
				Call(words[1], words[2], words.Skip(3).ToArray());
				break;
			case "click":
				GameObject target = GameObject.Find(words[1]);
				if (target == null) throw new Exception("no active object " + words[1]);
				// Sends a submit event, not a pointer click, to the named object. GameObject.Find
				// finds only active objects, so a hidden button counts as missing.
				ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
				break;
			case "touch":
				Host.Touch(Number(words[1]), Number(words[2]));
				break;
			case "wait":
				Host.Run(Number(words[1]));
				// Returns early, so the frame that follows every other command is not run after a
				// wait.
				return;
			case "pause":
				Host.Pause();
				break;
			case "show":
				Show();
				break;
			default:
				throw new Exception("unknown command " + words[0]);
		}
		Host.Frame();
	}

	/// <summary>
	/// Parses with the invariant culture, so "0.5" reads the same in every locale. Bad input
	/// throws.
	/// </summary>
	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	/// <summary>Calls public METHOD on a GameObject's first component that has it, or on a class (static, or its Instance).</summary>
	static void Call(string targetName, string methodName, string[] args)
	{
		const BindingFlags any = BindingFlags.Public | BindingFlags.FlattenHierarchy;
		object target = null;
		Type type = null;
		GameObject go = GameObject.Find(targetName);
		if (go != null)
		{
			// Takes the first component that has any public instance method of that name, whatever
			// its parameters. If no overload then fits the arguments, the call fails and no other
			// component is tried.
			target = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethods(any | BindingFlags.Instance).Any(m => m.Name == methodName));
			type = target?.GetType();
		}
		if (type == null)
		{
			type = new[] { typeof(Adunion4Unity).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
				.FirstOrDefault(t => t.Name == targetName && (t.Assembly == typeof(Adunion4Unity).Assembly || t.Namespace == "UnityEngine"));
			if (type == null) throw new Exception("no object or class " + targetName);
			// If the class has no static method of that name, its static Instance property becomes
			// the target. Without such a property the target stays null, so only static methods
			// are searched.
			if (!type.GetMethods(any | BindingFlags.Static).Any(m => m.Name == methodName))
				target = type.GetProperty("Instance", any | BindingFlags.Static)?.GetValue(null);
		}
		BindingFlags kind = any | (target != null ? BindingFlags.Instance : BindingFlags.Static);
		// Tries the overloads with as many parameters as there are words, those with the fewest
		// string parameters first. With M(int) and M(string), the word "5" calls M(int).
		foreach (MethodInfo method in type.GetMethods(kind).Where(m => m.Name == methodName && m.GetParameters().Length == args.Length)
			.OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string))))
		{
			object[] values = new object[args.Length];
			// Each argument must convert to its parameter's type, or the next overload is tried.
			// All stops at the first failure.
			if (!method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType, out values[i])).All(ok => ok)) continue;
			object result = method.Invoke(target, values);
			if (method.ReturnType != typeof(void)) Host.Print("=> " + Format(result));
			return;
		}
		throw new Exception("no method " + methodName + " of " + targetName + " takes those arguments");
	}

	static bool Convert(string word, Type type, out object value)
	{
		value = null;
		CultureInfo c = CultureInfo.InvariantCulture;
		if (type == typeof(int) && int.TryParse(word, NumberStyles.Integer, c, out int i)) value = i;
		else if (type == typeof(long) && long.TryParse(word, NumberStyles.Integer, c, out long l)) value = l;
		else if (type == typeof(float) && float.TryParse(word, NumberStyles.Float, c, out float f)) value = f;
		else if (type == typeof(bool) && bool.TryParse(word, out bool b)) value = b;
		else if (type == typeof(string) || type == typeof(object)) value = word;
		else if (type == typeof(string[])) value = word.Split(',');
		else if (type == typeof(GameObject)) value = GameObject.Find(word);
		// A word that fails to parse, a type not listed and an object that Find can't find all
		// give null and therefore false. A string parameter accepts any word.
		return value != null;
	}

	/// <summary>A value as "=> VALUE" shows it: a list item by item, an object of the game's own with its public fields.</summary>
	public static string Format(object value)
	{
		if (value == null) return "null";
		// Checked before IEnumerable, so a string prints whole and not one character at a time.
		if (value is string || value.GetType().IsPrimitive || value is UnityEngine.Object) return value.ToString();
		if (value is IEnumerable list)
		{
			// Each item goes on its own indented line with its index. Nested lists and objects are
			// formatted the same way.
			List<string> items = list.Cast<object>().Select((item, n) => "\n  [" + n + "] " + Format(item)).ToList();
			return items.Count == 0 ? "(empty)" : string.Concat(items);
		}
		if (value.GetType().Assembly != typeof(Adunion4Unity).Assembly) return value.ToString();
		return value.GetType().Name + " { " + string.Join(", ", value.GetType().GetFields().Select(f => f.Name + " = " + Format(f.GetValue(value)))) + " }";
	}

	/// <summary>Prints the shown menu's name, then each active Text as "NAME: text" and Image with a named sprite as "NAME: [sprite]".</summary>
	static void Show()
	{
		MenuManager manager = GameObject.Find("MenuManager")?.GetComponent<MenuManager>();
		if (manager != null) Host.Print("menu: " + manager.shownMenu.name);
		// Only objects active in the hierarchy are listed, so Texts and Images of hidden menus are
		// left out.
		foreach (GameObject go in Host.Scene().Where(g => g.activeInHierarchy))
		{
			UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
			if (text != null && text.enabled) Host.Print(go.name + ": " + text.text);
			UnityEngine.UI.Image image = go.GetComponent<UnityEngine.UI.Image>();
			if (image != null && image.enabled && image.sprite?.name != null) Host.Print(go.name + ": [" + image.sprite.name + "]");
		}
	}
}
