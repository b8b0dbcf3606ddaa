/*
 * Represents a single music choice. Setup shows its icon at native pixel size and names the
 * GameObject after it. OnClick reports to UI_DenMusic, and each MUpdate lights highlight only
 * while this item is UI_DenMusic's current selection.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_DenMusicItem : ManagedBehaviour
{
    [System.Serializable]
    public class DenMusicItemInfo
    {
        public Texture Icon;
        public string Name;
    }

    public UITexture texture;
    public GameObject highlight;

    private DenMusicItemInfo denMusicItemInfo;

    //---------------------------------------------------
    public void Setup(DenMusicItemInfo inInfo)
    {
        denMusicItemInfo = inInfo;
        texture.mainTexture = denMusicItemInfo.Icon;
        texture.MakePixelPerfect();
        gameObject.name = inInfo.Name;
    }
    
    //---------------------------------------------------
    public override void MUpdate()
    {
        base.MUpdate();

        // This reads UI_DenMusic.instance every frame, so a UI_DenMusic must already have run
        // MAwake.
        bool selected = UI_DenMusic.instance.CurrentItemSelected == this;
        SharedUtils.SetActiveUI(highlight, selected);
    }

    //---------------------------------------------------
    public void OnClick()
    {
        UI_DenMusic.instance.ClickedMusic(this);
    }
}
