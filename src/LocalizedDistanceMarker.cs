/*
 * Fills the translated pattern with the score. For example, marker_min with "5" gives "5 m ago".
 */
using UnityEngine;

public class LocalizedDistanceMarker : LangDetector {

	public void SetTextAndScore(string id, string score)
	{
		GetComponent<TextMesh>().text = string.Format(TextForId(id),score);
	}

}
