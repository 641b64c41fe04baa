/// <summary>
/// Callbacks a clickable receives as a click begins, ends, is cancelled or resumes.
/// </summary>
public interface IGUIClickable
{
	void OnClickBegan();
	void OnClickEnded();
	void OnClickCanceled();
	void OnClickResumed();
}
