/*
 * ManagedBehaviour tagged for the WindowManager that adds no members.
 */
namespace FENSANOR.UI
{
    [ManagedBehaviourManager("WindowManager")]
    public class UI_AchievementCategoryItem : ManagedBehaviour
    {
    }
}
