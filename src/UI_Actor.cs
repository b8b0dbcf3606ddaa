using UnityEngine;

/// <summary>
/// The UI that floats over an actor: its name bar, its chat bubble, the emotes it shows (a
/// passing one and a persistent one) and the bubble of the PVP game it hosts.
/// </summary>
[ManagedBehaviourManager("WindowManager")]
public class UI_Actor : ManagedBehaviour
{
	public enum ChatBubbleType
	{
		Bubble
	}

	/// <summary>
	/// The panel the bubbles draw in; it is the first child, so its depth puts the bubbles in front.
	/// </summary>
	public UIPanel panelBubbles;
	public GameObject groupChatBubble;
	public UILabel labelChatBubble;
	public UILabel labelChatBubbleUsername;
	public UITexture textureChatBubble;
	public GameObject groupNameBar;
	public UILabel labelNameBar;
	public GameObject groupEmote;
	public UITexture textureEmote;
	public GameObject groupPersistentEmote;
	public UITexture texturePersistentEmote;
	public UILabel labelPersistentEmoteData;
	public GameObject groupHostPVP;
	public UILabel labelHostPVP;

	/// <summary>
	/// Seconds a chat bubble stays up.
	/// </summary>
	public float chatBubbleTime = 6f;

	private ActorBase _actor;
	private bool _nameBarDisabled;
	private float _chatBubbleTimeLeft;
	private float _emoteTimeLeft;

	/// <summary>
	/// The name that goes on this actor's chat bubbles: its player's user name when the local
	/// player chose user names on chat bubbles, otherwise the avatar's name.
	/// </summary>
	public string SettingsBasedUsername
	{
		get
		{
			if (UserInfo.Me.UserNameChatBubble && _actor.userInfo != null)
			{
				return _actor.userInfo.GetUserName(true);
			}
			return _actor.info.LocalizedName;
		}
	}

	public void InitWithAvatar(ActorBase inActor)
	{
		_actor = inActor;
		SharedUtils.SetActiveUI(groupChatBubble, false);
		SharedUtils.SetActiveUI(groupEmote, false);
		SharedUtils.SetActiveUI(groupPersistentEmote, false);
		SharedUtils.SetActiveUI(groupHostPVP, false);
		UpdateNameBar();
	}

	/// <summary>
	/// Shows the avatar's name on the name bar, unless the bar is disabled or there is no data yet.
	/// </summary>
	public void UpdateNameBar()
	{
		bool show = !_nameBarDisabled && _actor != null && _actor.info != null;
		if (show)
		{
			labelNameBar.text = _actor.info.LocalizedName;
		}
		SharedUtils.SetActiveUI(groupNameBar, show);
	}

	public void DisableNameBar()
	{
		_nameBarDisabled = true;
		UpdateNameBar();
	}

	/// <summary>
	/// Shows inText with inUsername over the actor for chatBubbleTime seconds, or until the next
	/// bubble when inStayOpen.
	/// </summary>
	public void ShowChatBubble(string inText, string inUsername, ChatBubbleType inType, bool inStayOpen = false)
	{
		labelChatBubble.text = inText;
		labelChatBubbleUsername.text = inUsername;
		_chatBubbleTimeLeft = inStayOpen ? float.PositiveInfinity : chatBubbleTime;
		SharedUtils.SetActiveUI(groupChatBubble, true);
	}

	/// <summary>
	/// A persistent emote stays in its own bubble (with inOptionalData shown when above 0); any
	/// other stays for its duration, or until hidden when that is 0.
	/// </summary>
	public void ShowEmote(AvatarEmoteDef inEmote, int inOptionalData)
	{
		if (inEmote.isPersistent)
		{
			labelPersistentEmoteData.text = inOptionalData > 0 ? inOptionalData.ToString() : string.Empty;
			SharedUtils.SetActiveUI(groupPersistentEmote, true);
			GCR.instance.StartCoroutine(LoadEmoteTexture(inEmote, texturePersistentEmote));
		}
		else
		{
			_emoteTimeLeft = inEmote.duration > 0f ? inEmote.duration : float.PositiveInfinity;
			SharedUtils.SetActiveUI(groupEmote, true);
			GCR.instance.StartCoroutine(LoadEmoteTexture(inEmote, textureEmote));
		}
	}

	public void HideEmoteBubble()
	{
		SharedUtils.SetActiveUI(groupEmote, false);
	}

	public void HidePersistentEmote()
	{
		SharedUtils.SetActiveUI(groupPersistentEmote, false);
	}

	public void ShowHostPVPBubble(MiniGameDef inDef)
	{
		labelHostPVP.text = LocalizationChartData.GetString(inDef.localizedNameID);
		SharedUtils.SetActiveUI(groupHostPVP, true);
	}

	public void HideHostPVPBubble()
	{
		SharedUtils.SetActiveUI(groupHostPVP, false);
	}

	/// <summary>
	/// The PVP bubble's button: asks the actor's player to play the game it hosts.
	/// </summary>
	public void BtnClicked_JoinHostPVP()
	{
		if (_actor.info.hostPvpDef != null && _actor.userInfo != null)
		{
			MinigameXtHandler.JoinHostedPVP(_actor.userInfo.UserName, _actor.info.hostPvpDef.defID);
		}
	}

	/// <summary>
	/// Ends the PVP game the actor hosts.
	/// </summary>
	public void CloseHostPVP()
	{
		_actor.HideHostPVP();
	}

	public override void MUpdate()
	{
		if (groupChatBubble != null && groupChatBubble.activeSelf)
		{
			_chatBubbleTimeLeft -= Time.deltaTime;
			if (_chatBubbleTimeLeft <= 0f)
			{
				SharedUtils.SetActiveUI(groupChatBubble, false);
			}
		}
		if (groupEmote != null && groupEmote.activeSelf)
		{
			_emoteTimeLeft -= Time.deltaTime;
			if (_emoteTimeLeft <= 0f)
			{
				HideEmoteBubble();
			}
		}
	}

	private System.Collections.IEnumerator LoadEmoteTexture(AvatarEmoteDef inEmote, UITexture inTexture)
	{
		Texture texture = null;
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture>(inEmote.fullBundleID, delegate(Texture inLoaded)
		{
			texture = inLoaded;
		}));
		if (inTexture != null)
		{
			inTexture.mainTexture = texture;
		}
	}
}
