/*
 * Launches without accepting the EULA, checks the game stops on the EULA screen, accepts it by
 * tapping, then relaunches to confirm the screen appears on first launch only.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadingChecksThenLoadsGameSceneWithEulaOnFirstLaunchOnly()
	{
		Run.Launch(acceptEula: false);
		Assert.Contains("package com.company.example is not installed", Run.Log);
		Assert.Equal(E_GameState.Eula, GameManager.Instance.GameState);
		Assert.NotNull(Object.FindObjectOfType<EulaScreenManager>());

		// The tap plus short wait must leave BeforeGameplay and destroy the EULA screen.
		Run.Do("tap 0.5 0.3", "wait 0.1");
		Assert.Equal(E_GameState.BeforeGameplay, GameManager.Instance.GameState);
		Assert.Null(Object.FindObjectOfType<EulaScreenManager>());

		Host.Quit();
		// Relaunching with fresh false must reach BeforeGameplay directly, relying on the earlier
		// acceptance.
		Run.Launch(fresh: false, acceptEula: false);
		Assert.Equal(E_GameState.BeforeGameplay, GameManager.Instance.GameState);
	}
}
