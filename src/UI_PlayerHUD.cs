/*
 * Runs one player's overhead HUD, which has a name badge, a chat bubble filled from a text input,
 * and an emoticon bubble that hides itself after a set time. Each frame, MUpdate counts down the
 * emote timer while the emoticon bubble is showing. It also sets the panel depth from the camera
 * distance, so nearer players draw over farther ones. EnableChatBubble moves the typed text into
 * the bubble and restarts its tweens. Emote restarts the emote tweens and the bubble, and the out
 * tween later calls DisabelEmote by name to hide it.
 */
using UnityEngine;

[ManagedBehaviourManager("WindowManager")]
public class UI_PlayerHUD : ManagedBehaviour
{
    public GameObject m_player;

    public GameObject m_chatBubble;
    public GameObject m_nameBadge;
    public GameObject m_emoticonBubble;
    public GameObject m_chatInputPC;

    public UISprite m_emoteIcon;

    public TweenAlpha m_chatBGSpriteTween;
    public TweenAlpha m_chatLabelTween;
    public TweenAlpha m_chatBubbleTimerTween;
    public TweenScale m_chatButtonTweenIn;
    public TweenScale m_emoteTweenIn;
    public TweenScale m_emoteTweenOut;

    /// <summary>
    /// Seconds copied into the chat bubble timer tween's duration; it is read only in MStart.
    /// </summary>
    public float m_chatBubbleTimer;
    private float m_chatBubbleTime;

    /// <summary>
    /// Seconds an emote stays up; m_emoteTimer counts down from this value and is refilled to it
    /// after each expiry.
    /// </summary>
    public float m_emoteTime;
    private float m_emoteTimer;

    public UILabel m_chatBubbleLabel;

    public UILabel m_characterName;

    public UIInput m_userInput;

    public UIPanel m_playerPanel;

    public string m_message;

    public Transform m_playerPanelAttachment;

    public override void MStart()
    {
        base.MStart();

        m_nameBadge.SetActive(true);
        // Starting full means the first emote gets the whole display time.
        m_emoteTimer = m_emoteTime;
        m_message = m_userInput.ToString();

        // The tween duration is set only here, so changing m_chatBubbleTimer after start does not
        // change the bubble's lifetime.
        m_chatBubbleTimerTween.duration = m_chatBubbleTimer;
    }

    public override void MUpdate()
    {
        base.MUpdate();

        // Emote does not refill this timer, so a second emote shown mid-countdown hides when the
        // first countdown ends.
        if (m_emoteTimer > 0 && m_emoticonBubble.activeSelf)
        {
            m_emoteTimer -= Time.deltaTime;

            if (m_emoteTimer <= 0)
            {
                // The finish callback is given by method name, so the hide depends on DisabelEmote
                // keeping that exact name.
                m_emoteTweenOut.callWhenFinished = "DisabelEmote";
                m_emoteTweenOut.Play(true);
                m_emoteTimer = m_emoteTime;
            }
        }

        var cam = PlayerCamera.instance.cachedCamera;
        var objectDst = Vector3.Distance(cam.transform.position, m_player.transform.position);

        // Example: a player 12.4 units from the camera gets depth -12 and one at 3.6 gets -4, so
        // the closer panel has the higher depth and draws on top.
        m_playerPanel.depth = Mathf.RoundToInt(objectDst) * -1;

    }

    public override void MOnDestroy()
    {
        base.MOnDestroy();
    }

    /// <summary>
    /// Hides and deselects the PC input, then copies its value into the bubble label and clears the
    /// input, so the same text is not posted twice.
    /// </summary>
    public void EnableChatBubble()
    {
        Dbg.Log("enable chat bubble");

        m_chatInputPC.SetActive(false);
        m_userInput.isSelected = false;

        // An already visible bubble is switched off and on to restart it, and its background and
        // label tweens are reset and disabled. From the hidden state, those two tweens are only
        // reset and stay enabled.
        if (m_chatBubble.activeSelf)
        {
            m_chatBubble.SetActive(false);
            m_chatBubble.SetActive(true);

            m_chatBubbleLabel.text = m_userInput.value;
            m_userInput.value = string.Empty;

            m_chatButtonTweenIn.ResetToBeginning();
            m_chatButtonTweenIn.Play(true);
            m_chatBubbleTimerTween.ResetToBeginning();
            m_chatBubbleTimerTween.Play(true);
            m_chatBubble.SetActive(true);
            m_chatBGSpriteTween.ResetToBeginning();
            m_chatBGSpriteTween.enabled = false;
            m_chatLabelTween.ResetToBeginning();
            m_chatLabelTween.enabled = false;
        }
        else
        {
            m_chatBubble.SetActive(true);

            m_chatBubbleLabel.text = m_userInput.value;
            m_userInput.value = string.Empty;

            m_chatButtonTweenIn.ResetToBeginning();
            m_chatButtonTweenIn.Play(true);
            m_chatBubbleTimerTween.ResetToBeginning();
            m_chatBubbleTimerTween.Play(true);
            m_chatBGSpriteTween.ResetToBeginning();
            m_chatLabelTween.ResetToBeginning();
        }
    }

    public void DisableChatBubble()
    {
        m_chatBubble.SetActive(false);
    }

    public void Emote()
    {
        // Clears any finish callback left on the in tween, so playing it only shows the bubble and
        // never triggers a hide.
        m_emoteTweenIn.callWhenFinished = null;

        m_emoteTweenIn.ResetToBeginning();
        m_emoteTweenOut.ResetToBeginning();

        m_emoteTweenIn.Play(true);

        if (!m_emoticonBubble.activeSelf)
        {
            m_emoticonBubble.SetActive(true);
        }
        else
        {
            // Toggling an active bubble off and on makes a repeated emote replay its appearance.
            m_emoticonBubble.SetActive(false);
            m_emoticonBubble.SetActive(true);
        }
    }

    public void DisabelEmote()
    {
        m_emoticonBubble.SetActive(false);
    }

    public void UpdateCharacterName(string inName)
    {
        m_characterName.text = inName;

    }
}
