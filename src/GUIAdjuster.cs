using UnityEngine;

/// <summary>
/// Puts the object's y at m_Yviewport of the main camera, keeping x and z; it adjusts again when
/// m_Yviewport is changed.
/// </summary>
public class GUIAdjuster : MonoBehaviour
{
	public float m_Yviewport;

	private float m_appliedYviewport;

	void Start()
	{
		AdjustPosition();
	}

	void Update()
	{
		if (m_Yviewport != m_appliedYviewport)
			AdjustPosition();
	}

	public void AdjustPosition()
	{
		m_appliedYviewport = m_Yviewport;
		Vector3 pos = transform.position;
		pos.y = Camera.main.ViewportToWorldPoint(new Vector3(0f, m_Yviewport, 0f)).y;
		transform.position = pos;
	}
}
