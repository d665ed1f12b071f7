using UnityEngine;

public class CanvasScalerAdvanced : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		float fw = Screen.width;
		float fh = Screen.height;

		// fw / fh ratio for standart 16:9 = 1.7777778
		if (fw / fh > 1.7777778f)
			GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 1f;
		else
			GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = 0f;
	}
}
