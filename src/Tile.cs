using UnityEngine;

/// <summary>
/// A segment prefab's root: its id and its local bounds, set on the prefab.
/// </summary>
public class Tile : MonoBehaviour
{
	public E_TileId m_id;
	public Bounds m_bounds;
}
