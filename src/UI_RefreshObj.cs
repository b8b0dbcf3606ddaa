/*
 * Each time the object is enabled, waits waitTime seconds and then turns target off and on again.
 */
using UnityEngine;
using System.Collections;

[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_RefreshObj : ManagedBehaviour
{
    public GameObject target;
    public float waitTime;

    #region Monobehaviour

    public override void MOnEnable()
    {
        base.MOnEnable();
        // Started on GCR.instance, so disabling this object does not cancel the pending refresh.
        GCR.instance.StartCoroutine(Refresh());
    }

    IEnumerator Refresh()
    {
        yield return new WaitForSeconds(waitTime);

        SharedUtils.SetActiveUI(target, false);
        SharedUtils.SetActiveUI(target, true);
    }

    #endregion
}
