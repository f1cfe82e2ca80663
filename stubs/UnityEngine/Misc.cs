// Stand-in for Unity's engine: Debug, SerializeField and the Java bridge (java.util.Locale only).
using System;
using System.Globalization;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool logEnabled = true;
		/// <summary>
		/// Always false here; in Unity it is true in the Editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { if (logEnabled) Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }
		/// <summary>
		/// Does nothing here, whereas Unity pauses the Editor.
		/// </summary>
		public static void Break() { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	// No Java here: java.util.Locale answers from this machine's culture; any other call throws AndroidJavaException.
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		bool locale;

		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public void Call(string methodName, params object[] args) { Call<object>(methodName, args); }

		public T Call<T>(string methodName, params object[] args)
		{
			if (locale && args.Length == 0) {
				string[] parts = CultureInfo.CurrentCulture.Name.Split('-');
				string language = parts[0] == "" ? "en" : parts[0].ToLowerInvariant();
				string country = parts[0] == "" ? "US" : parts.Length > 1 && parts[parts.Length - 1].Length == 2 ? parts[parts.Length - 1].ToUpperInvariant() : "";
				if (methodName == "getLanguage") return (T)(object)language;
				if (methodName == "getCountry") return (T)(object)country;
				if (methodName == "toString") return (T)(object)(country == "" ? language : language + "_" + country);
			}
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (className == "java.util.Locale" && methodName == "getDefault")
				return (T)(object)new AndroidJavaObject(className) { locale = true };
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
		}

		/// <summary>
		/// Empty here; in Unity it releases the reference to the Java object.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace UnityEngine.UI
{
	// Unity's uGUI namespace: two game files import it and use nothing from it.
	internal static class Namespace { }
}
