// Stand-in for the Unity 4 engine's Application, PlayerPrefs, Debug and the iOS device (push notifications, device data).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public static class Application
	{
		public static void LoadLevel(string name) { Engine.QueueLoad(name, false, null); }
		public static void LoadLevel(int index)
		{
			if (index >= 0 && index < Engine.levels.Count) Engine.QueueLoad(Engine.levels[index], false, null);
			else Debug.LogError("Level " + index + " couldn't be loaded: no scene has that index");
		}
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true, null); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			var op = new AsyncOperation();
			Engine.QueueLoad(levelName, true, op);
			return op;
		}
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>
		/// This only writes the URL to Engine.Output, unlike Unity, which hands the URL to the
		/// system to open.
		/// </summary>
		public static void OpenURL(string url) { Engine.Output("OpenURL: " + url); }
		public static void Quit() { Engine.Quit(); }

		/// <summary>
		/// This is fixed to IPhonePlayer, unlike Unity, which reports the platform the game is
		/// actually running on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.IPhonePlayer; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>The store's genuine-app check: available on the device, and this copy is not the store's.</summary>
		public static bool genuineCheckAvailable { get { return true; } }
		public static bool genuine { get { return false; } }
		public static int targetFrameRate { get; set; } = -1;
	}

	/// <summary>Kept in PlayerPrefs.json under Engine.DataPath, written on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> data;
		static string loadedFrom;
		static string FilePath { get { return Path.Combine(Engine.DataPath, "PlayerPrefs.json"); } }
		static Dictionary<string, string[]> Data
		{
			get {
				if (data == null || loadedFrom != FilePath) {
					loadedFrom = FilePath;
					data = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, string[]>();
				}
				return data;
			}
		}
		static void Set(string key, string type, string value)
		{
			Data[key] = new[] { type, value };
			Save();
		}
		static string Get(string key, string type)
		{
			string[] v;
			return Data.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
		}

		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(CultureInfo.InvariantCulture)); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "string") ?? defaultValue; }
		public static bool HasKey(string key) { return Data.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
		public static void DeleteAll()
		{
			Data.Clear();
			Save();
		}
		public static void Save()
		{
			Directory.CreateDirectory(Engine.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
		}
	}

	/// <summary>Writes to Engine.Output with the level as prefix.</summary>
	public static class Debug
	{
		/// <summary>
		/// This is always true here, unlike Unity, which gives true only in a development build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		static void Write(string level, object message) { Engine.Output(level + message); }
		public static void Log(object message) { Write("[Log] ", message); }
		/// <summary>
		/// The context argument is ignored in these overloads, unlike Unity, whose editor uses it
		/// to point at that object when the message is selected.
		/// </summary>
		public static void Log(object message, Object context) { Write("[Log] ", message); }
		public static void LogWarning(object message) { Write("[Warning] ", message); }
		public static void LogWarning(object message, Object context) { Write("[Warning] ", message); }
		public static void LogError(object message) { Write("[Error] ", message); }
		public static void LogError(object message, Object context) { Write("[Error] ", message); }
		public static void LogException(Exception exception) { Write("[Exception] ", exception); }
		public static void LogException(Exception exception, Object context) { Write("[Exception] ", exception); }
		/// <summary>Pauses the editor; a player has none to pause.</summary>
		public static void Break() { }
		/// <summary>Draws in the editor's scene view; nothing is drawn here.</summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	[Flags]
	public enum RemoteNotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

	public sealed class LocalNotification
	{
		public int applicationIconBadgeNumber { get; set; }
	}

	/// <summary>The phone's push registration: a device token (random, made here) comes a moment after registering.</summary>
	public sealed class NotificationServices
	{
		static float registeredAt = -1f;
		static byte[] token;

		public static void RegisterForRemoteNotificationTypes(RemoteNotificationType notificationTypes)
		{
			// The requested types are ignored here and no permission prompt appears, unlike Unity,
			// which asks iOS to register for just those types.
			if (registeredAt < 0) registeredAt = Time.realtimeSinceStartup;
		}
		public static byte[] deviceToken
		{
			get {
				if (registeredAt < 0 || Time.realtimeSinceStartup - registeredAt < 0.5f) return null;
				return token ?? (token = RandomNumberGenerator.GetBytes(32));
			}
		}
		/// <summary>No remote notification reaches this device stand-in, so there are none to clear.</summary>
		public static void ClearRemoteNotifications() { }
		/// <summary>Would show a notification (here one that only sets the badge); this device stand-in has no badge.</summary>
		public static void PresentLocalNotificationNow(LocalNotification notification) { }
	}

	public enum iPhoneGeneration { Unknown, iPhone4, iPhone4S, iPhone5, iPhone5C, iPhone5S }

	/// <summary>Fixed data of the phone the game runs on.</summary>
	public sealed class iPhone
	{
		public static iPhoneGeneration generation { get { return iPhoneGeneration.iPhone5; } }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed strings, unlike Unity, which reports the model and system of the device
		/// the game runs on.
		/// </summary>
		public static string deviceModel { get { return "iPhone5,2"; } }
		public static string operatingSystem { get { return "iPhone OS 7.0.4"; } }
	}
}
