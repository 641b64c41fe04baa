/*
 * Tracks which power-ups are running and how long each has left. It also keeps each power-up's
 * stored use count through AntiHackInt, under the power-up's name plus Amount. GameManager's start
 * event adds an entry with the configured duration and spends one stored use. Update counts
 * entries down only during Gameplay and reports each expiry through GameManager.PowerUpEnded with
 * inGameplay true. A loss ends them all with inGameplay false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PowerUpManager : SingletonPerScene<PowerUpManager>
{
	[System.Serializable]
	public class PowerUpConfig
	{
		public PowerUp powerUp;
		public float duration;
	}

	public enum PowerUp
	{
		Fly,
		ObstacleDestroy,
		SlowMotion
	}

	public class PowerUpInfo
	{
		public PowerUp powerUp;
		public float timeToEnd;
	}

	private List<PowerUpInfo> activedPowersUp;
	[SerializeField]
	private PowerUpConfig[] powerUpsConfig;

	private void Awake()
	{
		base.Awake();
		activedPowersUp = new List<PowerUpInfo>();

		// Logs an error for each enum value with no config entry; the First lookups below throw
		// for such a value.
		foreach (var p in System.Enum.GetValues(typeof(PowerUp)))
		{
			if (powerUpsConfig.All(v => v.powerUp != (PowerUp)p))
			{
				Debug.LogError("Lack of configuration");
			}
		}

		// Each Awake adds one stored use of every power-up, capped at 3 by CollectPowerUp.
		foreach (PowerUp powUp in System.Enum.GetValues(typeof(PowerUp)))
		{
			CollectPowerUp(powUp);
		}
	}

	private void OnEnable()
	{
		GameManager.OnPowerUpStart += UsePowerUp;
		GameManager.OnHasLost += DeactivePowerUpOnKill;
	}

	private void OnDisable()
	{
		GameManager.OnPowerUpStart -= UsePowerUp;
		GameManager.OnHasLost -= DeactivePowerUpOnKill;
	}

	private void Update()
	{
		if (GameManager.Instance.GameState == E_GameState.Gameplay)
		{
			// Walks backwards so RemoveAt does not skip the next entry; an entry expires on the
			// frame its time reaches zero or less.
			for (int i = activedPowersUp.Count - 1; i >= 0; i--)
			{
				activedPowersUp[i].timeToEnd -= Time.deltaTime;

				if (activedPowersUp[i].timeToEnd <= 0f)
				{
					GameManager.Instance.PowerUpEnded(activedPowersUp[i].powerUp, true);
					activedPowersUp.RemoveAt(i);
				}
			}
		}
	}

	public bool IsAnyPowerUpActived()
	{
		return activedPowersUp.Count > 0;
	}

	public bool IsPowerUpActive(PowerUp powerUp)
	{
		return activedPowersUp.Any(v => v.powerUp == powerUp);
	}

	public float FixedPercentToEnd(PowerUp powerUp)
	{
		var v = activedPowersUp.FirstOrDefault(_v => _v.powerUp == powerUp);

		if (v != null)
		{
			// Measures against the duration minus 0.5 s. With a 10 s duration and 5.25 s left,
			// (5.25-0.5)/9.5 = 0.5. It hits 0 half a second before the end and returns -1 when the
			// power-up is inactive.
			return (v.timeToEnd - 0.5f) / (powerUpsConfig.First(_v => _v.powerUp == powerUp).duration - 0.5f);
		}

		return -1f;
	}

	public float TimeToEnd(PowerUp powerUp)
	{
		var v = activedPowersUp.FirstOrDefault(_v => _v.powerUp == powerUp);

		if (v != null) return v.timeToEnd;

		return -1f;
	}

	public int GetAvailableAmount(PowerUp powerUp)
	{
		// Reads the stored count without changing it.
		AntiHackInt v = new AntiHackInt(powerUp.ToString() + "Amount");
		v.LoadFromPrefs();
		return v.p_value;
	}


	private void CollectPowerUp(PowerUp powerUp)
	{
		AntiHackInt v = new AntiHackInt(powerUp.ToString() + "Amount");
		v.LoadFromPrefs();
		v.p_value = Mathf.Min(v.p_value + 1, 3);
		v.SaveToPrefs();
	}

	private void UsePowerUp(PowerUp usedPowerUp)
	{
		PowerUpInfo info = new PowerUpInfo();
		info.powerUp = usedPowerUp;

		info.timeToEnd = powerUpsConfig.First(v => v.powerUp == usedPowerUp).duration;

		GoogleAnalyticsV4.instance.LogEvent("PowerUpUsed", usedPowerUp.ToString(), string.Empty, 1);
		SelbeDor.MicroAnalytics.MicroAnalytics.LogEvent("PowerUpUsed", usedPowerUp.ToString());

		AntiHackInt v = new AntiHackInt(usedPowerUp.ToString() + "Amount");
		v.LoadFromPrefs();
		v.p_value -= 1;
		v.SaveToPrefs();

		// Using the same power-up twice adds two entries; TimeToEnd and FixedPercentToEnd read the
		// first match.
		activedPowersUp.Add(info);
	}

	private void DeactivePowerUpOnKill()
	{
		// Reports each entry with inGameplay false, so PowerUpEffect skips switching the
		// background back.
		activedPowersUp.ForEach(v => GameManager.Instance.PowerUpEnded(v.powerUp, false));
		activedPowersUp.Clear();
	}
}
