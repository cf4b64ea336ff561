// The host's part for draraTor: loads the mod as MelonLoader does, builds a small scene, and plays physics, the clock and the player.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MelonLoader;
using ModThatIsNotMod.MonoBehaviours;
using UnityEngine;

namespace Example;

public static class Program
{
    /// <summary>
    /// Keys of the arguments that run as steps, in argument order; every other argument becomes a
    /// field value for the behaviour.
    /// </summary>
    static readonly string[] steps = { "layer", "enter", "exit", "wait", "die" };

    public static int Main(string[] args)
    {
        // AddMonoBehaviour below gives null for a name nobody registered, so the mod has to be
        // created and started before that call.
        var info = Assembly.Load("draraTor").GetCustomAttribute<MelonInfoAttribute>();
        Console.WriteLine($"Loaded {info.Name} {info.Version} by {info.Author}");
        ((MelonMod)Activator.CreateInstance(info.SystemType)).OnApplicationStart();

        var target = new GameObject("Target");
        var lamp = new GameObject("Lamp");
        lamp.transform.SetParent(target.transform);
        // Each kind appears once except BoxCollider and AudioSource, which appear twice, and Print
        // reports all of them in this order.
        var parts = new[] { typeof(MeshRenderer), typeof(BoxCollider), typeof(BoxCollider), typeof(SphereCollider), typeof(CapsuleCollider), typeof(MeshCollider), typeof(ParticleSystem), typeof(Animator), typeof(Camera), typeof(AudioSource), typeof(AudioSource) }.Select(lamp.AddComponent).ToArray();
        var trigger = new GameObject("Trigger");
        var box = trigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        var audio = trigger.AddComponent<AudioSource>();
        // A one-second clip makes isPlaying true for one second after Play, which the tests read
        // as the trigger having fired.
        audio.clip = new AudioClip { length = 1 };
        trigger.AddComponent<RFX4_TransformMotion>().EffectsOnCollision.AddRange(new[] { target, new GameObject("Key") });

        // Splits each argument at '=': "triggerDelay=0.5" gives { "triggerDelay", "0.5" } and
        // "die" gives { "die" }.
        var split = args.Select(a => a.Split('=')).ToArray();
        // Non-step arguments need an '=' and distinct keys, since reading a[1] or ToDictionary
        // throws on a missing value or a repeated key.
        var values = split.Where(a => !steps.Contains(a[0])).ToDictionary(a => a[0], a => a[1]);
        if (!CustomMonoBehaviourHandler.AddMonoBehaviour(trigger, "TriggerToggleObjectAndComponents", values))
        {
            Console.WriteLine("TriggerToggleObjectAndComponents is not registered");
            return 1;
        }

        var inside = new List<Collider>();
        var cycled = box.timesEnabled;
        // Each call makes a new object, so exit sends a collider that matches the entered one only
        // by name.
        Collider Touch(string name) => new GameObject(name).AddComponent<BoxCollider>();
        // ParticleSystem is a Component, not a Behaviour, so its emitting flag is shown instead of
        // enabled.
        void Print(string step) => Console.WriteLine($"{step}: Target {target.activeSelf}, "
            + string.Join(", ", parts.Select(p => $"{p.GetType().Name} {(p is ParticleSystem particles ? particles.isEmitting : ((Behaviour)p).enabled)}"))
            + $", trigger AudioSource {audio.enabled} playing {audio.isPlaying}");

        Print("start");
        foreach (var step in split.Where(a => steps.Contains(a[0])))
        {
            // For a bare step such as "die" this is the key itself.
            var value = step[^1];
            switch (step[0])
            {
                case "layer": trigger.layer = LayerMask.NameToLayer(value); break;
                case "enter": inside.Add(Touch(value)); trigger.SendMessage("OnTriggerEnter", inside.Last()); break;
                case "exit": inside.RemoveAll(c => c.name == value); trigger.SendMessage("OnTriggerExit", Touch(value)); break;
                case "die": Player_Health.OnPlayerDeath?.Invoke(); break;
                case "wait":
                    // Invariant culture makes "0.5" parse the same whatever the machine's culture.
                    var end = Time.time + float.Parse(value, CultureInfo.InvariantCulture);
                    while (MonoBehaviour.RunNext(end))
                    {
                        // a trigger collider enabled again reports what is inside it at the next physics step
                        if (box.timesEnabled == cycled) continue;
                        cycled = box.timesEnabled;
                        inside.ForEach(c => trigger.SendMessage("OnTriggerEnter", c));
                    }
                    // Lands on the end even when nothing was queued, so audio that stopped within
                    // the wait reads as stopped.
                    Time.time = end;
                    break;
            }
            Print(string.Join("=", step));
        }
        return 0;
    }
}
