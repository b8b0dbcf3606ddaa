/*
 * Drives one accessory entry in the avatar clothing or trade lists. Setup fills the name and
 * starts coroutines that load the attach-point icon and, if the accessory belongs to a set, a set
 * badge. MUpdate watches spriteBackground's visibility. When the entry becomes visible, Show loads
 * a 3D model under an "Attachment" child; when it is hidden, Hide destroys that child, so models
 * exist only for entries on screen. A click attaches the accessory to UI_AvatarViewer's spawned
 * player or detaches it. _attachedAcc records the result, and that choice sets the background
 * colour.
 */
using System.Collections;
using UnityEngine;

namespace FENSANOR.UI
{
    [ManagedBehaviourManager("WindowManager")]
    public class UI_AvatarAccessoryItem : ManagedBehaviour
    {
        private ActorMeshAttachedAccessory _attachedAcc;
        public UITexture labelAttachPoint;
        public UILabel labelName;
        private GameObject _clone;
        /// <summary>
        /// True only while a loaded model under the attachment child is kept.
        /// </summary>
        private bool _spawnedClone;
        /// <summary>
        /// Visibility seen at the last MUpdate, used to detect changes.
        /// </summary>
        private bool _isVisible;
        public UIWidget background;
        public UISprite spriteBackground;

        public GameObject groupIsPartOfSet;
        public UITexture textureIsPartOfset;
        public GameObject groupIsSocial;
        public GameObject groupNewInventoryItem;

        /// <summary>
        /// Frame of the last click handled, so at most one click per frame starts work.
        /// </summary>
        private int _frameCount;
        private AvatarAccessoryInfo _accessoryInfo;
        private int _inventoryIndex;
        public UITexture icon;
        private UI_Window_AvatarClothing _clothingWindow;
        public GameObject groupLoading;
        private GameObject _attachGameObject;
        private Color _selectedColor = SharedUtils.SetColor(0, 181, 255);

        public bool isLoading { get; private set; }

        private bool _accessoryIsAttached
        {
            // ReferenceEquals tests the plain reference and skips any == overload, so any non-null
            // object counts as attached.
            get { return !ReferenceEquals(_attachedAcc, null); }
        }

        public AvatarAccessoryInfo AccessoryInfo
        {
            get { return _accessoryInfo; }
        }

        public int InventoryIndex
        {
            get { return _inventoryIndex; }
        }

        public UI_Window_Trade TradeWindow { get; private set; }

        public override void MAwake()
        {
            base.MAwake();
            // _clothingWindow stays null when no customizer instance exists at MAwake.
            if (UI_AvatarCustomizer.instance != null)
            {
                _clothingWindow = UI_AvatarCustomizer.instance.windowClothing;
            }

            // The attachment child takes this item's layer so the model renders with it; Show
            // rebuilds the child if Hide destroyed it.
            if (_attachGameObject == null)
            {
                _attachGameObject = new GameObject("Attachment");
                _attachGameObject.transform.parent = gameObject.transform;
                _attachGameObject.transform.localPosition = SharedUtils.Zero;
                _attachGameObject.transform.localRotation = SharedUtils.Identity;
                _attachGameObject.transform.localScale = SharedUtils.One;
                _attachGameObject.SetLayerRecursively(gameObject.layer);
            }
        }

        public override void MOnDisable()
        {
            base.MOnDisable();
            isLoading = false;
        }

        public void Setup(AvatarAccessoryInfo inInfo, int index)
        {
            _accessoryInfo = inInfo;
            _inventoryIndex = index;

            var accessoryDef = _accessoryInfo.def as AvatarAccessoryDef;
            labelName.text = LocalizationChartData.GetString(accessoryDef.localizedNameID);
            var attachPoint = accessoryDef.attachPoint;

            GCR.instance.StartCoroutine(SetIcon(attachPoint));
            GCR.instance.StartCoroutine(CheckIfSet(accessoryDef));

            // Names longer than 23 characters, e.g. 24, switch to ShrinkContent in a fixed 225 by
            // 60 box; 23 characters keep the current settings.
            if (labelName.text.Length > 23)
            {
                labelName.overflowMethod = UILabel.Overflow.ShrinkContent;
                labelName.width = 225;
                labelName.height = 60;
            }

            // The GameObject takes the localized name as its own name.
            name = labelName.text;

            // Only the one listed level ID tints the background; UpdateBackgroundColor later
            // overwrites this colour.
            switch (SingletonManagerBase<LevelManager>.instance.currentLevelID)
            {
                case "21886":
                    var purple = SharedUtils.SetColor(235, 204, 255);
                    spriteBackground.color = purple;
                    break;
            }
        }

        private IEnumerator CheckIfSet(AvatarAccessoryDef inDef)
        {
            if (!ReferenceEquals(inDef, null) && !ReferenceEquals(inDef.BelongsToSetDef, null))
            {
                var setImageDef =
                    ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(inDef.BelongsToSetDef.iconDefID,
                        true);
                Texture2D myTex = null;
                // Waits for the bundle load to finish so myTex holds the callback's texture before
                // it is used.
                yield return
                    GCR.instance.StartCoroutine(
                        SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath(setImageDef.bundleID,
                            (Texture2D loadedTex) => { myTex = loadedTex; }));

                if (textureIsPartOfset != null)
                {
                    textureIsPartOfset.mainTexture = myTex;
                    textureIsPartOfset.MakePixelPerfect();
                }
                // The set group is shown even when textureIsPartOfset is missing; a null def or no
                // set hides it.
                SharedUtils.SetActiveUI(groupIsPartOfSet, true);
            }
            else
            {
                SharedUtils.SetActiveUI(groupIsPartOfSet, false);
            }
        }

        private IEnumerator SetIcon(ActorMeshAccessoryAttachPoint inAttachpoint)
        {
            var sortDef = AvatarAccessorySortChartData.GetDefWithAttachPoint(inAttachpoint);
            var imageDef = ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID(sortDef.imageRef, true);
            Texture asset = null;
            var path = imageDef.bundleID;
            yield return
                GCR.instance.StartCoroutine(
                    SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath(path,
                        (Texture loadedAsset) => { asset = loadedAsset; }));
            // The icon is applied only when the load returned a texture and the widget exists;
            // MakePixelPerfect sizes the widget to that texture.
            if (asset != null && labelAttachPoint != null)
            {
                labelAttachPoint.mainTexture = asset;
                labelAttachPoint.MakePixelPerfect();
            }
        }

        public override void MUpdate()
        {
            base.MUpdate();

            var inView = spriteBackground.isVisible;
            // Acts only on a change of visibility, so Show or Hide runs once per transition, not
            // every frame.
            if (_isVisible != inView)
            {
                if (inView)
                {
                    StartCoroutine(Show());
                }
                else
                {
                    Hide();
                }
                _isVisible = inView;
            }
        }

        private IEnumerator Show()
        {
            if (_attachGameObject == null)
            {
                _attachGameObject = new GameObject("Attachment");
                _attachGameObject.transform.parent = gameObject.transform;
                _attachGameObject.transform.localPosition = SharedUtils.Zero;
                _attachGameObject.transform.localRotation = SharedUtils.Identity;
                _attachGameObject.transform.localScale = SharedUtils.One;
                _attachGameObject.SetLayerRecursively(gameObject.layer);
            }

            if (!_spawnedClone)
            {
                Loading(true);
                yield return
                    GCR.instance.StartCoroutine(SharedUtils.GetModel(_attachGameObject, null,
                        _accessoryInfo.def, _accessoryInfo.color1DefID, _accessoryInfo.color2DefID,
                        _accessoryInfo.color3DefID, _accessoryInfo.color4DefID,
                        true, true, true));
                // If the entry scrolled out while loading, Hide found no kept model, so the model
                // just built is destroyed here; otherwise it is kept for Hide.
                if (!_isVisible)
                {
                    Destroy(_attachGameObject);
                }
                else
                {
                    _spawnedClone = true;
                }
                Loading(false);
            }
        }

        private void Hide()
        {
            if (_spawnedClone)
            {
                Destroy(_attachGameObject);
                _spawnedClone = false;
            }
        }

        public void Setup(UI_Window_Trade inTradeWindow, AvatarAccessoryInfo inItemInfo)
        {
            TradeWindow = inTradeWindow;
            _accessoryInfo = inItemInfo;

            // Only a trade window adds a drag component, limited to vertical dragging.
            if (inTradeWindow)
            {
                var drag = gameObject.AddComponent<UI_DragItem>();
                drag.restriction = UIDragDropItem.Restriction.Vertical;
            }

            // Calls the main Setup with the current _inventoryIndex value, since this overload
            // takes none.
            Setup(inItemInfo, _inventoryIndex);
        }

        public void External_UpdateSelectedVisuals()
        {
            UpdateSelectedVisuals();
        }

        private void UpdateSelectedVisuals()
        {
            GCR.instance.StartCoroutine(WaitForAccessories());
        }

        private IEnumerator WaitForAccessories()
        {
            // Polls once per frame until the viewer reports it has finished spawning, so the
            // player's accessories exist before the lookup.
            while (!UI_AvatarViewer.instance.finishedSpawning)
            {
                yield return null;
            }

            ActorMeshAttachedAccessory attachedAccInfo;
            // For this one level ID the attachment is found by inventory id, in any other level by
            // the full info.
            if (SingletonManagerBase<LevelManager>.instance.currentLevelID == "21886")
            {
                attachedAccInfo = UI_AvatarViewer.instance.spawnedPlayer.GetAttachedAccessoryWithInvId(_accessoryInfo.invId);
            }
            else
            {
                attachedAccInfo = UI_AvatarViewer.instance.spawnedPlayer.GetAttachedAccessoryWithInfo(_accessoryInfo);
            }

            _attachedAcc = attachedAccInfo;
            UpdateBackgroundColor();
        }

        public void OnClick()
        {
            // A second click in the same frame is ignored.
            if (_frameCount != Time.frameCount)
            {
                GCR.instance.StartCoroutine(OnClickCoroutine());
                _frameCount = Time.frameCount;
            }
        }

        private void UpdateBackgroundColor()
        {
            if (_accessoryIsAttached)
            {
                spriteBackground.color = _selectedColor;
            }
            else
            {
                spriteBackground.color = SharedUtils.SetColor(255, 237, 204);
            }
        }

        private IEnumerator OnClickCoroutine()
        {
            // In a trade window a click neither attaches nor detaches, but the visuals update and
            // the new-item marker below still runs.
            if (TradeWindow)
            {
            }
            else if (_accessoryIsAttached)
            {
                Detach();
            }
            else
            {
                // Waits for the attach to finish so the clothing window refreshes with the new
                // state.
                yield return GCR.instance.StartCoroutine(Attach());
            }

            if (_clothingWindow != null)
            {
                _clothingWindow.UpdateAccessoryItemVisuals();
            }

            // The new-item marker is hidden after any handled click.
            SharedUtils.SetActiveUI(groupNewInventoryItem, false);
        }

        private IEnumerator Attach()
        {
            Dbg.Log("Attached Accessory");
            Loading(true);

            // The callback stores the attachment the player returns, which decides the next
            // click's path.
            yield return GCR.instance.StartCoroutine(UI_AvatarViewer.instance.spawnedPlayer.AttachAccessoryWithInfo(
                _accessoryInfo, (ActorMeshAttachedAccessory nAttachedAcc) => { _attachedAcc = nAttachedAcc; }, true));
            Loading(false);
            SingletonManagerBase<AudioManager>.instance.PlaySound("17960");

            _clothingWindow.OnAccessoryAttached();
        }

        private void Detach()
        {
            UI_AvatarViewer.instance.spawnedPlayer.RemoveAttachedAccessory(_attachedAcc);
            // The remove comes first, then the player refreshes its attached accessories for the
            // current mesh.
            UI_AvatarViewer.instance.spawnedPlayer.UpdateAttachedAccessoriesForCurrentMesh();
            SingletonManagerBase<AudioManager>.instance.PlaySound("17959");
            // Clearing the reference makes the next click attach again and sets the unselected
            // colour below.
            _attachedAcc = null;
            UpdateBackgroundColor();
            _clothingWindow.OnAccessoryDetached();
        }

        private void Loading(bool InBool)
        {
            if (icon != null)
            {
                // The icon is hidden while loading and the loading group shows in its place.
                SharedUtils.SetActiveUI(icon.gameObject, !InBool);
            }

            isLoading = InBool;

            SharedUtils.SetActiveUI(groupLoading, InBool);
        }
    }
}
