// The typed lines of the host: taps on handlers, presses and drags, toggles, sliders and fields, waiting, and looking at values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
	/// <summary>
	/// Length of one stepped frame in seconds; Wait advances time in whole steps of this size, so
	/// Wait(0.05) runs two frames (t = 0, then t ≈ 0.033) and stops at t ≈ 0.067.
	/// </summary>
	public const float FrameLength = 1f / 30f;
	/// <summary>
	/// Receives everything a command prints, including the message of any command that throws.
	/// </summary>
	readonly TextWriter output;

	public Commands(TextWriter output) { this.output = output; }

	// Steps frames for the given time, letting network requests finish first as real time would.
	public static void Wait(float seconds)
	{
		// The 0.0001 margin stops a float sum that lands just below the requested time from adding
		// one more frame, so Wait(1) runs about 30 frames rather than 31.
		for (float t = 0; t < seconds - 0.0001f; t += FrameLength)
		{
			for (int i = 0; WWW.pending > 0 && i < 3000; i++) Thread.Sleep(10);
			EngineLoop.Step(FrameLength);
		}
	}

	/// <summary>
	/// Runs one typed line: the first word picks the command and later words are its arguments. A
	/// missing word, a bad number or a failing handler throws, and the catch below prints the
	/// message instead of ending the read loop.
	/// </summary>
	public void Run(string line)
	{
		string[] words = Split(line);
		// Blank lines and lines whose first word starts with # are ignored.
		if (words.Length == 0 || words[0].StartsWith("#")) return;
		try
		{
			switch (words[0])
			{
				// Numbers are parsed with the invariant culture, so "0.5" reads the same whatever
				// the machine's locale.
				case "wait": Wait(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
				case "tap": Tap(words[1], words.Skip(2).ToArray()); break;
				// tapat takes the handler's component from the named object, not from the first
				// live instance found in the scene.
				case "tapat": Tap(words[2], words.Skip(3).ToArray(), GameObject.Find(words[1]) ?? throw new ArgumentException("no active object at " + words[1])); break;
				case "click": Find<Button>(words[1]).onClick.Invoke(); break;
				case "press": Pointer<IPointerDownHandler>(words, h => h.OnPointerDown(new PointerEventData())); break;
				case "release": Pointer<IPointerUpHandler>(words, h => h.OnPointerUp(new PointerEventData())); break;
				// Only the delta is set on the event, taken from words 2 and 3; press and release
				// send event data with default values.
				case "drag": Pointer<IDragHandler>(words, h => h.OnDrag(new PointerEventData { delta = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture)) })); break;
				// Any word other than exactly "on" turns the toggle off.
				case "toggle": Find<Toggle>(words[1]).isOn = words[2] == "on"; break;
				case "slider": Find<Slider>(words[1]).value = float.Parse(words[2], CultureInfo.InvariantCulture); break;
				// The words after the name are joined with single spaces; quote the text to keep
				// tabs or repeated spaces.
				case "input": Find<InputField>(words[1]).text = string.Join(" ", words.Skip(2)); break;
				case "text": output.WriteLine(Find<Text>(words[1]).text); break;
				case "pref": output.WriteLine(PlayerPrefs.HasKey(words[1]) ? PlayerPrefs.GetString(words[1]) : "(none)"); break;
				case "show": output.WriteLine(Show(words[1])); break;
				// GameObject.Find returns only active objects, so a missing object and an inactive
				// one both print "inactive".
				case "active": output.WriteLine(GameObject.Find(words[1]) != null ? "active" : "inactive"); break;
				// The key is pressed unless a third word is exactly "up".
				case "key": Input.Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]), words.Length < 3 || words[2] != "up"); break;
				case "axis": Input.SetAxis(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); break;
				// Only the x axis of the acceleration is set; y and z are zero.
				case "tilt": Input.acceleration = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), 0, 0); break;
				// The raw line after "push" is passed as one argument, with quotes and spacing
				// kept, so push {"a": 1} hands {"a": 1} to Convert, which can read it as JSON.
				case "push": Tap("ApplicationController.pushNotificationReceived", new[] { line.Trim().Substring(4).Trim() }); break;
				case "set": Set(words[1], words[2]); break;
				case "load": UnityEngine.SceneManagement.SceneManager.LoadScene(words[1]); break;
				// The prefab is loaded from Resources by path and instantiated under the object
				// found at words[2].
				case "view": UnityEngine.Object.Instantiate(Resources.Load<GameObject>(words[1]), GameObject.Find(words[2]).transform); break;
				case "scene": output.WriteLine(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); break;
				default: output.WriteLine("unknown command: " + words[0]); break;
			}
		}
		catch (Exception e) when (!(e is OutOfMemoryException))
		{
			// Handlers called by reflection have their exceptions wrapped in
			// TargetInvocationException, so the inner exception's message is printed.
			output.WriteLine((e is TargetInvocationException ? e.InnerException : e).Message);
		}
	}

	/// <summary>
	/// Splitting on the quote character puts quoted text at odd indexes, where it stays one word
	/// even with spaces; even pieces split on spaces and tabs. For example input field "a b" gives
	/// input, field and a b; after an unmatched quote the rest of the line becomes one word.
	/// </summary>
	static string[] Split(string line)
	{
		var words = new List<string>();
		var quoted = line.Trim().Split('"');
		for (int i = 0; i < quoted.Length; i++)
			if (i % 2 == 1) words.Add(quoted[i]);
			else words.AddRange(quoted[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
		return words.ToArray();
	}

	// A live object by its path of names in the scene; its component T.
	static T Find<T>(string path) where T : Component
	{
		// Looks only among active objects, and names the object or the missing component in the
		// error.
		GameObject go = GameObject.Find(path) ?? throw new ArgumentException("no active object at " + path);
		return go.GetComponent<T>() ?? throw new ArgumentException(path + " has no " + typeof(T).Name);
	}

	// A touch on the object at the path (press, release, drag): the event sent to its handlers, as the event system does.
	static void Pointer<T>(string[] words, Action<T> send)
	{
		GameObject go = GameObject.Find(words[1]) ?? throw new ArgumentException("no active object at " + words[1]);
		// Every component on the object that implements T gets the event, in the order
		// GetComponents returns them.
		T[] handlers = go.GetComponents<T>();
		if (handlers.Length == 0) throw new ArgumentException(words[1] + " takes no " + words[0]);
		foreach (T handler in handlers) send(handler);
	}

	// The live component of the named type, on the given object if one is named (or a static class of that name).
	static object Target(string typeName, out Type type, GameObject on = null)
	{
		type = Resources.FindType(typeName);
		// For a type that does not derive from Component there is no instance, so the caller gets
		// a null target and only static members work.
		if (!typeof(Component).IsAssignableFrom(type)) return null;
		// With on given, the component is taken from that object; otherwise FindObjectOfType
		// returns the first live instance it finds.
		return (on != null ? on.GetComponent(type) : UnityEngine.Object.FindObjectOfType(type)) ?? throw new ArgumentException("no live " + typeName + (on != null ? " on " + on.name : " in the scene"));
	}

	// Calls a handler: Type.method with its arguments converted from text.
	void Tap(string handler, string[] args, GameObject on = null)
	{
		// LastIndexOf keeps dots in the type part, so A.B.run names type A.B and method run.
		int dot = handler.LastIndexOf('.');
		if (dot < 0) throw new ArgumentException("write a handler as Type.method");
		object target = Target(handler.Substring(0, dot), out Type type, on);
		string name = handler.Substring(dot + 1);
		// Matches on name and argument count only; among overloads with the same count, whichever
		// GetMethods lists first is used.
		MethodInfo method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
			?? throw new ArgumentException("no handler " + handler + " taking " + args.Length + " argument(s)");
		object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
		// Static methods are invoked with a null target.
		object result = method.Invoke(method.IsStatic ? null : target, values);
		// A handler that returns an IEnumerator is started as a coroutine on its component, so its
		// later steps run over frames that wait advances.
		if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
	}

	static object Convert(string text, Type type)
	{
		// Checked first, so a string parameter gets "null" or "{...}" as literal text.
		if (type == typeof(string)) return text;
		// "null" becomes null only for reference types; for value types it falls through to the
		// parses below.
		if (text == "null" && !type.IsValueType) return null;
		if (text.StartsWith("{") || text.StartsWith("[")) return Newtonsoft.Json.JsonConvert.DeserializeObject(text, type);
		if (type.IsEnum) return Enum.Parse(type, text);
		if (typeof(UnityEngine.Object).IsAssignableFrom(type))
		{
			GameObject go = GameObject.Find(text) ?? throw new ArgumentException("no active object at " + text);
			// For a GameObject parameter the object itself is passed; for a component type, its
			// component of that type.
			return type == typeof(GameObject) ? (object)go : go.GetComponent(type);
		}
		// Remaining types, such as int, float and bool, parse with the invariant culture.
		return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// A member: Type.member[.member...], of the live component or static; owner is the object that holds the last one.
	static MemberInfo Member(string path, out object owner)
	{
		string[] parts = path.Split('.');
		owner = Target(parts[0], out Type type);
		MemberInfo member = null;
		foreach (string name in parts.Skip(1))
		{
			if (member != null) owner = Value(member, owner);
			Type t = owner?.GetType() ?? type;
			// FlattenHierarchy also finds static members declared on base classes; of several
			// members sharing a name, the first returned is used.
			member = t.GetMember(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).FirstOrDefault()
				?? throw new ArgumentException("no member " + name + " on " + t.Name);
		}
		// A path with no dot resolves no member and ends here.
		return member ?? throw new ArgumentException("write a value as Type.member");
	}

	static object Value(MemberInfo member, object owner)
	{
		// Only fields and properties have a value; naming a method gives this error.
		return member is FieldInfo f ? f.GetValue(owner) : member is PropertyInfo p ? p.GetValue(owner) : throw new ArgumentException(member.Name + " is not a value");
	}

	static string Show(string path) { return Format(Value(Member(path, out object owner), owner)); }

	static void Set(string path, string text)
	{
		MemberInfo member = Member(path, out object owner);
		// Text is converted to the member's declared type with the same rules as handler
		// arguments.
		if (member is FieldInfo f) f.SetValue(owner, Convert(text, f.FieldType));
		else ((PropertyInfo)member).SetValue(owner, Convert(text, ((PropertyInfo)member).PropertyType));
	}

	static string Format(object value)
	{
		// Checked before IEnumerable, since a string is itself enumerable and would otherwise
		// print as a list of characters.
		if (value is string s) return s;
		// Collections print recursively, for example a list of 1, 2 and 3 as [1, 2, 3].
		if (value is System.Collections.IEnumerable list) return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
		// Formattable values use the invariant culture, so a float prints with a dot; null prints
		// as "null".
		return value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? "null";
	}
}
