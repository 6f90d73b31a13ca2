using UnityEngine;

public class MenuManager : MonoBehaviour {

	public Menu ParentMenu;
	public Menu CurrentMenu;
	public Menu ExitLevelMenu;
	/// <summary>
	/// Opening any of these menus also opens the exit-level menu beside it.
	/// </summary>
	private string[] MenusWithExitLevel = {"StartLevelMenu", "PauseLevelMenu", "LevelRetryMenu", "LevelCompletedMenu"};

	public delegate void OnMenuEvent (Menu menu);

	public event OnMenuEvent OnShowMenu;
	public event OnMenuEvent OnHideMenu;

	
	// Always called at the start of the application
	public void Start () {
		if (CurrentMenu != null) {
			ShowMenu(CurrentMenu);
		}
	}

	public void ShowMenu(Menu menu) {

		// Raised only when it has subscribers, so an error in one of them is not hidden.
		if (OnShowMenu != null) {
			OnShowMenu(menu);
		}

		if (CurrentMenu != null && CurrentMenu.gameObject != null && CurrentMenu.IsOpen) {
			CurrentMenu.IsOpen = false;
		}

		if (ParentMenu != null) {
			// A parent set through SetParent is attached to the next menu shown, then cleared, so
			// it is used only once.
			menu.ParentMenu = ParentMenu;
			ParentMenu = null;
		}

		CurrentMenu = menu;
		CurrentMenu.IsOpen = true;

		if (ExitLevelMenu != null) {
			
			bool exitMenuActive = false;

			foreach (string menuName in MenusWithExitLevel) {
				
				if (menuName == CurrentMenu.gameObject.name) {
					exitMenuActive = true;
					break;
				}
			}

			if (exitMenuActive) {
				ExitLevelMenu.IsOpen = true;
			}

		}
	}

	public void SetParent(Menu menu) {
		ParentMenu = menu;
	}
	
	public void ExitMenu() {
		if (OnHideMenu != null) {
			OnHideMenu(CurrentMenu);
		}

		if (CurrentMenu != null) {
			CurrentMenu.IsOpen = false;

			// Walk back to the parent menu if there is one
			if (CurrentMenu.ParentMenu != null) {
				CurrentMenu = CurrentMenu.ParentMenu;
				CurrentMenu.IsOpen = true;
				ParentMenu = null;
			}else {
				if (ExitLevelMenu != null) {
					ExitLevelMenu.IsOpen = false; 
				}
			}
		}
	}
}
