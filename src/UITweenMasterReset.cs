/*
 * Restarts tweens each time the component is enabled. Every listed tween is rewound and played
 * forward, in five typed lists: position, rotation, scale, alpha, then transform. Null lists and
 * null entries are skipped, so empty inspector slots do no harm.
 */
using System.Collections.Generic;
using UnityEngine;

public class UITweenMasterReset : MonoBehaviour
{
    public List<TweenPosition> m_posTweens = new List<TweenPosition>();
    public List<TweenRotation> m_rotTweens = new List<TweenRotation>();
    public List<TweenScale> m_scaleTweens = new List<TweenScale>();
    public List<TweenAlpha> m_alphaTweens = new List<TweenAlpha>();
    public List<TweenTransform> m_transTweens = new List<TweenTransform>();

    public void OnEnable()
    {
        if (m_posTweens != null)
        {
            foreach (TweenPosition tweenPosition in m_posTweens)
            {
                if (tweenPosition != null)
                {
                    // Rewinding before Play(true) makes a tween that finished or was cut off when
                    // the object was disabled start again from its beginning rather than its old
                    // state.
                    tweenPosition.ResetToBeginning();
                    tweenPosition.Play(true);
                }
            }
        }

        if (m_rotTweens != null)
        {
            foreach (TweenRotation tweenRotation in m_rotTweens)
            {
                if (tweenRotation != null)
                {
                    tweenRotation.ResetToBeginning();
                    tweenRotation.Play(true);
                }
            }
        }

        if (m_scaleTweens != null)
        {
            foreach (TweenScale tweenScale in m_scaleTweens)
            {
                if (tweenScale != null)
                {
                    tweenScale.ResetToBeginning();
                    tweenScale.Play(true);
                }
            }
        }

        if (m_alphaTweens != null)
        {
            foreach (TweenAlpha tweenAlpha in m_alphaTweens)
            {
                if (tweenAlpha != null)
                {
                    tweenAlpha.ResetToBeginning();
                    tweenAlpha.Play(true);
                }
            }
        }

        if (m_transTweens != null)
        {
            foreach (TweenTransform tweenTransform in m_transTweens)
            {
                if (tweenTransform != null)
                {
                    tweenTransform.ResetToBeginning();
                    tweenTransform.Play(true);
                }
            }
        }
    }
}
