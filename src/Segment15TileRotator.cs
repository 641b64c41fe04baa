/*
 * Spins this object about its local Z axis each physics step at m_speed degrees per second, with a
 * sign chosen once in Start.
 */
using UnityEngine;

public class Segment15TileRotator : MonoBehaviour {

	public E_Direction m_direction;
	public float m_speed = 1f;

	private float m_modifier;

	// Use this for initialization
	void Start () {
		if(m_direction == E_Direction.Left){
			m_modifier = -1f;
		}else if(m_direction == E_Direction.Right){
			m_modifier = 1f;
		}else{
			// Any other direction: a random value in [0,1) minus 0.5 gives sign -1 or 1.
			m_modifier = Mathf.Sign(System.Convert.ToSingle(new System.Random().NextDouble())-0.5f);
		}
	}
	
	void FixedUpdate () {
		transform.localRotation = Quaternion.Euler( transform.localRotation.eulerAngles + Vector3.forward * m_speed * m_modifier * Time.deltaTime );
	}
}
