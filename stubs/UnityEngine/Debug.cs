// Stand-in for UnityEngine.Debug: log lines go to standard output; this is never a debug build.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild
		{
			get { return false; }
		}

		public static void Log(object message)
		{
			Console.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Log("[warning] " + message);
		}

		public static void LogError(object message)
		{
			Log("[error] " + message);
		}

		internal static void LogException(Exception exception)
		{
			LogError(exception);
		}
	}
}
