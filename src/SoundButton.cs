/*
 * Shows the sound toggle as one of four objects, chosen by SoundManager.IsSound and by whether a
 * press is held. A release flips the setting and redraws.
 */
using UnityEngine;
using DG.Tweening;

public class SoundButton : GUIBase
{

    public GameObject m_soundOff;
    public GameObject m_soundOn;
    public GameObject m_soundOnClicked;
    public GameObject m_soundOffClicked;

    void Start()
    {
        RefreshSprite(false);
    }

    /// <summary>
    /// Exactly one of the four objects ends up active: sound on or off, each in its pressed or
    /// normal look.
    /// </summary>
    private void RefreshSprite(bool clicked)
    {
        if (SingletonPerScene<SoundManager>.Instance.IsSound)
        {
            m_soundOff.SetActive(false);
            m_soundOffClicked.SetActive(false);
            m_soundOn.SetActive(!clicked);
            m_soundOnClicked.SetActive(clicked);
        }
        else
        {
            m_soundOff.SetActive(!clicked);
            m_soundOffClicked.SetActive(clicked);
            m_soundOn.SetActive(false);
            m_soundOnClicked.SetActive(false);
        }
    }

    public override void OnClickBegan()
    {
        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch, true);

        RefreshSprite(true);
    }

    public override void OnClickEnded()
    {
        // XOR with true flips the stored sound setting before redrawing.
        SingletonPerScene<SoundManager>.Instance.IsSound ^= true;

        RefreshSprite(false);
    }

    public override void OnClickCanceled()
    {
        RefreshSprite(false);
    }

    public override void OnClickResumed()
    {
        RefreshSprite(true);
    }
}
