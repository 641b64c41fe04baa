/// <summary>
/// Chooses Awake or OnEnable as the update moment, as set through m_updateMode on LocalizedText.
/// </summary>
public enum E_UpdateMode
{
	Awake,
	OnEnable
}
