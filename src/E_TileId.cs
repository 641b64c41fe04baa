/// <summary>
/// Tile identifiers; Scenes builds a template for each one, with the mirror ids used for the
/// mirrored tiles.
/// </summary>
public enum E_TileId
{
	Segment0,
	Segment1,
	Segment2,
	Segment2_mirror,
	Segment3,
	Segment3_mirror,
	Segment15
}
