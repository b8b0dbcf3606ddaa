using System.Collections;
using UnityEngine;

namespace MiniGames.BestDressed
{
	/// <summary>
	/// The best dressed contest: the player dresses a contest model of their avatar in the
	/// customizer, opened once the model is there; once the outfit is sent, the model is rebuilt
	/// with it as soon as its mesh is ready.
	/// </summary>
	public partial class BestDressedGameManager : MiniGameBase<BestDressedGameManager>
	{
		public BestDressedUIManager uiManager;
		public Transform modelSpot;

		/// <summary>
		/// The contest model and its info: a copy of the player's avatar without accessories, so the
		/// contest outfit does not touch the player's own. The model is spawned here, so the level holds
		/// none of its own.
		/// </summary>
		[System.NonSerialized]
		public ActorBase bestDressedAvatar;
		public AvatarInfo bestDressedAvatarInfo;

		/// <summary>
		/// Set when a new outfit has been given to the model; the model's accessories are rebuilt
		/// once its mesh has finished building.
		/// </summary>
		public bool _checkForFinishedBuildingAccessories;

		public override void MStart()
		{
			base.MStart();

			bestDressedAvatarInfo = UserInfo.Me.CurrentAvInfo.CloneWithoutAccessories();
			GCR.instance.StartCoroutine(SpawnModel());
		}

		private IEnumerator SpawnModel()
		{
			Transform spot = modelSpot != null ? modelSpot : transform;
			yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait(ModelActorDefID, bestDressedAvatarInfo, spot.position, spot.rotation, delegate(ActorBase inAvatar)
			{
				bestDressedAvatar = inAvatar;
			}));
			// The model is dressed in the customizer.
			WindowManager.OpenWindow("UI_Window_AvatarCustomize");
		}

		public override void MUpdate()
		{
			base.MUpdate();

			if (_checkForFinishedBuildingAccessories && bestDressedAvatar != null && bestDressedAvatar.Mesh.finishedBuilding)
			{
				_checkForFinishedBuildingAccessories = false;
				bestDressedAvatar.UpdateAccessoriesFromInfo();
			}
		}

		/// <summary>
		/// Leaves the contest without entering an outfit (practice).
		/// </summary>
		public void Close()
		{
			ExitGame();
		}

		/// <summary>
		/// The actor def of the preview model that the customizer uses too.
		/// </summary>
		private const string ModelActorDefID = "22087";
	}
}
