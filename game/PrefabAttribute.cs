using System;

// Marks an engine service that Unity builds from a prefab (by default one named after the class).
[AttributeUsage(AttributeTargets.Class)]
public class PrefabAttribute : Attribute {
	public PrefabAttribute() { }

	public PrefabAttribute(string name) { }
}
