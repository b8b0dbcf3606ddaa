/*
 * Plays a short envelope-sending animation after a buddy request or gift, then closes itself. On
 * open it picks the type from the message text and restores the envelope, particles and scales to
 * their start state. It restarts the PlaySendAnimation coroutine on the shared GCR runner. It also
 * clears loading indicators and closes the mail compose window if that window is open.
 * PlaySendAnimation plays a sound and steps through tween groups 20 to 24 with fixed waits, so a
 * full run lasts 0.8+0.3+1.0+1.5 = 3.6 seconds plus closeTime.
 */
using FENSANOR.NGUI;
using System.Collections;
using UnityEngine;

public class UI_Popup_SendAnim : UIPopup
{
    #region Enums

    public enum EType
    {
        BuddyRequest,
        Gift,
    }

    #endregion

    #region Structures

    /// <summary>
    /// Scene references that the animation toggles, scales and rotates. isClosing blocks repeated
    /// skip clicks until Reset clears it.
    /// </summary>
    [System.Serializable]
    public struct AnimStuff
    {
        public GameObject groupOpenEnvelope;
        public GameObject gropuCloseEnvelope;
        public GameObject groupBackground;
        public GameObject resetEnvelope;
        public GameObject groupMessage;
        public GameObject resetEnvelopeAnticipation;
        public ParticleSystem trailFX1;
        public ParticleSystem trailFX2;
        public bool isClosing;
    }

    /// <summary>
    /// One icon per send type; SetIcon applies only BuddyRequest.
    /// </summary>
    [System.Serializable]
    public struct IconTextures
    {
        public Texture2D BuddyRequest;
        public Texture2D Gift;
    }

    #endregion

    #region Public Editor Fields

    [SerializeField]
    public EType type;
    [SerializeField]
    public UITexture textureIcon;
    /// <summary>
    /// Seconds to wait after the background tween before closing, in both PlaySendAnimation and
    /// SkipToEnd.
    /// </summary>
    [SerializeField]
    public float closeTime;
    [SerializeField]
    public IconTextures textures;
    [SerializeField]
    public AnimStuff anim;
    #endregion

    #region Fields

    private RuntimeAudioObject _currentSound;
    /// <summary>
    /// Held so that a reopen can stop the running sequence on GCR.instance before starting a new
    /// one.
    /// </summary>
    private IEnumerator _currentCoroutine;

    // we keep track of these in case we want to shut them off during the animation.
    private float _fx_trailRate1 = 20.0f;
    private float _fx_trailRate2 = 20.0f;

    #endregion

    #region MonoBehaviour Functions

    public override void MStart()
    {
        base.MStart();
        // Captures the inspector emission rates that Reset restores after TurnOffTrailParticles
        // zeroes them. If Reset runs before this, it restores the 20 defaults instead.
        _fx_trailRate1 = anim.trailFX1.emissionRate;
        _fx_trailRate2 = anim.trailFX2.emissionRate;
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        // SetType must run before the coroutine starts, because PlaySendAnimation picks its sound
        // from type.
        SetType();
        Reset();
        // Stops the earlier run so that a reopen does not leave two sequences driving the same
        // tweens.
        if (_currentCoroutine != null)
            GCR.instance.StopCoroutine(_currentCoroutine);
        _currentCoroutine = PlaySendAnimation();
        GCR.instance.StartCoroutine(_currentCoroutine);
        if (UI_HUD.instance != null)
        {
            UI_HUD.instance.Loading(false);
        }

        UI_Window_Mail_Compose mailCompose = WindowManager.GetWindow("UI_Window_Mail_Compose") as UI_Window_Mail_Compose;
        if (mailCompose != null && mailCompose.IsOpen)
        {
            mailCompose.Loading(false);
            mailCompose.Close();
        }
    }

    protected override void OnClose()
    {
        base.OnClose();
    }

    #endregion

    #region Public Functions

    public void ToggleEnvelopeOpen(bool inValue)
    {
        if (inValue)
        {
            SharedUtils.SetActiveUI(anim.groupOpenEnvelope, true);
            SharedUtils.SetActiveUI(anim.gropuCloseEnvelope, false);
        }
        else
        {
            SharedUtils.SetActiveUI(anim.groupOpenEnvelope, false);
            SharedUtils.SetActiveUI(anim.gropuCloseEnvelope, true);
        }
    }

    public IEnumerator PlaySendAnimation()
    {
        // Stops the previous clip first; any type other than BuddyRequest gets the gift sound.
        StopCurrentSound();
        if (type == EType.BuddyRequest)
        {
            _currentSound = SingletonManagerBase<AudioManager>.instance.PlaySound("18278");
        }
        else
        {
            _currentSound = SingletonManagerBase<AudioManager>.instance.PlaySound("18263");
        }
        AnimateObjectsIn();
        yield return new WaitForSeconds(0.80f);
        PlayEnvelopeAniticpation();
        yield return new WaitForSeconds(0.30f);
        CloseEnvelope();       
        yield return new WaitForSeconds(1.0f);
        AnimateEnvelopeOut();
        yield return new WaitForSeconds(1.5f);
        AnimateBGOut();
        yield return new WaitForSeconds(closeTime);

        Close();
    }

    /// <summary>
    /// Jumps to the end state: plays its own sound, hides the envelope and shows the background at
    /// full scale. After 0.5 seconds plus closeTime it closes through WindowManager.
    /// </summary>
    public IEnumerator SkipToEnd()
    {
        StopCurrentSound();
        _currentSound = SingletonManagerBase<AudioManager>.instance.PlaySound("18268");

        SharedUtils.SetActiveUI(anim.resetEnvelope.gameObject, false);
        ToggleMessageLabel(true);
        anim.groupBackground.transform.localScale = SharedUtils.One;

        yield return new WaitForSeconds(0.5f);

        AnimateBGOut();
        yield return new WaitForSeconds(closeTime);

        CloseThisWindow();
    }

    private void StopCurrentSound()
    {
        if (_currentSound)
        {
            _currentSound.Stop(false);
            _currentSound = null;
        }
    }

    private void AnimateObjectsIn()
    {
        ToggleEnvelopeOpen(true);
        ToggleMessageLabel(false);
        SetIcon();
        UIUtils.PlayTweenGroup(this.gameObject, 20, true);

    }

    private void PlayEnvelopeAniticpation()
    {
        UIUtils.PlayTweenGroup(this.gameObject, 21, true);
    }

    private void CloseEnvelope()
    {
        ToggleEnvelopeOpen(false);
        UIUtils.PlayTweenGroup(this.gameObject, 22, true);
    }

    private void AnimateEnvelopeOut()
    {
        ToggleMessageLabel(true);
        TurnOffTrailParticles();
        UIUtils.PlayTweenGroup(this.gameObject, 23, true);
    }

    private void AnimateBGOut()
    {
        UIUtils.PlayTweenGroup(this.gameObject, 24, true);
    }

    private void CloseThisWindow()
    {
        WindowManager.CloseWindow("UI_Popup_SendAnim");
    }

    /// <summary>
    /// Acts on groupBackground, not groupMessage.
    /// </summary>
    private void ToggleMessageLabel(bool InValue)
    {
        SharedUtils.SetActiveUI(anim.groupBackground, InValue);
    }

    /// <summary>
    /// For any type other than BuddyRequest, the texture is left as it is; SetType has already
    /// hidden the icon in that case.
    /// </summary>
    private void SetIcon()
    {
        if (type == EType.BuddyRequest)
        {
            textureIcon.mainTexture = textures.BuddyRequest;
        }
        textureIcon.MakePixelPerfect();
    }

    /// <summary>
    /// A message equal to localized string "2531" means BuddyRequest. Otherwise type keeps its
    /// current value and the icon is hidden.
    /// </summary>
    private void SetType()
    {
        if (_message.text == LocalizationChartData.GetString("2531"))
        {
            type = EType.BuddyRequest;
        }
        else
        {
            SharedUtils.SetActiveUI(textureIcon.gameObject, false);
        }
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Zero emission stops new trail particles; particles already emitted still finish.
    /// </summary>
    private void TurnOffTrailParticles()
    {
        anim.trailFX1.emissionRate = 0.0f;
        anim.trailFX2.emissionRate = 0.0f;
    }

    /// <summary>
    /// Undoes the previous run's scaling, rotation, hidden envelope and zeroed emission, so each
    /// open starts from the same pose.
    /// </summary>
    private void Reset()
    {
        anim.trailFX1.emissionRate = _fx_trailRate1;
        anim.trailFX2.emissionRate = _fx_trailRate2;
        anim.groupMessage.transform.localScale = SharedUtils.One;
        anim.groupBackground.transform.localScale = SharedUtils.One;
        anim.resetEnvelopeAnticipation.transform.localScale = SharedUtils.One;
        anim.resetEnvelope.transform.localRotation = Quaternion.identity;
        SharedUtils.SetActiveUI(anim.resetEnvelope.gameObject, true);
        anim.isClosing = false;

    }

    #endregion

    #region Button Events

    /// <summary>
    /// Closes the window directly rather than running SkipToEnd. Clicks after the first are ignored
    /// until the next open resets isClosing.
    /// </summary>
    public void BtnClicked_SkipToEnd()
    {
        if (!anim.isClosing)
        {
            anim.isClosing = true;
            CloseThisWindow();
        }
    }

    #endregion
}
