/*
 * Holds four UIColorWheel references and a link to the customizer. MStart replaces m_actor with
 * UI_AvatarViewer's spawned player, overwriting any inspector value. Its colour setter methods
 * have empty bodies.
 */
using FENSANOR.NGUI;
using UnityEngine;

namespace FENSANOR.UI
{
    [ManagedBehaviourManager("WindowManager")]
    public class UI_AvatarColorWheelManager : ManagedBehaviour
    {
        public UI_AvatarCustomizer m_avatarCustomizer;
        public ActorMesh m_actor;

        public UIColorWheel m_Color1;
        public UIColorWheel m_Color2;

        public UIColorWheel m_Eyes;

        public UIColorWheel m_Patterns;

        public override void MStart()
        {
            base.MStart();
            // Read once at start, so a later respawn of the player is not picked up here.
            m_actor = UI_AvatarViewer.instance.spawnedPlayer;
        }

        private void SetColor_Avatar1(Color InColor)
        {
        }

        private void SetColor_Avatar2(Color InColor)
        {
        }

        private void SetColor_Eyes()
        {
        }

        private void SetColor_Patterns(Color InColor)
        {
        }
    }
}
