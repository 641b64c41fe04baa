/*
 * Holds a process-wide flag that the loading scene reads; while it is true, the interactive ad
 * scene is skipped.
 */
using UnityEngine;

public static class LoadingStaticVariable 
{
	public static bool wasInteractiveAdWatched = false;
}
