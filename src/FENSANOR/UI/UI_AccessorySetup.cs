/*
 * Holds a player prefab, a parent Transform and two labels for a WindowManager-managed window.
 * SpawnPlayer copies the prefab and places the copy under playerParent. The button handlers have
 * empty bodies, and MStart only calls the base.
 */
using UnityEngine;

namespace FENSANOR.UI
{
    [ManagedBehaviourManager("WindowManager")]
    public class UI_AccessorySetup : ManagedBehaviour
    {
        public ActorMesh playerPrefab;
        private ActorMesh _spawnedPlayer;
        public Transform playerParent;

        public UILabel labelItemName;
        public UILabel labelAvatarType;

        public override void MStart()
        {
            base.MStart();
        }

        private void SpawnPlayer()
        {
            _spawnedPlayer = (ActorMesh) Instantiate(playerPrefab);
            // Parenting comes before the local position, rotation and scale are set, so these
            // values apply relative to playerParent.
            _spawnedPlayer.transform.parent=playerParent;
            _spawnedPlayer.transform.localPosition = SharedUtils.Zero;
            _spawnedPlayer.transform.localRotation = SharedUtils.Identity;
            _spawnedPlayer.transform.localScale = SharedUtils.One;
        }

        public void BtnClicked_NextAvatar()
        {
        }

        public void BtnClicked_PrevAvatar()
        {
        }

        public void BtnClicked_NextItem()
        {
        }

        public void BtnClicked_PrevItem()
        {
        }

        public void BtnClicked_SaveItem()
        {
        }
    }
}
