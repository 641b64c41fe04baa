/// <summary>
/// Clickable that calls the GameManager method named in m_method when a click completes on it.
/// </summary>
public class GameButton : GUIBase
{
    public string m_method;

    public override void OnClickEnded()
    {
        SingletonPerScene<GameManager>.Instance.SendMessage(m_method);
    }
}
