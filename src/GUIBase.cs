using UnityEngine;

/// <summary>
/// Clickable that InputManager calls; subclasses override the phases they need.
/// </summary>
public class GUIBase : MonoBehaviour, IGUIClickable
{
	public virtual void OnClickBegan() { }
	public virtual void OnClickEnded() { }
	public virtual void OnClickCanceled() { }
	public virtual void OnClickResumed() { }
}
