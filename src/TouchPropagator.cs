/*
 * Plays the touch sound on press and, after the base release handling, passes the release to
 * m_rewardButtonsCtrl.
 */
using UnityEngine;

public class TouchPropagator : SpriteState
{
    public RewardButtonsCtrl m_rewardButtonsCtrl;

    public override void OnClickBegan()
    {
        base.OnClickBegan();

        SingletonPerScene<SoundManager>.Instance.PlaySound(E_Sound.Touch);
    }

    public override void OnClickEnded()
    {
        base.OnClickEnded();

        m_rewardButtonsCtrl.OnTouchEnded();
    }
}
