// Stand-in for the Unity engine (UnityEngine): the bridge to the phone's Java side. Not Unity's
// code. A Java class name is looked up as a .NET type of the same full name (the phone stand-in
// in stubs/Phone declares com.unity3d.player.UnityPlayer); fields and methods are reached by name.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly object target;
		internal readonly Type type;

		public AndroidJavaObject(string className, params object[] args)
		{
			type = AndroidJavaClass.Find(className);
			target = type == null ? null : Activator.CreateInstance(type, args);
		}

		internal AndroidJavaObject(object target, Type type)
		{
			this.target = target;
			this.type = type;
		}

		object Run(string method, object[] args)
		{
			if (type == null) return null;
			args = args ?? new object[0];
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance | BindingFlags.Static);
			// Takes the first method whose name and argument count match, whatever the argument
			// types, and logs and returns null when none does; Unity matches the Java signature
			// and throws when the method is missing.
			foreach (MethodInfo m in type.GetMethods(flags))
				if (m.Name == method && m.GetParameters().Length == args.Length)
					return m.Invoke(target, args);
			Debug.Log("Java: no method " + type.Name + "." + method + " (" + args.Length + " arguments)");
			return null;
		}

		public void Call(string method, params object[] args) { Run(method, args); }

		public T Call<T>(string method, params object[] args) { return Wrap<T>(Run(method, args)); }

		public void CallStatic(string method, params object[] args) { Run(method, args); }

		public T CallStatic<T>(string method, params object[] args) { return Wrap<T>(Run(method, args)); }

		public T GetStatic<T>(string field)
		{
			if (type == null) return default(T);
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
			FieldInfo f = type.GetField(field, flags);
			if (f != null) return Wrap<T>(f.GetValue(null));
			PropertyInfo p = type.GetProperty(field, flags);
			return p != null ? Wrap<T>(p.GetValue(null)) : default(T);
		}

		public T Get<T>(string field)
		{
			FieldInfo f = type?.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			return f != null ? Wrap<T>(f.GetValue(target)) : default(T);
		}

		static T Wrap<T>(object value)
		{
			if (value == null) return default(T);
			if (typeof(T) == typeof(AndroidJavaObject) && !(value is AndroidJavaObject)) return (T)(object)new AndroidJavaObject(value, value.GetType());
			return (T)value;
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base((object)null, Find(className)) { }

		internal static Type Find(string className)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className);
				if (t != null) return t;
			}
			// An unknown class logs and gives null in this stub; Unity throws an
			// AndroidJavaException.
			Debug.Log("Java: no class " + className);
			return null;
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
		public static int DetachCurrentThread() { return 0; }
	}
}
