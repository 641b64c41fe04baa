/// <summary>
/// The kind of localized asset an item uses: a Texture or a Sprite.
/// </summary>
public enum E_LocalizedContentType
{
	Texture,
	Sprite
}
