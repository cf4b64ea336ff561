// Stand-in for ModThatIsNotMod's custom MonoBehaviour handler, with the map loader's part that adds a behaviour by name; not the real mod.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace ModThatIsNotMod.MonoBehaviours;

public static class CustomMonoBehaviourHandler
{
    static readonly Dictionary<string, Type> registered = new();
    static readonly Dictionary<GameObject, Dictionary<string, string>> fieldValues = new();

    /// <summary>
    /// Only keeps the type by name here; ModThatIsNotMod also injects it into Il2Cpp through
    /// ClassInjector.
    /// </summary>
    public static void RegisterMonoBehaviourInIl2Cpp<T>() where T : MonoBehaviour => registered[typeof(T).Name] = typeof(T);

    public static MonoBehaviour AddMonoBehaviour(GameObject obj, string name, Dictionary<string, string> values)
    {
        fieldValues[obj] = values;
        return registered.TryGetValue(name, out var type) ? (MonoBehaviour)obj.AddComponent(type) : null;
    }

    public static void SetFieldValues(MonoBehaviour behaviour)
    {
        foreach (var pair in fieldValues[behaviour.gameObject])
        {
            var field = behaviour.GetType().GetField(pair.Key);
            field.SetValue(behaviour, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, pair.Value) : Convert.ChangeType(pair.Value, field.FieldType, CultureInfo.InvariantCulture));
        }
    }
}
