using System;

namespace MelsaRia.Tools.Extensions
{
    /// <summary>
    /// Define a ExtensionAttribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
    internal class ExtensionAttribute : Attribute
    {
    }
}
