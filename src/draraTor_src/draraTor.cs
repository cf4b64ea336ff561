/*
 * Registers TriggerToggleObjectAndComponents through CustomMonoBehaviourHandler's IL2CPP
 * registration when the application starts.
 */
using MelonLoader;
using ModThatIsNotMod.MonoBehaviours;
namespace draraTor;

#region Mod
public class draraTor : MelonMod
{
    public override void OnApplicationStart()
    {
        CustomMonoBehaviourHandler.RegisterMonoBehaviourInIl2Cpp<TriggerToggleObjectAndComponents>();
    }
}
#endregion
