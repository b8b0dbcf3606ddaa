/*
 * Picks which slider sprite is shown each frame from the slider value.
 */
using UnityEngine;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_RoundedSlider : ManagedBehaviour
{
    public GameObject spriteSliderFull;
    public GameObject spriteSliderFill;
    public UISlider slider;

    #region Monobehaviour
    public override void MUpdate()
    {
        base.MUpdate();

        // Above 0.957 only the full sprite shows, between 0 and 0.957 only the fill shows, and at
        // exactly 0 or 0.957 neither shows. For example, 0.5 shows the fill and 0.98 shows the
        // full sprite.
        SharedUtils.SetActiveUI(spriteSliderFull, (slider.value > 0.957));
        SharedUtils.SetActiveUI(spriteSliderFill, slider.value > 0.0f && slider.value < 0.957);
    }
    #endregion
}
