using System.Collections;
using UnityEngine;

namespace MiniGames
{
///-------------------------------------------------------------------------------
/// <summary>
/// Base of the player-against-player mini-games: spawns the players' avatars at their seats and
/// plays their animations by seat index.
/// </summary>
public partial class PVPGameBase<T> : MiniGameBase<T> where T : class
{
	private ActorBase[] _avatars = new ActorBase[0];
	private int _avatarsPending;

	/// <summary>
	/// Spawns one avatar per entry: the user's avatar with the entry's inventory ID, built from
	/// the entry's actor def, placed at (and optionally parented to) its transform. An entry whose
	/// user or avatar is not known here is skipped.
	/// </summary>
	public void SetUpAvatars(MiniGameAvatarInfo[] inPlayersInfo)
	{
		_avatars = new ActorBase[inPlayersInfo.Length];
		_avatarsPending = 0;

		for (int i = 0; i < inPlayersInfo.Length; i++)
		{
			UserInfo user = UserInfo.GetByUserName(inPlayersInfo[i].userName);
			AvatarInfo avatarInfo = (user != null) ? user.GetAvatarByInvId(inPlayersInfo[i].avatarInvId) : null;
			if (avatarInfo == null)
			{
				Dbg.LogWarning("PVP: no avatar " + inPlayersInfo[i].avatarInvId + " for " + inPlayersInfo[i].userName);
				continue;
			}

			_avatarsPending++;
			GCR.instance.StartCoroutine(SpawnAvatar(i, inPlayersInfo[i], avatarInfo));
		}
	}

	private IEnumerator SpawnAvatar(int inIndex, MiniGameAvatarInfo inInfo, AvatarInfo inAvatarInfo)
	{
		Transform seat = inInfo.avatarTransform;
		yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait(inInfo.avatarActorDefID, inAvatarInfo, seat.position, seat.rotation, delegate(ActorBase inAvatar)
		{
			if (inAvatar != null && inInfo.parentToTransform)
			{
				inAvatar.transform.parent = seat;
				inAvatar.transform.localPosition = Vector3.zero;
				inAvatar.transform.localRotation = Quaternion.identity;
			}
			_avatars[inIndex] = inAvatar;
		}));
		_avatarsPending--;
	}

	public bool AllAvatarsFinishedLoading()
	{
		return _avatarsPending <= 0;
	}

	/// <summary>
	/// Plays inAnimation on the avatar of seat inIndex, if it was spawned.
	/// </summary>
	public void SetAvatarAnimation(int inIndex, string inAnimation, bool inOneShot, bool inAllowRepeat)
	{
		if (inIndex >= 0 && inIndex < _avatars.Length && _avatars[inIndex] != null)
		{
			_avatars[inIndex].PlayerAnimation(inAnimation, inOneShot, inAllowRepeat);
		}
	}
}
}
