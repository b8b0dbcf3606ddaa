/*
 * Runs a tutorial chest. Appear plays the scale and position tweens, waits for them, then enables
 * touch and highlights the chest. Touching it disables touch and opens it with particles, sounds
 * and animations. It then grants the gems from a bundle def and hooks the tutorial's reward
 * handler to the gift popup's close event.
 */
using UnityEngine;
using System.Collections;

public class TutorialChest : MonoBehaviour {

    public ParticleSystem gemParticle;
    public ParticleSystem focusParticle;

    public TweenScale appearTweenScale;
    public TweenPosition appearTweenPos;

    public new Animation animation;
        
    public IEnumerator Appear()
    {
        appearTweenScale.PlayForward();
        appearTweenPos.PlayForward();
        // The wait is the scale tween's delay plus its duration; the position tween's timing is
        // not part of it.
        float tweenDuration = appearTweenScale.duration + appearTweenScale.delay;
        SingletonManagerBase<AudioManager>.instance.PlaySound("19808");
        yield return new WaitForSeconds(tweenDuration);
        gameObject.GetComponent<Touchable>().enabled = true;
        HilightChest();
    }

    private void HilightChest()
    {
        focusParticle.Play();
        SingletonManagerBase<AudioManager>.instance.PlaySound("19892");
    }

    public void TouchStart(Touchable t)
    {
        // Disabling the Touchable first stops further touches from starting OpenChest again.
        t.enabled = false;
        StartCoroutine(OpenChest());
        SingletonManagerBase<AudioManager>.instance.PlaySound("1979");
    }

    IEnumerator OpenChest()
    {
        focusParticle.Stop();
        SingletonManagerBase<AudioManager>.instance.PlaySound("19807");
        gemParticle.Play();
        animation.Play("Open");
        yield return new WaitForSeconds(animation.GetClip("Open").length);
        animation.Play("OpenIdle");

        yield return new WaitForSeconds(1.5f);

        int gemAmount = ChartDataObject<BundlePackDef, BundlePackChartData>.GetDefWithDefID("17717").gems;            
        UI_Popup_Gift.GiveGems(gemAmount, GiftFromType.Minigame);

        UI_Popup_Gift giftMenuWindow = null;
         
        // Polls each frame until WindowManager returns the gift popup, then subscribes to its
        // close event once.
        while( giftMenuWindow == null )
        { 
            giftMenuWindow = WindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift;
            yield return null;
        }

        giftMenuWindow.OnCloseCompleteEvent.AddListener(TutorialManager.instance.OnRewardMenuClosed);
    }
}
