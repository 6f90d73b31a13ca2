using UnityEngine;
using System.Collections;
using UnityEngine.UI;


public class Menu : MonoBehaviour {
	private Animator _animator;
	private CanvasGroup _canvasGroup;
	private Menu _parentMenu;
	private bool isOpen;
	private IEnumerator disableRoutine;

	/// <summary>
	/// Waits 5 seconds of real time, so a paused time scale does not stall it, then hides the menu
	/// if it was not reopened.
	/// </summary>
	public IEnumerator DisableWaitForRealSeconds() {
		float delay = 5f;

		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + delay) {
			yield return null;
		}

		if (!IsOpen) {
			StopCoroutine (DisableWaitForRealSeconds ());
			gameObject.SetActive (false);
		}
	}

	public void DisableMenu() {
		try {
			// A new close restarts the wait, so an earlier close's timer cannot cut this one short.
			if (disableRoutine != null) {
				StopCoroutine(disableRoutine);
			}
			disableRoutine = DisableWaitForRealSeconds();
			StartCoroutine(disableRoutine);
		}catch(UnityException) {
		}
	}
	
	// Getter and Setters
	public bool IsOpen {
		get { return isOpen; }
		// Activates the object even when closing, so the close animation can play before
		// DisableMenu hides it.
		set {
			isOpen = value;
			gameObject.SetActive (true);
			_animator = GetComponent<Animator> ();
			_animator.SetBool ("IsOpen", value);

			// Deactivate the menu after it's been scaled down
			if (isOpen == false) {
				DisableMenu();
			}
		}
	}

	public Menu ParentMenu {
		get { return _parentMenu; }
		set { _parentMenu = value; }
	}
	
	// Awakee Method
	public void Awake () {
		_animator = GetComponent<Animator> ();
		_canvasGroup = GetComponent<CanvasGroup> ();

		/**
		 * Removes any margins around the content of the menu
		 * */
		var rectTransform = GetComponent<RectTransform>();
		rectTransform.offsetMin = rectTransform.offsetMax = new Vector2 (0, 0);
	}

	// Update Method
	public void Update () {
		// Get infromation for the currently playing animation
		var currentState = _animator.GetCurrentAnimatorStateInfo (0);

		// If the menu is completely open allow the user to interact with it else do not allow interaction
		if (!currentState.IsName("Open")) {
			_canvasGroup.interactable = _canvasGroup.blocksRaycasts = false;
		} else {
			_canvasGroup.interactable = _canvasGroup.blocksRaycasts = true;
		}
	}
}
