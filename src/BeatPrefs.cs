/*
 * Keeps the game's persistent values as named fields in ZDatabase. Most go through WriteEnc and
 * ReadEnc calls, and a few through plain Write and Read. Several values are stamped with
 * BeatUtil.GetCurrentDateKey, so their checks hold only on the same calendar day. Scene history is
 * a comma-joined string used as a stack, which BeatSceneLogger pushes onto.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zephyr.Utility;
using UnityEngine;

public static class BeatPrefs
{
	public static void ClearAll ()
	{
		// Removes every field, including the session and the scene stack.
		ZDatabase.instance.RemoveAllFields ();
	}

	public static void SetSessionId (string sessionId)
	{
		ZDatabase.instance.WriteEnc ("session_id", sessionId);
	}

	public static string GetSessionId ()
	{
		return ZDatabase.instance.ReadEncString ("session_id");
	}
	
	public static bool ExistsSessionId ()
	{
		// A missing value and an empty one both count as no session.
		string sessionId = ZDatabase.instance.ReadEncString ("session_id");
		return !string.IsNullOrEmpty (sessionId);
	}

	public static void SetDontShowNewsDate ()
	{
		string s = BeatUtil.GetCurrentDateKey ();
		
		ZDatabase.instance.WriteEnc ("dont_show_news", s);
	}

	public static string GetDontShowNewsDate ()
	{
		return ZDatabase.instance.ReadEncString ("dont_show_news");
	}

	/// <summary>
	/// True only when the stamp has the same year and day-of-year; the next day it turns false.
	/// </summary>
	public static bool IsNewsDontShow ()
	{
		return GetDontShowNewsDate () == BeatUtil.GetCurrentDateKey ();
	}

	public static void SetExCardGotDate ()
	{
		string s = BeatUtil.GetCurrentDateKey ();
		
		ZDatabase.instance.WriteEnc ("beat_cxe", s);
	}

	public static void ClearExCardGotDate ()
	{
		ZDatabase.instance.RemoveField ("beat_cxe");
	}

	public static string GetExCardGotDate ()
	{
		return ZDatabase.instance.ReadEncString ("beat_cxe");
	}

	public static bool IsExCardCannotGet ()
	{
		return GetExCardGotDate () == BeatUtil.GetCurrentDateKey ();
	}

	public static void SetVolume (float volume)
	{
		ZDatabase.instance.WriteEnc ("volume", volume);
	}

	public static float GetVolume ()
	{
		// Returns -1 when no volume is stored.
		return ZDatabase.instance.ReadEncFloat ("volume", -1.0f);
	}

	public static void ClearVolume ()
	{
		ZDatabase.instance.RemoveField ("volume");
	}

	public static void SetRegisteredNotification (bool registered)
	{
		ZDatabase.instance.WriteEnc ("notification_state", registered);
	}

	public static bool IsNotificationRegistered {
		get {
			return ZDatabase.instance.ReadEncBool ("notification_state", false);
		}
	}

	public static void SetDeviceToken (string token)
	{
		ZDatabase.instance.WriteEnc ("device_token", token);
	}

	public static string GetDeviceToken ()
	{
		return ZDatabase.instance.ReadEncString ("device_token");
	}

	public static bool HasDeviceToken {
		get {
			return !string.IsNullOrEmpty (GetDeviceToken ());
		}
	}

	/// <summary>
	/// An empty stored string splits into one empty item, so the stack is cleared before the push.
	/// The Stack constructor pushes items in order and BeatUtil.ToString writes them bottom first,
	/// so the order round-trips: "Title,Home" plus "Shop" is saved as "Title,Home,Shop".
	/// </summary>
	public static void PushScene (string sceneName)
	{
		string scenesStr = ZDatabase.instance.ReadEncString ("beat_scene_stack");
		Stack<string> stack = new Stack<string> (scenesStr.Split (new char[]{','}));
		
		if (string.IsNullOrEmpty (scenesStr)) {
			stack.Clear ();
		}
		stack.Push (sceneName);
		ZDatabase.instance.WriteEnc ("beat_scene_stack", BeatUtil.ToString (stack, ','));
	}

	/// <summary>
	/// Returns the last comma item and saves the rest: "Title,Home" returns "Home" and leaves
	/// "Title". The field is deleted when nothing remains.
	/// </summary>
	public static string PopScene ()
	{
		
		string scenesStr = ZDatabase.instance.ReadEncString ("beat_scene_stack");
		Stack<string> stack = new Stack<string> (scenesStr.Split (new char[]{','}));
		
		string s = stack.Pop ();
		
		if (stack.Count > 0) {
			ZDatabase.instance.WriteEnc ("beat_scene_stack", BeatUtil.ToString (stack, ','));
		} else {
			ZDatabase.instance.RemoveField ("beat_scene_stack");
		}
		
		return s;
	}

	public static void ClearScenes ()
	{
		ZDatabase.instance.RemoveField ("beat_scene_stack");
	}

	public static void SetLoginDateCount (int count)
	{
		ZDatabase.instance.WriteEnc ("beat_login_date_count", count);
	}

	public static int GetLoginDateCount ()
	{
		return ZDatabase.instance.ReadEncInt ("beat_login_date_count", 0);
	}

	public static bool EqualLoginDateCount (int count)
	{
		return GetLoginDateCount () == count;
	}

	public static void SetPlayMusicId (int musicId)
	{
		ZDatabase.instance.WriteEnc ("beat_play_music_id", musicId);
	}

	public static int GetPlayMusicId ()
	{
		return ZDatabase.instance.ReadEncInt ("beat_play_music_id", 0);
	}

	/// <summary>
	/// Returns an empty string when no music list is cached.
	/// </summary>
	public static string GetPlayMusicTitle ()
	{
		int musicId = ZDatabase.instance.ReadEncInt ("beat_play_music_id", 0);
		MusicList musicList = BeatCache.GetMusicList ();
		
		if (musicList != null) {
			return musicList.GetMusicTitle (musicId);
		}
		
		return string.Empty;
	}

	public static void SetPlayDifficulty (int difficulty)
	{
		ZDatabase.instance.WriteEnc ("beat_play_difficulty", difficulty);
	}

	public static int GetPlayDifficulty ()
	{
		// The default 1 is "NORMAL" in BeatUtil.DifficultyToString.
		return ZDatabase.instance.ReadEncInt ("beat_play_difficulty", 1);
	}

	public static void SetPlaySpeed (int speed)
	{
		ZDatabase.instance.WriteEnc ("beat_play_speed", speed);
	}

	public static int GetPlaySpeed ()
	{
		return  ZDatabase.instance.ReadEncInt ("beat_play_speed", BeatConfig.PlaySpeedDefault);
	}

	/// <summary>
	/// Stored as decimal text. The getter returns 0 when the field is missing, and uint.Parse
	/// throws on text that is not a number.
	/// </summary>
	public static void SetUserInfoGottenTime (uint unixTime)
	{
		ZDatabase.instance.Write ("beat_user_info_gotten_time", unixTime.ToString ());
	}

	public static uint GetUserInfoGottenTime ()
	{
		string str = ZDatabase.instance.ReadString ("beat_user_info_gotten_time");
		if (string.IsNullOrEmpty (str)) {
			return 0;
		}
		return uint.Parse (str);
	}

	public static void SetOpeningMessageId (int messageId)
	{
		ZDatabase.instance.WriteEnc ("beat_opening_message_id", messageId);
	}

	public static int GetOpeningMessageId ()
	{
		return ZDatabase.instance.ReadEncInt ("beat_opening_message_id", 0);
	}
	
	public static void SetLastDownloadMusicId (int musicId)
	{
		ZDatabase.instance.Write ("beat_last_download_music_id", musicId);
	}
	
	public static int GetLastDownloadMusicId ()
	{
		return ZDatabase.instance.ReadInt ("beat_last_download_music_id", 0);
	}

	public static void SetTutorialEnabled (string sceneName, bool enabled)
	{
		// One field per scene; a tutorial counts as enabled until it is set false.
		ZDatabase.instance.Write ("beat_tutorial_" + sceneName, enabled);
	}

	public static bool IsTutorialEnabled (string sceneName)
	{
		return ZDatabase.instance.ReadBool ("beat_tutorial_" + sceneName, true);
	}

}
