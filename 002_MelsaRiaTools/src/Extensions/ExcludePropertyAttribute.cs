using System;

namespace MelsaRia.Tools.Extensions
{
    /// <summary>
    /// Marks a property that TypeExtensions.GetFilteredProperties leaves out.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcludePropertyAttribute : Attribute
    {
    }
}
