/*
 * Shows m_clicked while a GUIBase click is pressed or resumed and m_released otherwise, starting
 * released.
 */
using UnityEngine;

public class SpriteState : GUIBase {
	public Sprite m_clicked;
	public Sprite m_released;

	private SpriteRenderer m_spriteRenderer;

	void Awake() {
		// Fetched in Awake so the renderer is set before Start or any click callback uses it.
		m_spriteRenderer = GetComponent<SpriteRenderer>();
	}

	public virtual void Start () {
		RefreshSprites(false);
	}

	public override void OnClickBegan() {
		RefreshSprites(true);
	}
	public override void OnClickEnded() {
		RefreshSprites(false);
	}
	public override void OnClickCanceled() {
		RefreshSprites(false);
	}
	public override void OnClickResumed() {
		RefreshSprites(true);
	}

	void RefreshSprites(bool clicked) {
		m_spriteRenderer.sprite = clicked ? m_clicked : m_released;
	}
}
