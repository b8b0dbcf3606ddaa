/*
 * Shows a preview of an item inside a window. Setup clones the given prefab under
 * spawnedItemParent and resets its local transform. It puts the clone and its children on the
 * parent's layer, sets the name label and turns mouse spinning on or off. The loading group and
 * the item parent are always shown as opposites, and Awake hides the parent until Setup finishes.
 */
using FENSANOR;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_ItemViewer : UIWindow
{
    #region Public Editor Fields

    [SerializeField]
    public UITexture texture2DItem;
    [SerializeField]
    public Transform spawnedItemParent;
    [SerializeField]
    public GameObject groupLoading;
    [SerializeField]
    public UILabel labelName;
    [SerializeField]
    public UI_SpinWithMouse spinScript;

    #endregion

    #region Public Functions

    public override void Awake()
    {
        base.Awake();
        SharedUtils.SetActiveUI(spawnedItemParent.gameObject, false);
    }

    public void Setup(GameObject inGameObject, string inItemName, bool inSpinnable = true)
    {
        Loading(true);
        // Each call adds another clone under the same parent; earlier clones are not removed here.
        GameObject spawnedObj = SharedUtils.Instance(inGameObject) as GameObject;
        spawnedObj.transform.parent = spawnedItemParent;
        spawnedObj.transform.localScale = SharedUtils.One;
        spawnedObj.transform.localPosition = SharedUtils.Zero;
        spawnedObj.transform.localRotation = SharedUtils.Identity;
        SharedUtils.SetLayerRecursively(spawnedObj, spawnedItemParent.gameObject.layer);
        labelName.text = inItemName;
        spinScript.enabled = inSpinnable;
        Loading(false);
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Loading(true) shows groupLoading and hides the item parent; Loading(false) does the reverse.
    /// </summary>
    private void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
        SharedUtils.SetActiveUI(spawnedItemParent.gameObject, !inValue);
    }

    #endregion

}
