/*
 * One entry in the account login list: it shows the account's name, marks whether it is current,
 * and keeps a preview avatar only while its background sprite is visible. Setup must run first
 * because it stores the account and window that the selection checks, the spawning and the click
 * handlers use. MUpdate watches the sprite's visibility and calls Show or Hide on each change, so
 * entries out of view hold no avatar. Once Core has loaded, a loop plays a PickMe animation on the
 * spawned avatar at random intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_Btn_AccountSelect : ManagedBehaviour
{
    /// <summary>
    /// Null while hidden; set by Show and cleared by Hide.
    /// </summary>
    private ActorBase _spawnedAvatar;
    public ActorInfo avatarInfo { get; set; }
    public ActorBase spawnedAvatar
    {
        get { return _spawnedAvatar; }
    }
    /// <summary>
    /// Filled through GetAvatarInfo's out parameter and applied as override accessories when
    /// spawning.
    /// </summary>
    private List<AvatarAccessoryInfo> _avatarAccessories;

    public Transform avatarParent;

    private bool _avatarIsSpawned = false;

    public bool avatarLoaded = false;

    public UISprite spriteBackground;
    /// <summary>
    /// Last visibility seen, so Show and Hide run only on transitions.
    /// </summary>
    private bool _isVisible = false;
    /// <summary>
    /// Created once by SpawnAttachPoint and reused for each later spawn.
    /// </summary>
    private GameObject _attachGameObject;


    public GameObject groupNameLabel;
    public GameObject groupIsCurrent;
    public GameObject groupIsReadyForLogin;

    public Transform tweenTransform;

    public AccountListItem account;

    public GameObject groupLoading;
    public UIButton button;

    public UILabel label;
    public GameObject DeleteBtn;

    private UI_Window_Account_Login _window;

    private bool _isSelected = false;
    /// <summary>
    /// True for guest accounts or for the account currently logged in.
    /// </summary>
    private bool _isReadyForLogin = false;

    public void Setup(AccountListItem accountItem, UI_Window_Account_Login inWindow)
    {
        DeleteBtn.SetActive(false);
        account = accountItem;
        _window = inWindow;
        avatarInfo = accountItem.GetAvatarInfo(out _avatarAccessories);

        label.text = accountItem.GetUsernameForDisplay();
        string name = label.text;
        gameObject.name = name;

        UpdateIsSelected();
        UpdateIsReadyForLogin();
    }

    public override void MStart()
    {
        base.MStart();
        StartCoroutine(RandomPickMeAnim());
    }

    public override void MUpdate()
    {
        base.MUpdate();



        bool v = spriteBackground.isVisible;

        if (_isVisible != v)
        {
            if (v)
            {
                Show();
            }
            else
            {
                Hide();
            }
            _isVisible = v;
        }
    }

    IEnumerator ShowCloseBtn ( )
    {
        yield return null;
        DeleteBtn.SetActive(true);
    }



    /// <summary>
    /// Compares against the window's selected account, or against its saved username when nothing
    /// is selected; the selected entry shows its delete button a frame later and all others hide
    /// it.
    /// </summary>
    public void UpdateIsSelected()
     {
         _isSelected = false;

         if( _window.SelectedAccount != null )
         {
             _isSelected = account.Username == _window.SelectedAccount.Username;
         }
         else
         {
             // this is in the case where the window was closed without explicitly selecting a new account.
             _isSelected = ( account.Username == _window.SavedUsername );
         }

         SharedUtils.SetActiveUI( groupIsCurrent, _isSelected );

         if ( _isSelected )
         {
            GCR.instance.StartCoroutine( ShowCloseBtn() );
         }

         else
         {
             DeleteBtn.SetActive ( false );
              
         }
     }


    public void UpdateIsReadyForLogin()
    {
        AccountListItem loggedInAccount = SingletonManagerBase<AccountListManager>.instance.GetCurrentAccount();

        bool loggedIn = false;
        if (loggedInAccount != null)
        {
            loggedIn = SingletonManagerBase<AccountListManager>.instance.GetCurrentAccount().Username == account.Username;
        }

        bool isGuest = account.IsGuest;
        _isReadyForLogin = isGuest || loggedIn;
    }



    /// <summary>
    /// Creates a child with zero position, identity rotation and unit scale on avatarParent's
    /// layer; later calls reuse it.
    /// </summary>
    private void SpawnAttachPoint()
    {
        if (_attachGameObject == null)
        {
            _attachGameObject = new GameObject("Attachment");
            _attachGameObject.transform.parent = avatarParent;
            _attachGameObject.transform.localPosition = SharedUtils.Zero;
            _attachGameObject.transform.localRotation = SharedUtils.Identity;
            _attachGameObject.transform.localScale = SharedUtils.One;

            SharedUtils.SetLayerRecursively(_attachGameObject, avatarParent.gameObject.layer);
        }
    }

    /// <summary>
    /// Spawns only when no avatar exists and avatarInfo is set, showing the loading state until the
    /// callback; an existing avatar is just reactivated.
    /// </summary>
    private void Show()
    {
        SpawnAttachPoint();

        if (spawnedAvatar == null)
        {
            if (avatarInfo != null)
            {
                Loading(true);

                _spawnedAvatar = AvatarManager.CreateAvatarNow("26494", avatarInfo, Vector3.zero, Quaternion.identity, delegate (ActorInfo createdInfo)
                {
                    Loading(false);

                    // Hide may have destroyed and cleared the avatar before this callback runs.
                    if (_spawnedAvatar != null)
                    {
                        SharedUtils.SetActive(_spawnedAvatar.gameObject, true);
                    }
                });

                _spawnedAvatar.transform.SetLayer(_attachGameObject.layer);
                _spawnedAvatar.transform.parent = _attachGameObject.transform;
                _spawnedAvatar.transform.localPosition = SharedUtils.Zero;
                _spawnedAvatar.transform.localRotation = SharedUtils.Identity;
                _spawnedAvatar.transform.localScale = SharedUtils.One;

                _spawnedAvatar.overrideAccessories = _avatarAccessories;

                GCR.instance.StartCoroutine(AdjustAvatarParticles());
            }
        }
        else
        {
            SharedUtils.SetActive(_spawnedAvatar.gameObject, true);
        }
    }

    /// <summary>
    /// Waits until the mesh has finished building accessories, then stops every particle system
    /// under the avatar.
    /// </summary>
    IEnumerator AdjustAvatarParticles()
    {
        while (_spawnedAvatar == null || _spawnedAvatar.Mesh == null || !_spawnedAvatar.Mesh.finishedBuildingAccessories)
        {
            yield return null;
        }

        ParticleSystem[] particles = _spawnedAvatar.gameObject.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i] != null)
            {
                particles[i].Stop();
            }
        }
    }

    private void Hide()
    {
        if (_spawnedAvatar != null)
        {
            GameObject.Destroy(_spawnedAvatar.gameObject);
            _spawnedAvatar = null;
        }

    }

    public void Loading(bool inBool)
    {
        SharedUtils.SetActiveUI(groupLoading, inBool);

        if (button != null)
        {
            // The button stays disabled while loading.
            button.isEnabled = !inBool;
        }
    }

    public bool isLoading
    {
        get
        {
            return groupLoading.activeSelf;
        }
    }


    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so the wait is a whole number of
    /// seconds from 2 to 14.
    /// </summary>
    public IEnumerator RandomPickMeAnim()
    {
        while (!Core.loaded)
        {
            yield return null;
        }

        while (true)
        {
            yield return new WaitForSeconds(Random.Range(2, 15));

            if (_spawnedAvatar != null)
            {
                _spawnedAvatar.Mesh.PlayAnim("PickMe", true);
            }

            yield return null;
        }
    }

    public void BtnClicked_AccountButton()
    {
        // Notifies the login window first, then its account list window.
        _window.AccountSelected(account);
        _window.windowAccountList.BtnClicked_SelectAccount(account);
    }

    public void BtnClicked_DeleteAccountButton()
    {
        _window.windowAccountList.BtnClicked_DeleteAccount( account );
    }
}
