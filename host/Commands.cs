// The player's input, as the engine's part: the typed commands the host reads between frames stand in
// for taps on NGUI buttons, typing into NGUI inputs, key presses, looking at the screen and the app
// going to the background.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// Runs one command; answers the seconds of frames to run before the next command is read.
	public static float Run(string line, TextWriter output)
	{
		string[] word = line.Trim().Split((char[])null, 4, StringSplitOptions.RemoveEmptyEntries);
		if (word.Length == 0)
			return 0f;
		string rest = word.Length > 3 ? word[3].Trim() : null;
		switch (word[0])
		{
		case "call":
			if (word.Length < 3)
				break;
			Call(word[1], word[2], rest, output);
			return 0f;
		case "input":
			if (word.Length < 3)
				break;
			Input(word[1], word[2], rest ?? string.Empty, output);
			return 0f;
		case "key":
			KeyCode key;
			if (word.Length == 2 && Enum.TryParse(word[1], true, out key))
			{
				Engine.HoldKey(key);
				return 0f;
			}
			break;
		case "show":
			foreach (GameObject root in Engine.RootObjects())
				Show(root, 0, output);
			return 0f;
		case "wait":
			float seconds;
			if (word.Length == 2 && float.TryParse(word[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0f)
				return seconds;
			break;
		case "pause":
			Engine.Pause(true);
			return 0f;
		case "resume":
			Engine.Pause(false);
			return 0f;
		case "quit":
			Engine.Quit();
			return 0f;
		}
		output.WriteLine("commands: call <ScriptType>[@object][#n] <Method> [argument] | input <ScriptType>[@object][#n] <field> <text> | key <KeyCode> | show | wait <seconds> | pause | resume | quit");
		return 0f;
	}

	// A button wired to a script's method: NGUI sends the message to the live, active script.
	static void Call(string typeName, string methodName, string argument, TextWriter output)
	{
		Component script = FindScript(typeName, output);
		if (script == null)
			return;
		for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo method in t.GetMethods(Members))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name != methodName || parameters.Length != (argument == null ? 0 : 1))
					continue;
				object[] values = new object[parameters.Length];
				if (argument != null && !TryConvert(argument, parameters[0].ParameterType, out values[0]))
					continue;
				// NGUI sends a drag with its touch as UICamera.currentTouch: here a finger moved by the
				// drag from the middle of the screen.
				if (argument != null && values[0] is Vector2)
				{
					UICamera.currentTouch = new UICamera.MouseOrTouch();
					UICamera.currentTouch.delta = (Vector2)values[0];
					UICamera.currentTouch.pos = new Vector2(Screen.width / 2, Screen.height / 2) + (Vector2)values[0];
				}
				object result;
				try
				{
					result = method.Invoke(script, values);
				}
				catch (TargetInvocationException e)
				{
					output.WriteLine(e.InnerException);
					return;
				}
				finally
				{
					UICamera.currentTouch = null;
				}
				IEnumerator routine = result as IEnumerator;
				if (routine != null)
					((MonoBehaviour)script).StartCoroutine(routine);
				return;
			}
		}
		output.WriteLine("{0} has no method {1} taking {2}", typeName, methodName, argument == null ? "no argument" : "\"" + argument + "\"");
	}

	// Typing into an input box: the UIInput in the named field of the live script.
	static void Input(string typeName, string fieldName, string text, TextWriter output)
	{
		Component script = FindScript(typeName, output);
		if (script == null)
			return;
		for (Type t = script.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			FieldInfo field = t.GetField(fieldName, Members);
			if (field == null)
				continue;
			UIInput input = field.GetValue(script) as UIInput;
			if (input == null)
				break;
			input.text = text;
			return;
		}
		output.WriteLine("{0} has no UIInput {1}", typeName, fieldName);
	}

	static bool TryConvert(string text, Type type, out object value)
	{
		value = null;
		try
		{
			if (type.IsEnum)
				value = Enum.Parse(type, text, true);
			else if (type == typeof(Vector2))
			{
				// A drag, as NGUI passes it: "x,y" in screen pixels.
				string[] xy = text.Split(',');
				if (xy.Length != 2)
					return false;
				value = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
			}
			else
				value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
			return true;
		}
		catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException)
		{
			return false;
		}
	}

	// The first enabled script of that type on an active object, searched from the scene's roots;
	// "Type@name" picks the one on the object of that name (one card or slot among many), "Type#n"
	// (or "Type@name#n") the n-th of them in the order `show` prints them (one row of a list).
	static Component FindScript(string typeName, TextWriter output)
	{
		string[] count = typeName.Split('#');
		string[] part = count[0].Split('@');
		int skip = count.Length > 1 && int.TryParse(count[1], out skip) ? skip - 1 : 0;
		Type type = ScriptType(part[0]);
		if (type == null)
		{
			output.WriteLine("no script type {0}", typeName);
			return null;
		}
		MethodInfo getComponent = typeof(GameObject).GetMethod("GetComponent", Type.EmptyTypes).MakeGenericMethod(type);
		foreach (GameObject root in Engine.RootObjects())
		{
			Component found = FindScript(root, getComponent, part.Length > 1 ? part[1] : null, ref skip);
			if (found != null)
				return found;
		}
		output.WriteLine("no active {0}", typeName);
		return null;
	}

	static Component FindScript(GameObject go, MethodInfo getComponent, string name, ref int skip)
	{
		if (go == null || !go.active)
			return null;
		Component script = getComponent.Invoke(go, null) as Component;
		Behaviour behaviour = script as Behaviour;
		if (script != null && (behaviour == null || behaviour.enabled) && (name == null || go.name == name) && skip-- == 0)
			return script;
		for (int i = 0; i < go.transform.childCount; i++)
		{
			script = FindScript(go.transform.GetChild(i).gameObject, getComponent, name, ref skip);
			if (script != null)
				return script;
		}
		return null;
	}

	static Type ScriptType(string name)
	{
		foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type t in types)
				if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t))
					return t;
		}
		return null;
	}

	// The screen as text: active objects, indented by depth, with the text of their labels.
	static void Show(GameObject go, int depth, TextWriter output)
	{
		if (go == null || !go.active)
			return;
		UILabel label = go.GetComponent<UILabel>();
		string text = label != null && label.text != null ? " \"" + label.text.Replace("\r", "").Replace("\n", "\\n") + "\"" : string.Empty;
		output.WriteLine("{0}{1}{2}", new string(' ', depth * 2), go.name, text);
		for (int i = 0; i < go.transform.childCount; i++)
			Show(go.transform.GetChild(i).gameObject, depth + 1, output);
	}
}
