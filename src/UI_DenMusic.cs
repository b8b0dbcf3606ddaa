/*
 * Holds a static instance set in MAwake and repositions the music grid once the first frame after
 * MStart ends. It records which UI_DenMusicItem was last clicked, and items compare themselves
 * against that selection to show their highlight.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_DenMusic : ManagedBehaviour
{
    public static UI_DenMusic instance;

    public UIGrid musicItemGrid;
    public UI_DenMusicItem musicItemPrefab;

    private UI_DenMusicItem currentItemSelected;

    public UI_DenMusicItem CurrentItemSelected
    {
        get { return currentItemSelected; }
    }

    //---------------------------------------------------
    public override void MAwake()
    {
        base.MAwake();

        // Items read this static field every frame. A later UI_DenMusic replaces it.
        instance = this;
    }

    //---------------------------------------------------
    public override void MStart()
    {
        base.MStart();

        GCR.instance.StartCoroutine(GetMusicInfo());
    }

    //---------------------------------------------------
    IEnumerator GetMusicInfo()
    {
        // Runs on GCR and repositions the grid only after the frame has ended.
        yield return new WaitForEndOfFrame();

        musicItemGrid.Reposition();
    }

    //---------------------------------------------------
    IEnumerator AddMusic()
    {
        yield return null;
    }

    //---------------------------------------------------
    public void ClickedMusic(UI_DenMusicItem inMusicItem)
    {
        // The last click wins. Clicking the same item again keeps it selected, and no code shown
        // here clears the selection.
        currentItemSelected = inMusicItem;

        Dbg.Log("clicked: " + inMusicItem.gameObject.name);
    }


}
