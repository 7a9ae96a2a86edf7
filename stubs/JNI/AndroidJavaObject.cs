// Stand-in for Unity's JNI bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI): a device stand-in whose Java classes answer from a small table.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		// Java class name -> method name -> answer; every other call does nothing and returns default(T).
		static readonly Dictionary<string, Dictionary<string, Func<object[], object>>> table = new Dictionary<string, Dictionary<string, Func<object[], object>>>
		{
			{ "com.brinerex.FLU.FLUBinding", new Dictionary<string, Func<object[], object>>
				{
					{ "getAppID", a => Setting("GAME_APP_ID", "com.brinerex.CardGameFree") },
					{ "getAppVersion", a => Setting("GAME_APP_VERSION", "1.0") },
					{ "getLanguage", a => Application.languageCode },
					{ "getCountry", a => Setting("GAME_COUNTRY", Country()) }
				}
			}
		};

		protected readonly string className;

		/// <summary>
		/// This stub ignores the args and creates no Java object, unlike Unity, which runs the Java
		/// constructor with them.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}

		static string Country()
		{
			string name = CultureInfo.CurrentCulture.Name;
			int dash = name.LastIndexOf('-');
			return dash < 0 ? "US" : name.Substring(dash + 1);
		}

		protected T Answer<T>(string methodName, object[] args)
		{
			Dictionary<string, Func<object[], object>> methods;
			Func<object[], object> method;
			if (table.TryGetValue(className, out methods) && methods.TryGetValue(methodName, out method))
			{
				object result = method(args);
				if (result is T)
				{
					return (T)result;
				}
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer<object>(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>(methodName, args);
		}

		/// <summary>
		/// This stub frees nothing, unlike Unity, whose Dispose releases the Java reference.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Answer<object>(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>(methodName, args);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>(fieldName, null);
		}
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread()
		{
			return 0;
		}
	}
}
