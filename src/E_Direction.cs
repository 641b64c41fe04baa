/// <summary>
/// Left, Right or Random; Scenes gives Random to Segment15TileRotator.
/// </summary>
public enum E_Direction
{
	Left,
	Right,
	Random
}
