/*
 * Drives a paged help view from a scrollbar value in 0..1: GotoLeft and GotoRight step it by 0.167
 * and clamp it, while Update hides each arrow button at its end.
 */
using UnityEngine;
using UnityEngine.UI;

public class HelpHandler : MonoBehaviour {
	public Scrollbar scrollBar;
	public GameObject btnLeft;
	public GameObject btnRight;
	public GameObject btnExit;

	private bool isLastPageOpen = false;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (scrollBar.value == 0) {
			btnLeft.SetActive (false);
		} else {
			btnLeft.SetActive (true);
		}

		if (scrollBar.value == 1) {
			isLastPageOpen = true;
			btnRight.SetActive (false);

			if (btnExit) {
				btnExit.SetActive (true);
			}
		} else {
			btnRight.SetActive (true);

			// Once the last page has been reached, the exit button stays visible even after
			// scrolling back.
			if (btnExit && !isLastPageOpen) {
				btnExit.SetActive (false);
			}
		}
	}

	public void GotoLeft () {
		scrollBar.value -= 0.167f;

		if (scrollBar.value < 0f) {
			scrollBar.value = 0f;
		}
	}

	public void GotoRight () {
		scrollBar.value += 0.167f;

		if (scrollBar.value > 1f) {
			scrollBar.value = 1f;
		}
	}

	public void HideHelp () {
		gameObject.SetActive (false);
	}
}
