/*
 * Converts between DateTime and whole Unix seconds, measured from a UTC epoch.
 */
using System;

public struct SADateTimeUtil
{
	public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	
	/// <summary>
	/// DateTimeからUnixTimestampの取得
	/// </summary>
	/// <returns>The unix time.</returns>
	/// <param name="dateTime">DateTime.</param>
	public static long ToUnixTime(DateTime dateTime) {
		// A DateTime of Unspecified kind is treated as local time here. The cast truncates toward
		// zero, so 1.9 seconds becomes 1.
		dateTime = dateTime.ToUniversalTime();
		TimeSpan elapsedTime = (dateTime - UnixEpoch);
		return (long) elapsedTime.TotalSeconds;
	}
	
	/// <summary>
	/// UnixTimestampからDateTimeの取得
	/// </summary>
	/// <returns>The unix time.</returns>
	/// <param name="unixTime">Unix time.</param>
	public static DateTime FromUnixTime(long unixTime) {
		// The result has Kind Utc, not local time.
		return UnixEpoch.AddSeconds(unixTime);
	}
}
