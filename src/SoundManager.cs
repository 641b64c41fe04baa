/*
 * Plays music through m_mainSource and effects through an AudioSource added in Start, gated by a
 * sound setting in PlayerPrefs under "__sounds" that defaults to on. Start hooks GameManager
 * events: start and resume play music, pause pauses it, loss plays the game-over clip and stops
 * music, and restart stops the effects source and clears its clip. ForceChangeMusicState sets
 * playingForce so the next start or resume skips Play once.
 */
using UnityEngine;

public class SoundManager : SingletonPerScene<SoundManager> {

	#region Public Properties
	public AudioSource m_mainSource;
	public AudioClip m_touch;
	public AudioClip m_levelUnlocked;
	public AudioClip m_scoreCount;
	public AudioClip m_gameOver;
	public AudioClip m_personalBest;
	public bool IsSound{
		set{PlayerPrefs.SetInt("__sounds",value?1:0);}
		get{return PlayerPrefs.GetInt("__sounds",1)==1;}
	} 
	#endregion

	#region Private Properties;
	private AudioSource m_soundSource;
	private bool playingForce = false;
	#endregion

	#region  Unity basics
	// Use this for initialization
	void Start () {
		// Every method using m_soundSource needs Start to have run first.
		m_soundSource = gameObject.AddComponent<AudioSource>();

		GameManager.OnGameStart += () => {
			if(IsSound && !playingForce){
				m_mainSource.Play();
			}
			playingForce = false;
		};

		GameManager.OnGameResume += () => {
			if(IsSound && !playingForce){
				m_mainSource.Play();
			}
			playingForce = false;
		};

		GameManager.OnGamePause += () => {
			m_mainSource.Pause();
		};

		GameManager.OnHasLost += () => {
			PlaySound(E_Sound.GameOver);
			m_mainSource.Stop();
		};
		GameManager.OnGameRestart += () => {
			SingletonPerScene<SoundManager>.Instance.KillSourceCount();
		};
	}
	#endregion

	public void SetBGMusicPitch(float newPitch) {
		m_mainSource.pitch = newPitch;
	}

	public void ForceChangeMusicState(bool play) {
		if(IsSound){
			if(play){
				m_mainSource.Play();
			}else{
				m_mainSource.Pause();
			}
			// Kept only while sound is on; false lets the next start or resume play music again.
			playingForce = play;
		}
	}

	public void PlayScoreCountOnSource() {
		if(IsSound){
			m_soundSource.clip = m_scoreCount;
			m_soundSource.Play();
		}
	}

	public void KillSourceCount() {
		m_soundSource.Stop();
		m_soundSource.clip = null;
	}

	public void PlaySound(E_Sound soundType, bool forcePlay = false) {
		// forcePlay bypasses the sound setting; a sound type not listed below plays nothing.
		if(!IsSound && !forcePlay ){
			return;
		}
		switch (soundType) {
			case E_Sound.GameOver:
				m_soundSource.PlayOneShot(m_gameOver);
			break;
			case E_Sound.PersonalBest:
				m_soundSource.PlayOneShot(m_personalBest);
			break;
			case E_Sound.ScoreCount:
				m_soundSource.PlayOneShot(m_scoreCount);
			break;
			case E_Sound.LevelUnlocked:
				m_soundSource.PlayOneShot(m_levelUnlocked);
			break;
			case E_Sound.Touch:
				m_soundSource.PlayOneShot(m_touch);
			break;
		}
	}
}
