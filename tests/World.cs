using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh start of the game for each test, as a new run of the app: the scene, the stand-ins'
/// state and the game's static instances and events are cleared. Returns what the run prints.</summary>
public static class World
{
	public static StringWriter Fresh()
	{
		Host.Reset();
		var types = new[] { typeof(Adunion4Unity).Assembly, typeof(Host).Assembly }.SelectMany(a => a.GetTypes()).ToList();
		types.AddRange(types.Where(t => t.BaseType != null && t.BaseType.IsConstructedGenericType).Select(t => t.BaseType).ToList());
		foreach (FieldInfo f in types.Where(t => !t.ContainsGenericParameters).SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)))
		{
			if (!f.IsLiteral && !f.IsInitOnly && (typeof(Delegate).IsAssignableFrom(f.FieldType) || typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Adunion4Unity)))
				f.SetValue(null, null);
		}
		StringWriter log = new StringWriter();
		Host.output = log;
		return log;
	}

	/// <summary>Runs one host command line, as the host example does.</summary>
	public static void Do(params string[] lines)
	{
		foreach (string line in lines) HostExample.Execute(line);
	}
}
