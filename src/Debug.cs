/*
 * Shadows UnityEngine.Debug with a global class of the same name, so Debug calls in
 * global-namespace code, and in namespaces such as InAppPurchase that declare no Debug of their
 * own, land here. Each method forwards to Unity only when IsEnable is true and otherwise does
 * nothing. Release builds therefore drop these messages entirely, errors and exceptions included.
 */
using UnityEngine;

public static class Debug
{
	public static void Break()
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.Break ();
		}
	}
	
	public static void Log(object message)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.Log ( message );
		}
	}
	
	public static void Log(object message, Object context)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.Log ( message, context );
		}
	}
	
	public static void LogError(object message)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.LogError ( message );
		}
	}
	
	public static void LogError(object message, Object context)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.LogError ( message, context );
		}
	}
	
	public static void LogException(System.Exception exception, Object context)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.LogException ( exception, context );
		}
	}
	
	public static void LogException(System.Exception ex)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.LogException ( ex );
		}
	}
	
	public static void LogWarning(object message)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.LogWarning ( message );
		}
	}
	
	public static void LogWarning(object message, Object context)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.LogWarning ( message, context );
		}
	}
	
	public static void DrawLine(Vector3 start, Vector3 end)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.DrawLine( start, end );
		}
	}
	
	public static void DrawLine(Vector3 start, Vector3 end, Color color)
	{
		if ( IsEnable() ) {
			UnityEngine.Debug.DrawLine ( start, end, color );
		}
	}
	
	/// <summary>
	/// Reads isDebugBuild on every call instead of caching it; Unity reports true in the editor and
	/// in development builds.
	/// </summary>
	private static bool IsEnable()
	{
		return UnityEngine.Debug.isDebugBuild;
	}
}
