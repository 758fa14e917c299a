// Stand-in for the Unity engine's Application, Debug, PlayerPrefs, Screen and SystemInfo (UnityEngine).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Static engine services for a player run outside Unity: platform and language values, data
	/// folders created under one storage root, Debug output to the console plus a single log
	/// callback, PlayerPrefs kept as a JSON map of type-tagged strings, and fixed screen and device
	/// values.
	/// </summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, Unknown,
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		static LogCallback s_LogCallback;
		static string s_StorageRoot;

		// Set by the player; the environment variable UNITY_PLATFORM (a RuntimePlatform name) gives the start value.
		public static RuntimePlatform platform { get; set; } =
			Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android;
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// systemLanguage is settable and fixed at English in this stub, unlike Unity, where it is
		/// read-only and comes from the device.
		/// </summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;

		// The folder that holds the player's folders: UNITY_DATA_PATH, else "unity-player" in the system temp folder.
		public static string storageRoot
		{
			get { return s_StorageRoot ?? (s_StorageRoot = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") is string s && s.Length > 0 ? s : Path.Combine(Path.GetTempPath(), "unity-player")); }
			set { s_StorageRoot = value; }
		}
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string dataPath { get { return Folder("data"); } }
		public static string streamingAssetsPath { get { return Folder(Path.Combine("data", "StreamingAssets")); } }
		static string Folder(string name)
		{
			string path = Path.Combine(storageRoot, name);
			Directory.CreateDirectory(path);
			return path.Replace('\\', '/');
		}

		/// <summary>
		/// Only records and logs the URL in this stub, unlike Unity, which opens it.
		/// </summary>
		public static void OpenURL(string url)
		{
			EngineLoop.OpenedUrls.Add(url);
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>
		/// Only sets a flag and logs in this stub, unlike Unity, which closes the player.
		/// </summary>
		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
			Debug.Log("Application.Quit");
		}

		// Unity 4: one callback, a new one replaces the previous one.
		public static void RegisterLogCallback(LogCallback handler) { s_LogCallback = handler; }

		internal static LogCallback logCallback { get { return s_LogCallback; } }

		internal static void ResetState()
		{
			s_LogCallback = null;
			targetFrameRate = -1;
		}
	}

	public sealed class Debug
	{
		static readonly object s_Lock = new object();
		[ThreadStatic] static bool s_InCallback;

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
		}
		/// <summary>
		/// Logs a warning in this stub; in Unity, Debug.Break pauses the editor.
		/// </summary>
		public static void Break() { Write(LogType.Warning, "Debug.Break"); }

		static void Write(LogType type, object message) { Write(type, message == null ? "Null" : message.ToString(), null); }

		static void Write(LogType type, string condition, string stackTrace)
		{
			if (EngineLoop.LogToConsole)
				lock (s_Lock) (type == LogType.Log ? Console.Out : Console.Error).WriteLine("[" + type + "] " + condition + (type == LogType.Exception ? "\n" + stackTrace : ""));
			var callback = Application.logCallback;
			if (callback == null || s_InCallback) return;
			s_InCallback = true;
			try { callback(condition, stackTrace ?? new StackTrace(3, true).ToString(), type); }
			catch (Exception e) { Console.Error.WriteLine("Log callback failed: " + e); }
			finally { s_InCallback = false; }
		}
	}

	// Kept in PlayerPrefs.json in persistentDataPath; every change is written at once.
	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values == null)
					s_Values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return s_Values;
			}
		}

		static string Get(string key, char type)
		{
			return Values.TryGetValue(key, out string v) && v.Length > 1 && v[0] == type ? v.Substring(2) : null;
		}
		static void Set(string key, char type, string value)
		{
			Values[key] = type + ":" + value;
			Save();
		}

		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static float GetFloat(string key, float defaultValue = 0f) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
		internal static void Reload() { s_Values = null; }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// The screen of the device the player stands for; the player or a test may set its size.
	public sealed class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum DeviceType { Unknown, Handheld, Console, Desktop }

	public sealed class SystemInfo
	{
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		/// <summary>
		/// deviceModel and the graphics values below are fixed in this stub, unlike Unity, which
		/// reports the actual device and GPU.
		/// </summary>
		public static string deviceModel { get { return "Unity player stand-in"; } }
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes >> 20); } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static bool supports3DTextures { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsShadows { get { return false; } }
		public static int maxTextureSize { get { return 4096; } }
	}
}
