// Stand-in for Unity's Android bridge (UnityEngine): AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy and the legacy JavaVM. The player is not Android: no Java runs, every call does nothing and every query answers the type's default.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string class_name, params object[] args)
		{
		}

		public void Call(string method_name, params object[] args)
		{
		}

		/// <summary>
		/// Always the default here (null for a string); Unity returns the Java method's result.
		/// </summary>
		public ReturnType Call<ReturnType>(string method_name, params object[] args)
		{
			return default(ReturnType);
		}

		public void CallStatic(string method_name, params object[] args)
		{
		}

		public ReturnType CallStatic<ReturnType>(string method_name, params object[] args)
		{
			return default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string field_name)
		{
			return default(FieldType);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string class_name)
			: base(class_name)
		{
		}
	}

	// A C# object that Java code would call through the named interface; on this player nothing calls it.
	public class AndroidJavaProxy
	{
		public AndroidJavaProxy(string java_interface)
		{
		}
	}

	// The old handle on the Java virtual machine; there is none to attach to.
	public static class JavaVM
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}
}
