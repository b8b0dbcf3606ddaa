/*
 * Shows saved camera photos as pages of thumbnails in a paged scroll view, with page dots that
 * follow the centred page and a delete mode for selected photos. InitPhotos rebuilds everything:
 * it clears photos and pages, loads pictures through UI_Window_JamCam, creates pages and one item
 * per saved picture, creates dots and centres page 0. Items report their selection back through
 * AddToSelectedItemList and RemoveFromSelectedItemList, which keep the delete button label and
 * enabled state current. MUpdate toggles the default and delete groups and the empty and photos
 * groups every frame from mode and the static activePhotos count.
 */
using UnityEngine;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_PhotoAlbum : UIWindow 
{
    public enum AlbumMode
    {
        Default = 0,
        Delete = 1
    }

    [System.Serializable]
    public class PageDots
    {
        public UI_PhotoAlbum_PageDot pageDotObject;

        public UIGrid pageDotGrid;

        /// <summary>
        /// Dots are indexed by page number, matching UI_PhotoAlbum_Page.pageNumber.
        /// </summary>
        public List<UI_PhotoAlbum_PageDot> _pageDotList = new List<UI_PhotoAlbum_PageDot> ();
    }

    [System.Serializable]
    public class DeleteMode
    {
        public UIButton buttonDelete;

        public UILabel labelDeleteButton;
    }

    [System.Serializable]
    public class Focus
    {
        public UIWindow windowFocus;

        public UITexture textureFocus;
    }

    public UIScrollView scrollView;

    public UI_PhotoAlbum_Page photoAlbumPagePrefab;

    public UI_Btn_PhotoAlbum_Item photoItemPrefab;

    /// <summary>
    /// Static, so shared by every album. SpawnPhotos puts picture i on page i / photosPerPage, so
    /// the saved pictures must fit in albumPages × photosPerPage slots, 1 × 6 = 6 by default.
    /// </summary>
    public static int albumPages = 1;
    public static int photosPerPage = 6;

    private int _photosAvailable;

    private List<UI_Btn_PhotoAlbum_Item> _photoList = new List<UI_Btn_PhotoAlbum_Item> ();

    /// <summary>
    /// Items picked for deletion, in the order they were picked.
    /// </summary>
    private List<UI_Btn_PhotoAlbum_Item> _selectedPhotoList = new List<UI_Btn_PhotoAlbum_Item>();

    public GameObject groupNoPhotos;

    public GameObject groupPhotos;

    private List<UIGrid> _albumPages = new List<UIGrid>();

    public UILabel labelSelectAll;

    public UIGrid albumGrid;

    public UICenterOnChild centerOnChild;

    /// <summary>
    /// Reset to 0 in SpawnPhotos and decremented on each successful delete; MUpdate uses it to
    /// choose between the empty and photos groups.
    /// </summary>
    public static int activePhotos;

    private bool _selectAll = false;

    [SerializeField] private PageDots pageDots;
    private int pageCount;

    public GameObject groupDefault;
    public GameObject groupDelete;

    public AlbumMode mode = AlbumMode.Default;

    [SerializeField] private DeleteMode deleteMode;

    [SerializeField] private Focus focus;

    /// <summary>
    /// Rebuilds the album, tweens the HUD out, and sends an analytics event only if an analytics
    /// manager exists.
    /// </summary>
    protected override void OnOpen ()
    {
        base.OnOpen ();

        InitPhotos();

        UI_HUD.instance.TweenOut();
        if (AnalyticsManager.instance != null)
        {
            AnalyticsDef myPhotosEvent = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17471", true);
            AnalyticsManager.instance.AJEvent(myPhotosEvent);
        }
    }

    /// <summary>
    /// ClearPhotos runs first because it finds photo objects through _albumPages, which ClearPages
    /// empties. Mode returns to Default and page 0 is centred, which needs at least one page;
    /// SpawnPhotos creates them while albumPages is 1 or more.
    /// </summary>
    public void InitPhotos()
    {
        ClearPhotos();
        ClearPages();

        SpawnPhotos();

        SpawnPageDots();

        mode = AlbumMode.Default;

        GoToPage(0);
    }
    
    /// <summary>
    /// Tweens the HUD back in and unselects every item.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();

        UI_HUD.instance.TweenIn ();

        DeselectAll();
    }

    public override void MUpdate() 
    {
        base.MUpdate();

        SharedUtils.SetActiveUI(groupDefault, mode == AlbumMode.Default);
        SharedUtils.SetActiveUI(groupDelete, mode == AlbumMode.Delete);

        SharedUtils.SetActiveUI(groupNoPhotos, activePhotos == 0);
        SharedUtils.SetActiveUI(groupPhotos, activePhotos > 0);
    }

    /// <summary>
    /// Destroys the photo and page objects, so each open builds them again through InitPhotos.
    /// </summary>
    public override void MOnDisable() 
    {
        base.MOnDisable();

        ClearPhotos();

        ClearPages();
    }

    /// <summary>
    /// Subscribed once so the page dots follow whichever page the centring component settles on.
    /// </summary>
    public override void MStart()
    {
        base.MStart();

        centerOnChild.onCenter += OnButtonCentered;
    }

    /// <summary>
    /// Creates any missing pages up to albumPages, numbering each by its index and flagging its
    /// grid for layout, then one item per entry of UI_Window_JamCam.picturesSaved, set up with that
    /// index. Example: with 6 per page, index 4 goes to page 0 (4 / 6 = 0) and index 7 to page 1.
    /// The scroll view is reset only when there is more than one page.
    /// </summary>
    private void SpawnPhotos()
    {
        UI_Window_JamCam.LoadPhotos(true);

        while (_albumPages.Count < albumPages)
        {
            UI_PhotoAlbum_Page page = SharedUtils.Instance(photoAlbumPagePrefab) as UI_PhotoAlbum_Page;
            
            page.transform.parent = albumGrid.transform;
            page.transform.localPosition = SharedUtils.Zero;
            page.transform.localScale = SharedUtils.One;
            page.transform.localRotation = SharedUtils.Identity;

            UIGrid pageGrid = page.gameObject.GetComponent<UIGrid>();
            
            pageGrid.repositionNow = true;
            page.pageNumber = _albumPages.Count;
            
            _albumPages.Add(pageGrid);
        }

        activePhotos = 0;

        for (int i = 0; i < UI_Window_JamCam.picturesSaved.Length; i++)
        {
            int pageIndex = i / photosPerPage;

            UI_Btn_PhotoAlbum_Item photoItem = SharedUtils.Instance(photoItemPrefab) as UI_Btn_PhotoAlbum_Item;
            
            photoItem.transform.parent = _albumPages[pageIndex].gameObject.transform;
            photoItem.transform.localPosition = SharedUtils.Zero;
            photoItem.transform.localScale = SharedUtils.One;
            photoItem.transform.localRotation = SharedUtils.Identity;
            photoItem.Setup(this, i);
            
            _photoList.Add(photoItem);
        }
        
        if (albumPages > 1)
        {
            scrollView.ResetPosition();
        }

        RepositionGrids();

        Invoke("CenterOnFirstPage", 0.2f);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries still to be visited.
    /// </summary>
    private void ClearPages()
    {
        for (int i = _albumPages.Count - 1; i >= 0; i--)
        {
            UIGrid pageGrid = _albumPages[i];
            
            _albumPages.RemoveAt(i);
            
            Destroy(pageGrid.gameObject);
        }
    }

    /// <summary>
    /// Unity's Destroy takes effect at the end of the frame, so the children stay in place while
    /// the loop indexes them by position.
    /// </summary>
    private void ClearPhotos()
    {
        for (int j = 0; j < _albumPages.Count; j++)
        {
            UIGrid pageGrid = _albumPages[j];
            Transform pageTransform = pageGrid.transform;
            int childCount = pageTransform.childCount;
            
            for (int i = 0; i < childCount; i++)
            {
                Transform child = pageTransform.GetChild(i);
                
                Destroy(child.gameObject);
            }
        }
        
        _photoList.Clear();
    }

    /// <summary>
    /// Enters delete mode, then for each selected item deletes the file named pictureName followed
    /// by the item's index, decrementing activePhotos only on success. In both outcomes the
    /// thumbnail texture is cleared and the index collected: picking items 1 and 4 deletes
    /// pictureName+"1" and pictureName+"4" and passes [1, 4] to UI_Window_JamCam.DeletePhotos.
    /// Afterwards items are unselected, grids laid out again, and the selection emptied so the
    /// label shows (0) and the button is disabled.
    /// </summary>
    public void BtnClicked_DeletePhotos()
    {
        mode = AlbumMode.Delete;

        List<int> photoIndexes = new List<int>();

        for (int i = 0; i < _selectedPhotoList.Count; i++)
        {
            UI_Btn_PhotoAlbum_Item currentPhoto = _selectedPhotoList[i];
            int photoIndex = currentPhoto.index;

            // Delete Photo
            if (SharedUtils.Delete(UI_Window_JamCam.pictureName + _selectedPhotoList [i].index))
            {
                Dbg.LogWarning("Deleted photo " + photoIndex + " successfully");

                activePhotos--;
            }
            else
            {
                Dbg.LogError("Failed to delete photo: " + photoIndex);
            }
            
            currentPhoto.texturePhoto.mainTexture = null;
            
            photoIndexes.Add(photoIndex);
        }
        
        UI_Window_JamCam.DeletePhotos(photoIndexes);

        DeselectAll();
        RepositionGrids();
        _selectedPhotoList.Clear();
        UpdateSelectedItemCount();
    }

    /// <summary>
    /// Returns to Default mode and empties the selection.
    /// </summary>
    public void BtnClicked_CancelDeletePhotos()
    {
        mode = AlbumMode.Default;

        _selectedPhotoList.Clear ();

        DeselectAll ();
    }

    /// <summary>
    /// Opens the focus sub-window and shows the given texture in it.
    /// </summary>
    public void FocusImage(Texture inTexture)
    {
        focus.windowFocus.Open();

        focus.textureFocus.mainTexture = inTexture;

        AudioManager.instance.PlaySound("20947");
    }

    public void AddToSelectedItemList(UI_Btn_PhotoAlbum_Item photo)
    {
        _selectedPhotoList.Add(photo);
        
        UpdateSelectedItemCount();
    }

    public void RemoveFromSelectedItemList(UI_Btn_PhotoAlbum_Item photo)
    {
        _selectedPhotoList.Remove(photo);
        
        UpdateSelectedItemCount();
    }

    /// <summary>
    /// The label reads the localized delete text followed by the count in brackets, so three
    /// selected items give "(3)" after the text; the button component is disabled at zero.
    /// </summary>
    private void UpdateSelectedItemCount()
    {
        string deleteText = LocalizationChartData.GetString("2594");
        deleteMode.labelDeleteButton.text = deleteText + " (" + _selectedPhotoList.Count + ")";
        deleteMode.buttonDelete.enabled = (_selectedPhotoList.Count > 0);
    }

    /// <summary>
    /// Toggles between selecting and unselecting all. Selecting skips items already selected and
    /// items with no texture, such as photos whose texture was cleared by a delete. The label
    /// switches between two localized strings.
    /// </summary>
    public void BtnClicked_SelectAll()
    {
        _selectAll = !_selectAll;

        if (_selectAll)
        {
            for (int i = 0; i < _photoList.Count; i++)
            {
                if (!_photoList [i].isSelected && _photoList [i].texturePhoto.mainTexture != null)
                {
                    _photoList [i].SetSelected (true);
                }
            }
            
            labelSelectAll.text = LocalizationChartData.GetString ("17626");
        }
        else
        {
            DeselectAll();
            
            labelSelectAll.text = LocalizationChartData.GetString ("17627");
        }
    }

    /// <summary>
    /// Also resets _selectAll so the next Select All press selects again.
    /// </summary>
    public void DeselectAll()
    {
        for (int i = 0; i < _photoList.Count; i++)
        {
            if (_photoList[i].isSelected)
            {
                _photoList[i].SetSelected(false);
            }
        }
        
        _selectAll = false;
    }

    private void RepositionGrids()
    {
        for (int i = 0; i < _albumPages.Count; i++)
        {
            _albumPages[i].repositionNow = true;
        }
    }

    /// <summary>
    /// pageCount holds the last page index, not the count: with 1 page it is 0 and no dots are
    /// made; with 3 pages it is 2 and dots 0 to 2 are created.
    /// </summary>
    private void SpawnPageDots()
    {
        ClearPageDots();
        
        pageCount = _albumPages.Count - 1;
        
        if (pageCount > 0)
        {
            for (int i = 0; i <= pageCount; i++)
            {
                UI_PhotoAlbum_PageDot pageDot = SharedUtils.Instance(pageDots.pageDotObject) as UI_PhotoAlbum_PageDot;
                pageDot.transform.parent = pageDots.pageDotGrid.transform;
                pageDot.transform.localPosition = SharedUtils.Zero;
                pageDot.transform.localScale = SharedUtils.One;
                pageDot.transform.localRotation = SharedUtils.Identity;
                pageDot.Setup(this, i);
                pageDots._pageDotList.Add(pageDot);
            }
            
            pageDots.pageDotGrid.repositionNow = true;
        }
    }

    /// <summary>
    /// Unselects every dot and selects the one matching the centred page's pageNumber; skipped when
    /// nothing is centred or when there is only one page and so no dots exist.
    /// </summary>
    private void OnButtonCentered(GameObject centeredPage)
    {
        if (centeredPage)
        {
            ResetPageDots();
            
            UI_PhotoAlbum_Page page = centeredPage.GetComponent<UI_PhotoAlbum_Page>();
            
            if (pageCount > 0)
            {
                pageDots._pageDotList[page.pageNumber].SetSelected(true);
            }
        }
    }

    private void ResetPageDots()
    {
        for (int i = 0; i < pageDots._pageDotList.Count; i++)
        {
            pageDots._pageDotList[i].SetSelected(false);
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so indexing children by position stays valid
    /// during the loop.
    /// </summary>
    private void ClearPageDots()
    {
        int childCount = pageDots.pageDotGrid.transform.childCount;
        
        for (int i = 0; i < childCount; i++)
        {
            Transform child = pageDots.pageDotGrid.transform.GetChild(i);
            
            Destroy(child.gameObject);
        }
        
        pageDots._pageDotList.Clear();
    }

    /// <summary>
    /// inPageNumber must be from 0 to the number of pages minus one.
    /// </summary>
    public void GoToPage(int inPageNumber)
    {
        centerOnChild.CenterOn (_albumPages [inPageNumber].transform);
    }

    /// <summary>
    /// Opens the camera window and closes the album.
    /// </summary>
    public void BtnClicked_OpenJamCam()
    {
        WindowManager.OpenWindow("UI_Window_JamCam");

        Close();
    }
}
