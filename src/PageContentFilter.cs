/*
 * Sizes a scroll content rect to the screen width times one less than its child count, recomputes
 * it when the resolution changes, and moves the scrollbar back to 0 once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageContentFilter : MonoBehaviour {

	private RectTransform thisRect;
	public Scrollbar thisSBar;
	bool scroolPosReset;

	private int lastScreenWidth;
	private int lastScreenHeight;
	
	// Use this for initialization
	void Start () {

		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;

		thisRect = gameObject.GetComponent<RectTransform> ();
		// Example: 4 children on a 1080-wide screen give a width of 3240; the height is kept.
		thisRect.sizeDelta = new Vector2 (lastScreenWidth * (transform.childCount - 1), thisRect.sizeDelta.y);
	}

	void Update(){
		if (thisSBar) {
			// Resets only the first time the value is above 0, so later scrolling is left alone.
			if (!scroolPosReset && thisSBar.value > 0) {
				thisSBar.value = 0;
				scroolPosReset = true;
			}
		}

		if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height) {
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
			
			thisRect.sizeDelta = new Vector2 (lastScreenWidth * (transform.childCount - 1), thisRect.sizeDelta.y);
		}
	}
}
