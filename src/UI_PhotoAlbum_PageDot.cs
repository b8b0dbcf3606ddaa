/*
 * Page indicator dot: Setup binds it to the album window and a page number, SetSelected toggles
 * its highlight, and clicking an unselected dot asks the window to go to that page.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_PhotoAlbum_PageDot : ManagedBehaviour 
{

	public GameObject 			groupSelected;
	
	private UI_Window_PhotoAlbum mainWindow;
	private int pageNumber = 0;
	
	public void SetSelected(bool inBool)
	{
		SharedUtils.SetActiveUI(groupSelected, inBool);
	}
	
	public void OnClick()
	{
		// Setup must have run before a click, or mainWindow is still null.
		if(groupSelected.activeSelf == false)
		{
			mainWindow.GoToPage(pageNumber);
		}
	}
	
	public void Setup(UI_Window_PhotoAlbum inWindow, int inPageNumber)
	{
		mainWindow = inWindow;
		pageNumber = inPageNumber;
	}
	
	
}
