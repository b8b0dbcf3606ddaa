/// <summary>
/// One word suggestion under the typed chat; clicking it puts the word in place of the word at
/// the cursor.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public partial class UI_Btn_ChatHelper : ManagedBehaviour
{
	public UILabel label;

	public void BtnClicked()
	{
		UI_Window_Chat chatWindow = (UI_Window_Chat)WindowManager.GetWindow("UI_Window_Chat");
		chatWindow.HelperButtonClicked(label.text);
	}
}
