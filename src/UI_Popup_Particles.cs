/*
 * Particle effect popup. Open loads the bundled window asynchronously on the GCR coroutine runner.
 * Once loading finishes, it sets the style, enables the matching particle system, plays a sound
 * and clears the parent challenge window's loading state. EnableParticle then schedules Close
 * after the effect's duration.
 */
using FENSANOR;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Particles : UIWindow
{
    #region Enums

    public enum Style
    {
        None,
        Stars,
    }

    #endregion

    #region SerializeFields

    [SerializeField]
    public Style particleStyle;
    [SerializeField]
    public ParticleSystem particleStars;

    #endregion

    #region Fields

    /// <summary>
    /// Only Style.Stars sets this. With Style.None it stays 0, so Close is invoked almost at once.
    /// </summary>
    private float duration;

    #endregion

    #region Public Functions

    public static void Open(Style inStyle)
    {
        System.Action<UIWindow> windowAssetLoaded = (window) =>
        {
            // The callback's window argument is not used; the instance is looked up again by name.
            UI_Popup_Particles particleWindow = WindowManager.GetWindow("UI_Popup_Particles") as UI_Popup_Particles;
            particleWindow.particleStyle = inStyle;
            particleWindow.EnableParticle();
            SingletonManagerBase<AudioManager>.instance.PlaySound("17097");
            if (UI_Window_ParentChallenge.instance != null)
            {
                UI_Window_ParentChallenge.instance.Loading(false);
            }
        };
        GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Popup_Particles", windowAssetLoaded));
    }

    public void EnableParticle()
    {
        // The stars object is active only for Style.Stars, so Style.None shows no particles.
        SharedUtils.SetActiveUI(particleStars.gameObject, particleStyle == Style.Stars);

        switch (particleStyle)
        {
            case Style.Stars:
                duration = particleStars.duration;
                break;
        }

        Invoke("Close", duration);
    }

    #endregion
}
