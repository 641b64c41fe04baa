/*
 * Holds one inspector reference, m_segmentToTest, and has no logic of its own.
 */
using UnityEngine;

public class DebugMode : MonoBehaviour
{
	public GameObject m_segmentToTest;
}
