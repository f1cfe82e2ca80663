/*
 * Static logging helpers wrapped around Unity's Debug class, each compiled in only under certain
 * symbols. Because of the Conditional attributes, the compiler removes a call entirely, including
 * its argument expressions, unless one of the listed symbols is defined.
 */
using UnityEngine;

public class DebugLog
{
	/// <summary>
	/// Calls survive under any of the three level symbols, but the body is empty, so nothing is
	/// logged.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_LEVEL_LOG"), System.Diagnostics.Conditional("DEBUG_LEVEL_WARN"), System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
	public static void log( object format, params object[] paramList ) {}

	/// <summary>
	/// Defining DEBUG_LEVEL_ERROR also keeps warnings, since it is listed here too.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG_LEVEL_WARN"), System.Diagnostics.Conditional("DEBUG_LEVEL_ERROR")]
	public static void warn( object format, params object[] paramList )
	{
		// A string is used as a format pattern. Any other object is logged as it is, and paramList
		// is ignored.
		if (format is string) {
			Debug.LogWarning(string.Format(format as string, paramList));
		} else {
			Debug.LogWarning(format);
		}
	}

	[System.Diagnostics.Conditional( "DEBUG_LEVEL_ERROR" )]
	public static void error( object format, params object[] paramList ) {
		if (format is string) {
			Debug.LogError(string.Format(format as string, paramList));
		} else {
			Debug.LogError(format);
		}
	}
	
	/// <summary>
	/// The one-argument form passes pauseOnFail as true, so a failure halts the editor with
	/// Debug.Break.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	public static void assert( bool condition )
	{
		DebugLog.assert( condition, string.Empty, true );
	}
	
	/// <summary>
	/// The message form does not pause on failure.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	public static void assert( bool condition, string assertString )
	{
		DebugLog.assert( condition, assertString, false );
	}
	
	[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG_LEVEL_LOG")]
	public static void assert( bool condition, string assertString, bool pauseOnFail )
	{
		if( !condition )
		{
			Debug.LogError( "assert failed! " + assertString );
			if( pauseOnFail )
				Debug.Break();
		}
	}
}
