/*
 * Switches a target object and the components under it into preset states when something enters
 * this object's trigger collider. Entries are filtered by layer, activator name and a random
 * chance. Start takes the target and an optional unique activator from an RFX4_TransformMotion's
 * EffectsOnCollision list, destroys that component and records this object's own trigger
 * colliders. OnTriggerEnter sets isTriggered and calls HandleTrigger directly or after
 * triggerDelay. HandleTrigger applies the states, plays local audio and schedules the repeat. The
 * exit handler, the repeat reset and the player-death hook clear the shared flags to rearm the
 * trigger.
 */
using System.Collections.Generic;
using UnityEngine;
using ModThatIsNotMod.MonoBehaviours;

namespace draraTor;

public class TriggerToggleObjectAndComponents : MonoBehaviour
{
    #region Variables
    private GameObject targetGameObj;
    public TriggerRepeat triggerRepeat = TriggerRepeat.Always;
    /// <summary>
    /// With Always, the trigger rearms after triggerRepeatDelay. With Never, isTriggered stays set,
    /// so later entries are ignored unless an exit cancel or the death hook clears it.
    /// </summary>
    public enum TriggerRepeat { Always, Never }
    /// <summary>
    /// Each of these flags is the state written to the matching components, not a flip of their
    /// current state: true enables or plays, false disables or stops.
    /// </summary>
    public bool objActive = false;
    public bool meshActive = false;
    public bool boxColliderActive = false;
    public bool sphereColliderActive = false;
    public bool capsuleColliderActive = false;
    public bool meshColliderActive = false;
    public bool particleSystemActive = false;
    public bool animatorActive = false;
    public bool cameraActive = false;
    public bool audSrcActive = false;

    public bool resetOnPlayerDeath = false;
    public float triggerRepeatDelay = 1f;
    public bool triggerColliderOnly = false;
    public bool cycleCollidersOnRepeat = false;

    public float triggerDelay = 0f;
    public bool cancelTriggerDelayedActionOnExit = false;
    /// <summary>
    /// Compared against Random.value * 100. For example, 30 passes only when the roll falls below
    /// 30, and 0 or less never passes.
    /// </summary>
    public int percentChanceToTrigger = 100;

    public int triggerPermsGridInt = 0;

    public int triggerCategoryGridInt = 0;

    // Unique-activator-only flag:
    public bool uniqueActivatorOnly = false;
    /// <summary>
    /// Assigned in Start only when uniqueActivatorOnly is true, and matched against incoming
    /// colliders by name, not by reference.
    /// </summary>
    private GameObject uniqueActivatorObj;
    private Collider collidedWithTriggerObj;
    private bool playerIsCollider = false;

    /// <summary>
    /// These are set to true on an enter or exit event, depending on this object's layer, and are
    /// never reset afterwards.
    /// </summary>
    private bool playerOnlyAllowed = false;
    private bool enemyOnlyAllowed = false;

    // colliders that will be re-toggled on repeat
    private readonly List<BoxCollider> triggerBoxes = new();
    private readonly List<SphereCollider> triggerSpheres = new();
    private readonly List<CapsuleCollider> triggerCapsules = new();

    /// <summary>
    /// isTriggered blocks new entries until a reset. triggerHasBeenHandled records that
    /// HandleTrigger actually ran, so an exit cancel rearms only a delayed trigger that never
    /// fired.
    /// </summary>
    private bool isTriggered = false;
    private bool triggerHasBeenHandled = false;

    #endregion

    // MelonLoader/CMI forwarding constructor
    public TriggerToggleObjectAndComponents(System.IntPtr intPtr) 
        : base(intPtr)
    {
    }

    private void Awake()
    {
        CustomMonoBehaviourHandler.SetFieldValues(this);
    }

    private void OnEnable()
    {
        // Subscribed while enabled and removed in OnDisable, so a disabled trigger ignores player
        // deaths.
        Player_Health.OnPlayerDeath += (Player_Health.PlayerDeath)new System.Action(CMIHookOnPlayerDeath);
    }

    private void OnDisable()
    {
        Player_Health.OnPlayerDeath -= (Player_Health.PlayerDeath)new System.Action(CMIHookOnPlayerDeath);
    }

    private void Start()
    {
        // Reseeds Unity's global generator from the current tick count, cast to int, whenever any
        // instance starts. Every other user of UnityEngine.Random is affected.
        Random.InitState((int)System.DateTime.Now.Ticks);

        // the map hands targetGameObj & uniqueActivatorObj in RFX4_TransformMotion's list
        var tm = GetComponent<RFX4_TransformMotion>();
        // Requires an RFX4_TransformMotion on this object with at least one entry, and two entries
        // when uniqueActivatorOnly is true. Otherwise the rest of Start does not run.
        targetGameObj = tm.EffectsOnCollision[0];

        if (uniqueActivatorOnly && tm.EffectsOnCollision[1] != null)
        {
            uniqueActivatorObj = tm.EffectsOnCollision[1];
        }
        else
        {
            uniqueActivatorObj = null;
        }

        UnityEngine.Object.Destroy(tm);

        // capture trigger‐enabled colliders for cycleCollidersOnRepeat
        foreach (var bc in GetComponents<BoxCollider>())
            if (bc && bc.isTrigger && !triggerBoxes.Contains(bc))
                triggerBoxes.Add(bc);
        foreach (var sc in GetComponents<SphereCollider>())
            if (sc && sc.isTrigger && !triggerSpheres.Contains(sc))
                triggerSpheres.Add(sc);
        foreach (var cc in GetComponents<CapsuleCollider>())
            if (cc && cc.isTrigger && !triggerCapsules.Contains(cc))
                triggerCapsules.Add(cc);
    }

    public void OnTriggerEnter(Collider other)
    {
        // The layer tested is this trigger object's own layer, not the other collider's.
        string layerName = LayerMask.LayerToName(gameObject.layer);
        collidedWithTriggerObj = other;

        playerIsCollider = other.gameObject.name == "Inventory" || other.gameObject.name == "Feet" || other.gameObject.name == "Knee";
        if (layerName == "FeetOnly" || layerName == "HandOnly") playerOnlyAllowed = true;
        if (layerName == "EnemyColliders") enemyOnlyAllowed = true;

        // For example, a FeetOnly trigger rejects an object named Hand, and an EnemyColliders
        // trigger rejects one named Feet.
        if (playerOnlyAllowed && !playerIsCollider){return;}
        if (enemyOnlyAllowed && playerIsCollider){return;}

        // Any object sharing the activator's name passes, and a null activator turns the check
        // off.
        if (uniqueActivatorOnly
            && uniqueActivatorObj != null
            && uniqueActivatorObj.name != collidedWithTriggerObj.name)
        {
            MapLogger.Log(
                $"An object: {collidedWithTriggerObj.name} attempted to activate a unique-activator-only trigger: {gameObject.name}"
            );
            return;
        }

        // Set before the chance roll, so a failed roll still goes through HandleTriggerRepeat to
        // rearm.
        if (isTriggered){return;}
        isTriggered = true;

        // roll chance
        if (Random.value * 100f < percentChanceToTrigger)
        {
            // The delayed call can be cancelled by OnTriggerExit when
            // cancelTriggerDelayedActionOnExit is true.
            if (triggerDelay > 0f)
                Invoke(nameof(HandleTrigger), triggerDelay);
            else
                HandleTrigger();
        }
        else
        {
            HandleTriggerRepeat();
        }
    }

    private void HandleTrigger()
    {
        // Once this is marked, a later exit cancel leaves isTriggered set until the repeat reset.
        triggerHasBeenHandled = true;
        ToggleObjectAndComponents();
        PlayTriggerAudio();
        HandleTriggerRepeat();
    }

    public static class MapLogger
    {
        public static void Log(string args)
        {
            MelonLoader.MelonLogger.Msg(args);
        }
    }

    /// <summary>
    /// Components are found with GetComponentsInChildren without includeInactive, so components on
    /// inactive objects are skipped, and nothing is found if the target itself is inactive. The
    /// target's own active state is set last.
    /// </summary>
    private void ToggleObjectAndComponents()
    {
        if (targetGameObj)
        {
            foreach (var x in targetGameObj.GetComponentsInChildren<MeshRenderer>())
            {
                if (meshActive){ x.enabled = true; }
                else{ x.enabled = false; }
            }

            foreach (var x in targetGameObj.GetComponentsInChildren<BoxCollider>())
            {
                if (boxColliderActive){ x.enabled = true; }
                else{ x.enabled = false; }
            }

            foreach (var x in targetGameObj.GetComponentsInChildren<SphereCollider>())
            {
                if (sphereColliderActive){ x.enabled = true; }
                else{ x.enabled = false; }
            }

            foreach (var x in targetGameObj.GetComponentsInChildren<CapsuleCollider>())
            {
                if (capsuleColliderActive){ x.enabled = true; }
                else{ x.enabled = false; }
            }

            foreach (var x in targetGameObj.GetComponentsInChildren<MeshCollider>())
            {
                if (meshColliderActive){ x.enabled = true; }
                else{ x.enabled = false; }
            }

            foreach (var x in targetGameObj.GetComponentsInChildren<ParticleSystem>())
            {
                // Both calls include child systems. Stopping only halts emission, so live
                // particles finish their lifetime.
                if (particleSystemActive) { x.Play(true); }
                else{ x.Stop(true, ParticleSystemStopBehavior.StopEmitting); }
            }

            foreach (var x in targetGameObj.GetComponentsInChildren<Animator>())
            {
                if (animatorActive){ x.enabled = true; }
                else{ x.enabled = false; }
            }

            foreach (var x in targetGameObj.GetComponentsInChildren<Camera>())
            {
                if (cameraActive){ x.enabled = true; }
                else{ x.enabled = false; }
            }

            foreach (var aud in targetGameObj.GetComponentsInChildren<AudioSource>())
            {
                if (audSrcActive){ aud.enabled = true; }
                else{ aud.enabled = false; }
            }

            if (objActive){ targetGameObj.SetActive(true); }
            else{ targetGameObj.SetActive(false); }
        }
    }

    private void PlayTriggerAudio()
    {
        // Uses only sources on this trigger object, not on the target. Sources that are disabled,
        // have no clip or are already playing are skipped, so a repeat does not restart a sound.
        foreach (var src in gameObject.GetComponents<AudioSource>())
        {
            if (src && src.enabled && src.clip && !src.isPlaying)
                src.Play();
        }
    }

    private void HandleTriggerRepeat()
    {
        if (triggerRepeat == TriggerRepeat.Never)
        {
            isTriggered = true;
        }
        else if (triggerRepeat == TriggerRepeat.Always)
        {
            // A zero delay rearms at once, without the collider cycling that TriggerReset does.
            // For example, with 1 the trigger rearms one second after HandleTrigger or a failed
            // roll.
            if (triggerRepeatDelay == 0f)  isTriggered = triggerHasBeenHandled = false;
            else  Invoke(nameof(TriggerReset), triggerRepeatDelay);
        }
    }

    private void TriggerReset()
    {
        if (cycleCollidersOnRepeat)
        {
            foreach (var bc in triggerBoxes)
                if (bc.isTrigger)
                {
                    bc.enabled = false;
                    bc.enabled = true;
                }

            foreach (var sc in triggerSpheres)
                if (sc.isTrigger)
                {
                    sc.enabled = false;
                    sc.enabled = true;
                }

            foreach (var cc in triggerCapsules)
                if (cc.isTrigger)
                {
                    cc.enabled = false;
                    cc.enabled = true;
                }
        }
        // reset each state
        playerIsCollider = false;
        triggerHasBeenHandled = false;
        isTriggered = false;
    }

    public void OnTriggerExit(Collider other)
    {
        string layerName = LayerMask.LayerToName(gameObject.layer);
        collidedWithTriggerObj = other;

        playerIsCollider = other.gameObject.name == "Inventory" || other.gameObject.name == "Feet" || other.gameObject.name == "Knee";
        if (layerName == "FeetOnly" || layerName == "HandOnly") playerOnlyAllowed = true;
        if (layerName == "EnemyColliders") enemyOnlyAllowed = true;

        // Repeats the entry filters, so only colliders that could have triggered can cancel a
        // pending activation.
        if (playerOnlyAllowed && !playerIsCollider){return;}
        if (enemyOnlyAllowed && playerIsCollider){return;}

        if (uniqueActivatorOnly
            && uniqueActivatorObj != null
            && uniqueActivatorObj.name != collidedWithTriggerObj.name)
        {
            MapLogger.Log(
                $"An object: {collidedWithTriggerObj.name} attempted to activate a unique-activator-only trigger: {gameObject.name}"
            );
            return;
        }

        // Cancels only pending HandleTrigger calls, not TriggerReset. If HandleTrigger had not run
        // yet, the trigger is rearmed at once.
        if (cancelTriggerDelayedActionOnExit){
            CancelInvoke(nameof(HandleTrigger));
            if (!triggerHasBeenHandled) isTriggered = false;
        }
    }

    // ——— Hook for CMI’s OnPlayerDeath ———
    private void CMIHookOnPlayerDeath()
    {
        // Clears both flags without cancelling a pending HandleTrigger or TriggerReset.
        if (resetOnPlayerDeath)
            isTriggered = triggerHasBeenHandled = false;
    }
}
