using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace MelsaRia.Tools.Extensions;

/// <summary>
/// Contains only the extension methods that use reflection.
/// </summary>
public static class TypeExtensions
{

	#region METHODS/FUNCTIONS
	/// <summary>
	/// Gets the filtered/non-excluded properties of a type.
	/// </summary>
	/// <param name="type">The type.</param>
	/// <returns></returns>
	public static PropertyInfo[] GetFilteredProperties(this Type type)
	{
		// Only public properties are returned, and an empty array when every one carries the
		// exclude attribute.
		return [.. type.GetProperties().Where(pi => pi.GetCustomAttributes(typeof(ExcludePropertyAttribute), true).Length == 0)];
	}

	/// <summary>
	/// https://stackoverflow.com/questions/6145888/how-to-get-an-objects-property-value-by-string-property-name
	/// </summary>
	/// <param name="type">The type.</param>
	/// <param name="name">The name of the property.</param>
	/// <returns>A string under all circumstances.</returns>
	public static string GetPropertyDescription(this Type type, string name)
	{
		// The name itself is returned when no such property exists or it has no Description
		// attribute.
		string returnValue = name;

		// The lookup is case-sensitive and throws when several public properties share this name.
		PropertyInfo? propertyInfo = type.GetProperty(name);
		if (propertyInfo != null)
		{
			object[] attributes = propertyInfo.GetCustomAttributes(typeof(DescriptionAttribute), true);
			if (attributes.Length > 0)
			{
				returnValue = ((DescriptionAttribute)attributes[0]).Description;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// A value of an object process at runtime.
	/// </summary>
	/// <param name="target">The target.</param>
	/// <param name="propertyName">The name of the property with the value.</param>
	/// <returns></returns>
	public static object? GetPropertyValue(object? target, string propertyName)
	{
		if (!string.IsNullOrWhiteSpace(propertyName) && target != null)
		{
			// Blank names and null targets return null; an unknown property name also yields null.
			return target.GetType().GetProperty(propertyName)?.GetValue(target, null);
		}
		return null;
	}
	#endregion
}
