// Stand-in for the maker's utility library (Tools.ComponentModel): a description read from a resource class.
using System.ComponentModel;
using System.Reflection;

namespace Tools.ComponentModel;

[AttributeUsage(AttributeTargets.All)]
public class LocalizedDescriptionAttribute : DescriptionAttribute
{
    public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
    {
        ResourceKey = resourceKey;
        ResourceType = resourceType;
    }

    public string ResourceKey { get; }

    public Type ResourceType { get; }

    /// <summary>The text of <see cref="ResourceKey"/>: the static property of that name on <see cref="ResourceType"/>.</summary>
    public override string Description
    {
        get
        {
            var property = ResourceType.GetProperty(ResourceKey, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            return property?.GetValue(null) as string ?? ResourceKey;
        }
    }
}
