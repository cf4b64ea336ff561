// Stand-in for MelonLoader: only the members draraTor and the example host call, not MelonLoader itself.
using System;

namespace MelonLoader;

public abstract class MelonMod
{
    public virtual void OnApplicationStart() { }
}

public static class MelonLogger
{
    public static void Msg(string txt) => Console.WriteLine(txt);
}

[AttributeUsage(AttributeTargets.Assembly)]
public class MelonInfoAttribute : Attribute
{
    public MelonInfoAttribute(Type type, string name, string version, string author, string downloadLink = null) => (SystemType, Name, Version, Author) = (type, name, version, author);
    public Type SystemType { get; }
    public string Name { get; }
    public string Version { get; }
    public string Author { get; }
}

[AttributeUsage(AttributeTargets.Assembly)]
public class MelonGameAttribute : Attribute
{
    /// <summary>
    /// Both arguments are dropped here; MelonLoader's attribute keeps them as Developer and Name.
    /// </summary>
    public MelonGameAttribute(string developer, string name) { }
}
