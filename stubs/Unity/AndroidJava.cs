// Stand-in for Unity's bridge to Java (AndroidJavaClass, AndroidJavaObject): a Java class name is looked
// up among the Android stand-ins in stubs/Android, and its members are called by name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal Type type;
		internal object target;

		internal AndroidJavaObject(object target) { this.target = target; type = target?.GetType(); }

		public T Call<T>(string methodName, params object[] args) { return (T)Wrap(Invoke(methodName, args), typeof(T)); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)Wrap(Invoke(methodName, args), typeof(T)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }

		public T GetStatic<T>(string fieldName)
		{
			return (T)Wrap(type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null), typeof(T));
		}

		/// <summary>
		/// Frees nothing here; in Unity, Dispose releases the reference to the Java object.
		/// </summary>
		public void Dispose() { }

		object Invoke(string methodName, object[] args)
		{
			MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length
				&& m.GetParameters().Select((p, i) => args[i] == null || p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok));
			// Throws a plain Exception whose message names AndroidJavaException; Unity throws an
			// AndroidJavaException itself.
			if (method == null) throw new Exception("AndroidJavaException: java.lang.NoSuchMethodError: " + methodName);
			return method.Invoke(method.IsStatic ? null : target, args);
		}

		static object Wrap(object value, Type wanted)
		{
			return wanted == typeof(AndroidJavaObject) && value != null && !(value is AndroidJavaObject) ? new AndroidJavaObject(value) : value;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(null)
		{
			type = typeof(AndroidJavaClass).Assembly.GetType(className);
			if (type == null) throw new Exception("AndroidJavaException: java.lang.ClassNotFoundException: " + className);
		}
	}
}
