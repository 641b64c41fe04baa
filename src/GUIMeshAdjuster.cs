using UnityEngine;

/// <summary>
/// Puts the object's x at m_Xviewport of the main camera, keeping y and z.
/// </summary>
public class GUIMeshAdjuster : MonoBehaviour
{
	public float m_Xviewport;

	void Start()
	{
		AdjustPosition();
	}

	public void AdjustPosition()
	{
		Vector3 pos = transform.position;
		pos.x = Camera.main.ViewportToWorldPoint(new Vector3(m_Xviewport, 0f, 0f)).x;
		transform.position = pos;
	}
}
