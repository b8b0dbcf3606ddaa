/*
 * Drives a multi-step pet purchase window: it builds one shop item per offered pet in a grid,
 * spawns a preview actor for the selected pet, and moves between a shop list, a customize
 * sub-window and a name-creation sub-window. Open loads the bundled window, then calls GotoMenu
 * before Setup, so a single offered pet skips straight to customizing. GotoMenu opens the
 * sub-windows asynchronously and finishes the camera move and button label in OnMenuDownloaded.
 * The static instance and spawnedPetInfo are shared with the customize window, which edits the
 * preview pet's colours through them.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

public class UI_Window_PetShop : UIWindow 
{
    /// <summary>
    /// Values run SHOP 0, CUSTOMIZE 1, CREATENAME 2; the explicit 2 matches the position CREATENAME
    /// would get anyway.
    /// </summary>
    public enum Menu
    {
        SHOP,
        CUSTOMIZE,
        CREATENAME = 2
    }

    /// <summary>
    /// Set when the window opens and cleared on close; the customize sub-window reaches
    /// spawnedPetInfo through it, so its selected pet is null whenever this window is closed.
    /// </summary>
    public static UI_Window_PetShop instance = null;

    public bool finishedSpawning
    {
        get;
        private set;
    }

    public ActorBase spawnedPetObject
    {
        get;
        private set;
    }

    /// <summary>
    /// Filled by the spawn callback in SpawnSelectedPet from the spawned actor's info and cleared
    /// before each new spawn; the customize window writes colour IDs straight into this object.
    /// </summary>
    public PetInfo spawnedPetInfo
    {
        get;
        private set;
    }

    [Header("Camera")]
    public TweenTransform tweenCamera;

    public Transform transformPetRight;

    public Transform transformPetLeft;

    [Header("SpawnedPet")]
    public Transform spawnedPetParent;

    public GameObject groupLoadingSpawnedPet;

    [Header("PetList")]
    public UIGrid grid;

    public UIScrollView scroll;

    [Header("Buttons")]
    public GameObject groupButtonNext;

    public UILabel labelButtonNext;

    public GameObject groupButtonPurchase;

    public GameObject groupButtonBack;

    [Header("Store")]
    public UI_ShopItem shopItemPrefab;

    /// <summary>
    /// Chart ID passed on to every shop item's Setup.
    /// </summary>
    private string _storeDefID;
    
    [Header("PriceTag")]
    public GameObject groupPriceTag;

    public UILabel labelPriceTag;

    public UISprite spriteCurrency;

    public UISprite spriteBG;

    [Header("Loading")]
    public GameObject groupLoading;

    private Menu currentMenu;

    /// <summary>
    /// Compared by reference against the entries of _infos in SpawnPets to decide which item is
    /// clicked first.
    /// </summary>
    private PurchasedItemInfo _initialSelection;
    private List<PurchasedItemInfo> _infos = new List<PurchasedItemInfo>();
    private List<UI_ShopItem> _builtShopItems = new List<UI_ShopItem>();

    /// <summary>
    /// The callback runs once the bundled window is available: it fetches the window by name, picks
    /// the first menu from the list size (one info gives CUSTOMIZE, more give SHOP), then runs
    /// Setup. Because the menu is chosen before Setup, the back-button check in GotoMenu still sees
    /// the previous _infos, which is empty on a first open.
    /// </summary>
    public static void Open(List<PurchasedItemInfo> inInfos, string inStoreChartDefID, PurchasedItemInfo inInitialSelection)
    {
        Action<UIWindow> action = delegate(UIWindow window)
        {
            var petShop = WindowManager.GetWindow("UI_Window_PetShop") as UI_Window_PetShop;

            instance = petShop;

            if (inInfos.Count == 1)
            {
                petShop.GotoMenu(UI_Window_PetShop.Menu.CUSTOMIZE);
            }
            else
            {
                petShop.GotoMenu(UI_Window_PetShop.Menu.SHOP);
            }

            petShop.Setup(inInfos, inStoreChartDefID, inInitialSelection);
        };

        GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_PetShop", action));
    }

    /// <summary>
    /// Wraps one info in a one-element list, so this overload always opens on CUSTOMIZE.
    /// </summary>
    public static void Open(PurchasedItemInfo inInfo, string inStoreChartDefID, PurchasedItemInfo inInitialSelection)
    {
        List<PurchasedItemInfo> purchasedItemInfoList = new List<PurchasedItemInfo>();

        purchasedItemInfoList.Add(inInfo);

        Open(purchasedItemInfoList, inStoreChartDefID, inInitialSelection);
    }

    /// <summary>
    /// Hides the HUD and its loading indicator while the shop is showing; OnClose restores HUD
    /// visibility.
    /// </summary>
    protected override void OnOpen()
    {
        base.OnOpen();

        instance = this;

        UI_HUD.instance.SetVisibility(false);

        UI_HUD.instance.Loading(false);
    }

    /// <summary>
    /// Both sub-windows are closed with the shop, and clearing instance makes the customize
    /// window's selectedPet return null.
    /// </summary>
    protected override void OnClose()
    {
        base.OnClose();

        WindowManager.CloseWindow("UI_Window_PetShop_CreateName", true);

        WindowManager.CloseWindow("UI_Window_PetShop_Customize", true);

        instance = null;

        UI_HUD.instance.SetVisibility(true);
    }

    /// <summary>
    /// The list is stored by reference, so ClearSpawnedPetButtons clearing _infos also empties the
    /// caller's list.
    /// </summary>
    public void Setup(List<PurchasedItemInfo> inInfos, string inStoreChartDefID, PurchasedItemInfo inInitialSelection)
    {
        _infos = inInfos;

        _initialSelection = inInitialSelection;

        Setup(inStoreChartDefID);
    }

    /// <summary>
    /// Records the store chart ID for the shop items and looks up its StoreDef before building the
    /// item buttons.
    /// </summary>
    private void Setup(string inStoreChartDefID)
    {
        _storeDefID = inStoreChartDefID;

        StoreDef storeDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(inStoreChartDefID);

        SpawnPets();
    }

    /// <summary>
    /// Instantiates one UI_ShopItem per info under the grid with a zeroed local transform, passes
    /// its position i to Setup, and keeps it in _builtShopItems for SetAllUnselected. After the
    /// loop the grid is flagged for layout and the scroll view reset, then the item whose info is
    /// _initialSelection is clicked to select it, so _initialSelection must be one of the objects
    /// in _infos.
    /// </summary>
    private void SpawnPets()
    {
        UI_ShopItem initialItem = null;

        for (int i = 0; i < _infos.Count; i++)
        {
            PurchasedItemInfo purchasedItemInfo = _infos[i];
            UI_ShopItem shopItem = SharedUtils.Instance(shopItemPrefab) as UI_ShopItem;
            shopItem.transform.parent = grid.transform;
            shopItem.transform.localPosition = SharedUtils.Zero;
            shopItem.transform.localScale = SharedUtils.One;
            shopItem.transform.localRotation = SharedUtils.Identity;
            // Items in this grid draw their inventory preview at 0.6 scale.
            shopItem.inventoryItemScale = 0.6f;
            shopItem.Setup(_storeDefID, purchasedItemInfo, i, null);
            _builtShopItems.Add(shopItem);
            if (purchasedItemInfo == _initialSelection)
            {
                initialItem = shopItem;
            }
        }

        grid.repositionNow = true;

        scroll.ResetPosition();

        initialItem.BtnClicked_Item();
    }

    /// <summary>
    /// Destroys the item objects under the grid and empties _infos.
    /// </summary>
    private void ClearSpawnedPetButtons()
    {
        SharedUtils.DestroyChildren(grid.transform);

        _infos.Clear();
    }

    /// <summary>
    /// Shows the loading overlay, then handles the menu. SHOP finishes at once: it closes both
    /// sub-windows, moves the camera right, sets the Next label, plays tween group 10 and hides
    /// loading. CREATENAME and CUSTOMIZE open their sub-window and leave loading visible until
    /// OnMenuDownloaded runs. Button visibility below is set immediately, before any sub-window has
    /// loaded.
    /// </summary>
    public void GotoMenu(Menu inMenu)
    {
        currentMenu = inMenu;

        Loading(true);

        switch (currentMenu)
        {
            case Menu.SHOP:
                WindowManager.CloseWindow("UI_Window_PetShop_Customize", true);
                WindowManager.CloseWindow("UI_Window_PetShop_CreateName", true);
                MoveCamera(transformPetRight);
                SetNextButtonLabel("28618");
                // Inside this case the condition is always true, so group 10 plays forward;
                // OnMenuDownloaded passes false for the other menus.
                UIUtils.PlayTweenGroup(base.gameObject, 10, currentMenu == Menu.SHOP);
                Loading(false);
                break;
            case Menu.CREATENAME:
                WindowManager.OpenWindow("UI_Window_PetShop_CreateName", OnMenuDownloaded);
                break;
            case Menu.CUSTOMIZE:
                WindowManager.OpenWindow("UI_Window_PetShop_Customize", OnMenuDownloaded);
                break;
            default:
                Dbg.Log("Menu not supported: " + currentMenu);
                break;
        }

        // Back shows on CREATENAME always and on CUSTOMIZE only when more than one pet is offered:
        // with 3 infos on CUSTOMIZE it shows, with 1 it stays hidden since there is no list to
        // return to. Next shows on SHOP and CUSTOMIZE, Purchase only on CREATENAME.
        bool showBackButton = (_infos.Count > 1 && currentMenu == Menu.CUSTOMIZE) || currentMenu == Menu.CREATENAME;

        SharedUtils.SetActiveUI(groupButtonBack, showBackButton);

        SharedUtils.SetActiveUI(groupButtonNext, currentMenu == Menu.SHOP || currentMenu == Menu.CUSTOMIZE);

        SharedUtils.SetActiveUI(groupButtonPurchase, currentMenu == Menu.CREATENAME);
    }

    /// <summary>
    /// Called by OpenWindow once a sub-window has loaded; it reads currentMenu at that moment, so
    /// if the menu changed again while loading, the later menu's branch runs. Each branch closes
    /// the other sub-window and moves the camera left, CUSTOMIZE also relabels Next, and loading is
    /// hidden in every case; SHOP falls to the logging default.
    /// </summary>
    private void OnMenuDownloaded(UIWindow inWindow)
    {
        UIUtils.PlayTweenGroup(base.gameObject, 10, currentMenu == Menu.SHOP);
        switch (currentMenu)
        {
            case Menu.CREATENAME:
                WindowManager.CloseWindow("UI_Window_PetShop_Customize", true);
                MoveCamera(transformPetLeft);
                break;
            case Menu.CUSTOMIZE:
                WindowManager.CloseWindow("UI_Window_PetShop_CreateName", true);
                MoveCamera(transformPetLeft);
                SetNextButtonLabel("28617");
                break;
            default:
                Dbg.Log("Menu not supported: " + currentMenu);
                break;
        }

        Loading(false);
    }

    /// <summary>
    /// The tween is rewound before playing so each call restarts it from its start point toward the
    /// new target.
    /// </summary>
    private void MoveCamera(Transform inTransform)
    {
        tweenCamera.from = tweenCamera.transform;

        tweenCamera.to = inTransform;

        tweenCamera.ResetToBeginning();

        tweenCamera.Play(true);
    }

    /// <summary>
    /// A coroutine, so callers must start it. It shows loading, destroys the previous preview,
    /// builds a default PetInfo from the item's def ID and waits on SharedUtils.SpawnPet run
    /// through GCR.instance. The callback zeroes the actor's local transform under spawnedPetParent
    /// and stores its info as spawnedPetInfo; loading is cleared only after the spawn coroutine
    /// ends.
    /// </summary>
    public IEnumerator SpawnSelectedPet(PurchasedItemInfo inInfo)
    {
        LoadingSpawnedPet(true);

        ClearSelectedSpawnedAvatar();

        PetInfo petInfo = PetInfo.CreateDefault(inInfo.def.defID);

        yield return GCR.instance.StartCoroutine(SharedUtils.SpawnPet(petInfo, spawnedPetParent, false, false, delegate(ActorBase tempSpawnedActorBase)
        {
            tempSpawnedActorBase.transform.localScale = SharedUtils.One;

            tempSpawnedActorBase.transform.localRotation = SharedUtils.Identity;

            tempSpawnedActorBase.transform.localPosition = SharedUtils.Zero;

            spawnedPetInfo = tempSpawnedActorBase.info as PetInfo;
        }));

        LoadingSpawnedPet(false);
    }

    /// <summary>
    /// Toggles the pet-specific loading group and the general loading overlay together.
    /// </summary>
    private void LoadingSpawnedPet(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoadingSpawnedPet, inValue);

        Loading(inValue);
    }

    /// <summary>
    /// After this, the customize window's selectedPet reads null until the next spawn's callback
    /// sets spawnedPetInfo.
    /// </summary>
    private void ClearSelectedSpawnedAvatar()
    {
        SharedUtils.DestroyChildren(spawnedPetParent);

        spawnedPetObject = null;

        spawnedPetInfo = null;
    }

    /// <summary>
    /// Next advances SHOP to CUSTOMIZE and CUSTOMIZE to CREATENAME; on CREATENAME it does nothing,
    /// and its button is hidden there.
    /// </summary>
    public void BtnClicked_Next()
    {
        switch (currentMenu)
        {
            case Menu.SHOP:
                GotoMenu(Menu.CUSTOMIZE);
                break;
            case Menu.CUSTOMIZE:
                GotoMenu(Menu.CREATENAME);
                break;
        }
    }

    /// <summary>
    /// Back reverses the steps: CUSTOMIZE to SHOP, CREATENAME to CUSTOMIZE; SHOP does nothing.
    /// </summary>
    public void BtnClicked_Back()
    {
        switch (currentMenu)
        {
            case Menu.CUSTOMIZE:
                GotoMenu(Menu.SHOP);
                break;
            case Menu.CREATENAME:
                GotoMenu(Menu.CUSTOMIZE);
                break;
        }
    }

    public void BtnClicked_Close()
    {
        Close();
    }

    public void BtnClicked_Purchase()
    {
        
    }

    /// <summary>
    /// inDefine is a localization key resolved through LocalizationChartData.
    /// </summary>
    private void SetNextButtonLabel(string inDefine)
    {
        labelButtonNext.text = LocalizationChartData.GetString(inDefine);
    }

    /// <summary>
    /// Clears the current state on every item built by SpawnPets.
    /// </summary>
    public void SetAllUnselected()
    {
        for (int i = 0; i < _builtShopItems.Count; i++)
        {
            _builtShopItems[i].SetCurrent(false);
        }
    }

    public void Loading(bool inValue)
    {
        SharedUtils.SetActiveUI(groupLoading, inValue);
    }
}
