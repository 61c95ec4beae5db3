// Stand-in for the Android side of this project: the UnityPlayer activity that records ToNative calls and answers purchases unpaid.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T GetStatic<T>(string fieldName)
		{
			if (fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("android.app.Activity");
			return default;
		}

		public T Call<T>(string methodName, params object[] args) { Call(methodName, args); return default; }
		/// <summary>
		/// Unlike Unity's class, which calls Java through JNI, this only logs ToNative calls and
		/// answers billing with an error.
		/// </summary>
		public void Call(string methodName, params object[] args)
		{
			if (methodName != "ToNative" || className != "android.app.Activity") return;
			string cmd = args.Length > 0 ? args[0]?.ToString() : "", value = args.Length > 1 ? args[1]?.ToString() : "";
			Host.Log("android: " + cmd + " | " + value);
			if (cmd == "billing")
				Engine.later.Add(() => GameObject.Find("GameManager")?.SendMessage("FromNative", "BILLING|error"));
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
