/*
 * Runs the example host end to end: each test passes field settings and steps to Program.Main,
 * captures what it prints and checks chosen entries. Entry 0 is the loaded mod, entry 1 the start
 * state, then each step adds one entry, so a step sits at two plus its index among the steps
 * unless the behaviour printed a message of its own. Fired and Playing read an entry as the toggle
 * having run and as the trigger's one-second clip still sounding.
 */
using System;
using System.IO;
using Xunit;

namespace Tests;

public class TriggerJobsTests
{
    // Runs the example host with these arguments and returns the lines it prints: the loaded mod, the start line, then one line a step.
    static string[] Run(params string[] args)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { Assert.Equal(0, Example.Program.Main(args)); }
        finally { Console.SetOut(console); }
        return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>
    /// Target starts active and, with objActive unset, ends inactive once the toggle runs, so
    /// "Target False" marks a fire.
    /// </summary>
    static bool Fired(string line) => line.Contains("Target False");
    /// <summary>
    /// The trigger's own AudioSource ends each entry; its clip lasts one second, so this holds only
    /// within a second of its last Play.
    /// </summary>
    static bool Playing(string line) => line.EndsWith("playing True");

    [Fact]
    public void ModStartLoadsTheModAndRegistersTheBehaviour()
    {
        var lines = Run();
        Assert.Equal("Loaded draraTor 1.0.0 by Unknown", lines[0]);
        Assert.StartsWith("start: Target True,", lines[1]);
    }

    [Fact]
    public void FieldValuesReachTheBehaviourAndStartTakesItsTarget()
    {
        // Entry 2 is the enter step, before the half-second delay has run out; entry 3 comes after
        // the wait, when it has.
        var lines = Run("meshActive=true", "triggerDelay=0.5", "enter=Feet", "wait=0.5");
        Assert.False(Fired(lines[2]));
        Assert.StartsWith("wait=0.5: Target False, MeshRenderer True, BoxCollider False", lines[3]);
    }

    [Fact]
    public void ToggleSetsTheTargetAndEachComponentKindToItsFlag()
    {
        Assert.Equal("enter=Feet: Target True, MeshRenderer True, BoxCollider False, BoxCollider False, SphereCollider False, CapsuleCollider False, MeshCollider False, ParticleSystem True, Animator False, Camera False, AudioSource True, AudioSource True, trigger AudioSource True playing True",
            Run("objActive=true", "meshActive=true", "particleSystemActive=true", "audSrcActive=true", "enter=Feet")[^1]);
        Assert.Equal("enter=Feet: Target False, MeshRenderer False, BoxCollider True, BoxCollider True, SphereCollider False, CapsuleCollider True, MeshCollider False, ParticleSystem False, Animator True, Camera True, AudioSource False, AudioSource False, trigger AudioSource True playing True",
            Run("boxColliderActive=true", "capsuleColliderActive=true", "animatorActive=true", "cameraActive=true", "enter=Feet")[^1]);
    }

    [Fact]
    public void OnlyTheAllowedCollidersTrigger()
    {
        // Entries here are 2 layer, 3 first collider, 4 second collider; on FeetOnly only Feet
        // fires, on EnemyColliders only Zombie.
        var feetOnly = Run("layer=FeetOnly", "enter=Crate", "enter=Feet");
        Assert.False(Fired(feetOnly[3]));
        Assert.True(Fired(feetOnly[4]));
        var enemies = Run("layer=EnemyColliders", "enter=Feet", "enter=Zombie");
        Assert.False(Fired(enemies[3]));
        Assert.True(Fired(enemies[4]));
        Assert.False(Playing(Run("layer=FeetOnly", "triggerRepeatDelay=0", "enter=Feet", "wait=2", "enter=Crate")[^1]));

        // The refusal for Crate prints its own entry at 2, shifting the Crate and Key steps to 3
        // and 4; Key is the second object the host lists on the trigger's RFX4_TransformMotion.
        var unique = Run("uniqueActivatorOnly=true", "enter=Crate", "enter=Key");
        Assert.Equal("An object: Crate attempted to activate a unique-activator-only trigger: Trigger", unique[2]);
        Assert.False(Fired(unique[3]));
        Assert.True(Fired(unique[4]));
    }

    [Fact]
    public void ChanceAndDelayDecideWhenTheTriggerFires()
    {
        Assert.False(Fired(Run("percentChanceToTrigger=0", "enter=Feet")[^1]));
        // Leaving after half the one-second delay does not stop it: entry 4, the exit, is still
        // unfired, and the final wait reaches the full second.
        var stays = Run("triggerDelay=1", "enter=Feet", "wait=0.5", "exit=Feet", "wait=0.5");
        Assert.False(Fired(stays[4]));
        Assert.True(Fired(stays[^1]));
        var cancelled = Run("triggerDelay=1", "cancelTriggerDelayedActionOnExit=true", "enter=Feet", "wait=0.5", "exit=Feet", "wait=1", "enter=Feet", "wait=1");
        Assert.False(Fired(cancelled[5]));
        Assert.True(Fired(cancelled[^1]));
    }

    [Fact]
    public void RepeatFiresAgainOnlyAsSet()
    {
        Assert.False(Playing(Run("triggerRepeat=Never", "enter=Feet", "wait=2", "enter=Feet")[^1]));
        // Trace: fire at 0, clip ends at 1, the entry at 1.5 is still within the two-second repeat
        // delay and stays silent, the entry at 2.5 plays.
        var delayed = Run("triggerRepeatDelay=2", "enter=Feet", "wait=1.5", "enter=Feet", "wait=1", "enter=Feet");
        Assert.False(Playing(delayed[4]));
        Assert.True(Playing(delayed[^1]));
        // The one-second wait ends exactly when the clip does and isPlaying compares with <, so
        // sound after the second entry means a new fire.
        Assert.True(Playing(Run("triggerRepeatDelay=0", "enter=Feet", "wait=1", "enter=Feet")[^1]));
        // The host re-sends entries whenever the trigger's BoxCollider is enabled again, so Feet,
        // still inside, fires it again within the wait; without cycling the clip has stopped by
        // two seconds.
        Assert.True(Playing(Run("cycleCollidersOnRepeat=true", "enter=Feet", "wait=2")[^1]));
        Assert.False(Playing(Run("enter=Feet", "wait=2")[^1]));
        Assert.True(Playing(Run("cancelTriggerDelayedActionOnExit=true", "enter=Feet", "wait=0.5", "exit=Feet", "wait=2", "enter=Feet")[^1]));
        Assert.True(Playing(Run("triggerRepeatDelay=0", "triggerDelay=1", "cancelTriggerDelayedActionOnExit=true", "enter=Feet", "wait=1", "enter=Feet", "wait=0.5", "exit=Feet", "enter=Feet", "wait=1")[^1]));
    }

    [Fact]
    public void PlayerDeathResetsOnlyWhenSet()
    {
        Assert.True(Playing(Run("triggerRepeat=Never", "resetOnPlayerDeath=true", "enter=Feet", "wait=2", "die", "enter=Feet")[^1]));
        Assert.True(Playing(Run("triggerRepeat=Never", "resetOnPlayerDeath=true", "triggerDelay=1", "cancelTriggerDelayedActionOnExit=true", "enter=Feet", "wait=1", "die", "enter=Feet", "wait=0.5", "exit=Feet", "enter=Feet", "wait=1")[^1]));
        Assert.False(Playing(Run("triggerRepeat=Never", "enter=Feet", "wait=2", "die", "enter=Feet")[^1]));
    }
}
