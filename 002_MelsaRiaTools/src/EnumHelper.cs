using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace MelsaRia.Tools
{
    /// <summary>
    /// Helper class for working with enums.
    /// </summary>
    public class EnumHelper
    {
        /// <summary>
        /// Gets the display text for an <see cref="T:System.Enum"/> value.
        /// If the value is not valid, <see cref="F:System.String.Empty"/> is returned.
        /// </summary>
        /// <remarks>
        /// If the value has no <see cref="T:System.ComponentModel.DescriptionAttribute"/> 
        /// we return the Name that is given by the <see cref="T:System.Enum"/>.        
        /// </remarks>
        public static string GetEnumValueDescription(object value)
        {
            string displayValue = string.Empty;
            if (value != null)
            {
                Type underlyingType = value.GetType();                
                displayValue = GetEnumValueDescription(value, underlyingType);                
            }
            return displayValue;
        }

        /// <summary>
        /// Gets the display text for an <see cref="T:System.Enum"/> value.
        /// If the value is not valid, <see cref="F:System.String.Empty"/> is returned.
        /// </summary>
        /// <remarks>
        /// If the value has no <see cref="T:System.ComponentModel.DescriptionAttribute"/> 
        /// we return the Name that is given by the <see cref="T:System.Enum"/>.
        /// </remarks>
        /// <param name="type">Type.</param>
        /// <param name="value"><see cref="T:System.Enum"/></param>
        /// <returns><see cref="T:System.String"/></returns>
        public static string GetEnumValueDescription(object value, Type type)
        {
            string displayValue = string.Empty;
            if (value != null)
            {
                try
                {
                    // A value not defined in the enum gives a null name, which makes GetField
                    // throw ArgumentNullException and the result becomes empty.
                    displayValue = Enum.GetName(type, value);
                    object[] displayAttribute =
                        (type.GetField(displayValue)
                        .GetCustomAttributes(typeof(DescriptionAttribute), false));
                    DescriptionAttribute description = null;
                    if (displayAttribute.Length > 0)
                    {
                        description = (DescriptionAttribute)displayAttribute[0];
                    }
                    if (description != null)
                    {
                        displayValue = description.Description;
                    }
                }
                catch (ArgumentNullException)
                {
                    displayValue = string.Empty;
                }
                catch (ArgumentException)
                {
                    displayValue = value.ToString();
                }
            }
            return displayValue;
        }

        /// <summary>
        /// Each entry is a KeyValuePair of the enum value and its description, so callers can bind
        /// it as value and display text.
        /// </summary>
        public static IList ToList(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            var list = new ArrayList();
            var enumValues = Enum.GetValues(type);

            foreach (Enum value in enumValues)
            {                
                list.Add(new KeyValuePair<Enum, string>(value, GetEnumValueDescription(value)));
            }

            return list;
        }


        public static IDictionary<int, string> GetAll<TEnum>() where TEnum : struct
        {
            var enumType = typeof(TEnum);

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Enumeration type is expected.");
            }

            var dictionary = new Dictionary<int, string>();

            foreach (Enum item in Enum.GetValues(enumType))
            {
                var value = Convert.ToInt32(item);
                var name = Enum.GetName(enumType, item);
                // Two names for one value give the value twice; it keeps one entry.
                dictionary[value] = name;
            }

            return dictionary;
        }
        public static IDictionary<string, int> GetAllByName<TEnum>() where TEnum : struct
        {
            var enumType = typeof(TEnum);

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Enumeration type is expected.");
            }

            var dictionary = new Dictionary<string, int>();

            // The counter only numbers successful entries, so the reported position is one past
            // the last value added.
            int i = 1;
            foreach (string name in Enum.GetNames(enumType))
            {
                try
                {
                    var value = Convert.ToInt32(Enum.Parse(enumType, name));
                    // Names are unique within an enum, so each name, aliases too, is one key.
                    dictionary.Add(name, value);
                    i++;
                }
                catch (Exception e)
                {
                    throw new Exception($"Error with enum {name} near line {i}", e);
                }
               
            }

            return dictionary;
        }

        public static IDictionary<int, string> GetAllUsingDisplayDescription<TEnum>() where TEnum : struct
        {
            var enumType = typeof(TEnum);

            if (!enumType.IsEnum)
            {
                throw new ArgumentException("Enumeration type is expected.");
            }

            var dictionary = new Dictionary<int, string>();

            foreach (Enum item in Enum.GetValues(enumType))
            {
                var value = Convert.ToInt32(item);
                // Descriptions may repeat across values, which is allowed here because the value
                // is the key; two names for one value keep one entry.
                var description = GetEnumValueDescription(item, enumType);
                dictionary[value] = description;
            }

            return dictionary;
        }
    }
}
