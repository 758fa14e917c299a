// Stand-in for the Unity engine's Android JNI bridge (UnityEngine): AndroidJavaObject, AndroidJavaClass. There is no Java side: calls are logged and answer void or default.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_ClassName;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
			Log("new", args);
		}

		protected AndroidJavaObject(string className, bool isClass) { m_ClassName = className; }

		void Log(string method, object[] args)
		{
			Debug.Log("[AndroidJava] " + m_ClassName + "." + method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a == null ? "null" : a.ToString())) + ")");
		}

		public void Call(string methodName, params object[] args) { Log(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return default(T); }
		public void CallStatic(string methodName, params object[] args) { Log(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Log(methodName, args); return default(T); }
		public T Get<T>(string fieldName) { Log(fieldName, null); return default(T); }
		public T GetStatic<T>(string fieldName) { Log(fieldName, null); return default(T); }

		/// <summary>
		/// This only suppresses finalization, unlike Unity, where Dispose also frees the object's
		/// Java reference.
		/// </summary>
		public void Dispose() { GC.SuppressFinalize(this); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, true) { }
	}
}
