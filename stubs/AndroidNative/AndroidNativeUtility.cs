// Plain stand-in for the SA Android Native device utility (device calls, not rebuilt): the stand-in device has no other app installed.
using System;
using SA.Common.Pattern;
using UnityEngine;

public class AndroidNativeUtility : Singleton<AndroidNativeUtility>
{
	public static event Action<AN_PackageCheckResult> OnPackageCheckResult;

	public void CheckIsPackageInstalled(string packageName)
	{
		Debug.Log("AndroidNative: package " + packageName + " is not installed");
		if (OnPackageCheckResult != null)
			OnPackageCheckResult(new AN_PackageCheckResult(packageName, false));
	}
}

public class AN_PackageCheckResult
{
	private readonly bool m_succeeded;

	public AN_PackageCheckResult(string packageName, bool succeeded)
	{
		m_succeeded = succeeded;
	}

	public bool IsSucceeded { get { return m_succeeded; } }
}
