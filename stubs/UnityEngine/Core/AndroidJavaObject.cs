// Stand-in for Unity's UnityEngine.AndroidJavaObject (engine stand-in): calls answered by small replacements in StandIn, others recorded.
using System;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity, no Java object is made: constructor arguments are ignored, calls go to
	/// JavaDevice by class name, and Dispose frees nothing.
	/// </summary>
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string mClassName;

		public AndroidJavaObject(string className, params object[] args) { mClassName = className; }

		public void Call(string methodName, params object[] args) { JavaDevice.Call(mClassName, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)JavaDevice.Call(mClassName, methodName, args); }
		public void CallStatic(string methodName, params object[] args) { JavaDevice.Call(mClassName, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)JavaDevice.Call(mClassName, methodName, args); }
		public T GetStatic<T>(string fieldName)
		{
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T))) return (T)(object)new AndroidJavaObject(mClassName + "." + fieldName);
			Runner.Record("AndroidJava get " + mClassName + "." + fieldName);
			return default(T);
		}

		public void Dispose() { }
	}
}
