// Stands in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI): there is no Java
// runtime here, so each call is recorded in AndroidJavaObject.Calls and answers the plain default.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AndroidJavaObject : IDisposable
	{
		/// <summary>
		/// Calls are only recorded here, since no Java runtime is present; Unity would run them
		/// through JNI.
		/// </summary>
		public static readonly List<string> Calls = new List<string>();

		protected readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
			Record("new " + className, args);
		}

		internal static void Record(string call, object[] args)
		{
			Calls.Add(call + "(" + string.Join(", ", args ?? new object[] { null }) + ")");
		}

		public void Call(string methodName, params object[] args) { Record(m_ClassName + "." + methodName, args); }
		/// <summary>
		/// Returns default(T) and calls no Java, unlike Unity, which converts the Java method's
		/// result.
		/// </summary>
		public T Call<T>(string methodName, params object[] args) { Record(m_ClassName + "." + methodName, args); return default(T); }
		public T CallStatic<T>(string methodName, params object[] args) { Record(m_ClassName + "." + methodName, args); return default(T); }
		public T GetStatic<T>(string fieldName) { Record(m_ClassName + "." + fieldName, new object[0]); return default(T); }
		/// <summary>
		/// Releases nothing, unlike Unity, which frees the Java reference.
		/// </summary>
		public void Dispose() { }
	}

	public partial class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static partial class AndroidJNI
	{
		public static IntPtr FindClass(string name) { AndroidJavaObject.Record("FindClass", new object[] { name }); return IntPtr.Zero; }
		public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { AndroidJavaObject.Record("GetStaticFieldID", new object[] { name, sig }); return IntPtr.Zero; }
		public static int GetStaticIntField(IntPtr clazz, IntPtr fieldID) { AndroidJavaObject.Record("GetStaticIntField", new object[0]); return 0; }
	}
}
