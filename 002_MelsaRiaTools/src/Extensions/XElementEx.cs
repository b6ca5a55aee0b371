/*
 * Reads typed values from XML attributes and elements, mapping missing or malformed text to a
 * fallback instead of an exception. Each typed reader looks up the attribute and converts its text
 * with the matching Convert method. A missing attribute and a failed conversion give the same
 * result: null for the nullable overloads, the caller's default for the others. The BWC variants
 * read a second attribute first and pass its value on as the default, so the primary attribute
 * wins when both exist. The descendant overloads and FirstDescendant read only the first matching
 * descendant in document order.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace MelsaRia.Tools.Extensions
{
    public static class XElementEx
    {
        /// <summary>
        /// Unlike the typed readers, this has no try block. A present attribute returns its text
        /// unchanged, even when it is empty.
        /// </summary>
        public static string AttributeAsString(this XElement e, string attrib, string defaultValue = null)
        {
            var result = defaultValue;
            var attribute = e.Attribute(attrib);
            if (attribute != null) { result = attribute.Value; }

            return result;
        }
        /// <summary>
        /// Retrieves the value of attrib, falling back to the value of attribBWC when attrib does not exist
        /// </summary>
        public static string AttributeAsStringBWC(this XElement e, string attrib, string attribBWC, string defaultValue = null)
        {
            try
            {
                // The attribBWC value only replaces defaultValue, so attrib still overrides it.
                // Example: attrib absent and attribBWC="x" gives "x"; when both are present,
                // attrib's value is returned.
                var attribute = e.Attribute(attribBWC);
                if (attribute != null) { defaultValue = attribute.Value; }

            }
            catch { }

            return e.AttributeAsString(attrib, defaultValue);
        }
        /// <summary>
        /// Callers cannot tell a missing attribute from bad text, because both give null. For
        /// example, "abc" throws FormatException and "3000000000" throws OverflowException, and
        /// each is caught into null.
        /// </summary>
        public static int? AttributeAsInt(this XElement e, string attrib)
        {
            int? result = null;
            try
            {
                var attribute = e.Attribute(attrib);                
                if (attribute != null)
                { result = Convert.ToInt32(attribute.Value); }
            }
            catch { result = null; }      

            return result;
        }
        /// <summary>
        /// Follows the same rules as the nullable overload, but a failure returns defaultValue. An
        /// attribute with text "" also yields defaultValue, not zero.
        /// </summary>
        public static int AttributeAsInt(this XElement e, string attrib, int defaultValue)
        {
            int result = defaultValue;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToInt32(attribute.Value); }
            }
            catch { result = defaultValue; }

            return result;
        }
        /// <summary>
        /// Converts the element's Value, which joins the text of all its descendants. A null
        /// element skips conversion and returns defaultValue.
        /// </summary>
        public static int ElementAsInt(this XElement e, int defaultValue)
        {
            int result = defaultValue;
            try
            {

                if (e != null)
                { result = Convert.ToInt32(e.Value); }
            }
            catch { result = defaultValue; }

            return result;
        }
        /// <summary>
        /// 64-bit counterpart of AttributeAsInt, so text such as "3000000000" parses here instead
        /// of overflowing.
        /// </summary>
        public static long? AttributeAsLong(this XElement e, string attrib)
        {
            long? result = null;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToInt64(attribute.Value); }
            }
            catch { result = null; }     

            return result;
        }
        public static long AttributeAsLong(this XElement e, string attrib, long defaultValue)
        {
            long result = defaultValue;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToInt64(attribute.Value); }
            }
            catch { result = defaultValue; }  

            return result;
        }

        /// <summary>
        /// Convert.ToBoolean accepts only "True" or "False", ignoring case and surrounding
        /// whitespace. Text such as "1" or "yes" throws and falls back to defaultValue.
        /// </summary>
        public static bool AttributeAsBool(this XElement e, string attrib, bool defaultValue)
        {
            bool result = defaultValue;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToBoolean(attribute.Value); }
            }
            catch { result = defaultValue; }

            return result;
        }
        public static bool AttributeAsBoolBWC(this XElement e, string attrib, string attribBWC, bool defaultValue)
        {
            try
            {
                // If attribBWC holds unparsable text, the catch leaves the caller's defaultValue
                // unchanged, and that value then passes to the primary lookup.
                var attribute = e.Attribute(attribBWC);
                if (attribute != null) { defaultValue = Convert.ToBoolean(attribute.Value); }

            }
            catch { }

            return e.AttributeAsBool(attrib, defaultValue);
        }
        /// <summary>
        /// Nullable form: null means the attribute is absent or is not "True"/"False" in any
        /// casing.
        /// </summary>
        public static bool? AttributeAsBool(this XElement e, string attrib)
        {
            bool? result = null;
            try
            {
                var attribute = e.Attribute(attrib);
              
                if (attribute != null)
                { result = Convert.ToBoolean(attribute.Value); }
            }
            catch { result = null; }      

            return result;
        }

        /// <summary>
        /// Parsing follows the current culture, so the character read as the decimal separator
        /// depends on the running thread's culture.
        /// </summary>
        public static decimal? AttributeAsDecimal(this XElement e, string attrib)
        {
            decimal? result = null;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToDecimal(attribute.Value); }
            }
            catch { result = null; }        

            return result;
        }
        /// <summary>
        /// Same culture-dependent parsing, but returns defaultValue on absence or failure.
        /// </summary>
        public static decimal AttributeAsDecimal(this XElement e, string attrib, decimal defaultValue)
        {
            decimal result = defaultValue;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToDecimal(attribute.Value); }
            }
            catch { result = defaultValue; }       

            return result;
        }
        /// <summary>
        /// Parses with the same current-culture rules as AttributeAsDecimal, and gives null for
        /// missing or invalid text.
        /// </summary>
        public static double? AttributeAsDouble(this XElement e, string attrib)
        {
            double? result = null;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToDouble(attribute.Value); }
            }
            catch { result = null; }        

            return result;
        }
        public static double AttributeAsDouble(this XElement e, string attrib, double defaultValue)
        {
            double result = defaultValue;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToDouble(attribute.Value); }
            }
            catch { result = defaultValue; }        

            return result;
        }
        /// <summary>
        /// Date text is read with current-culture rules, and a format it cannot recognise gives
        /// null.
        /// </summary>
        public static DateTime? AttributeAsDateTime(this XElement e, string attrib)
        {
            DateTime? result = null;
            try
            {
                var attribute = e.Attribute(attrib);
                if (attribute != null)
                { result = Convert.ToDateTime(attribute.Value); }
            }
            catch { result = null; }         

            return result;
        }
        /// <summary>
        /// Descendants walks eMain's subtree in document order and leaves out eMain itself. Only
        /// the first element with that name is read. If that element lacks the attribute, later
        /// matches are not tried and defaultValue is returned.
        /// </summary>
        public static int AttributeAsInt(this XElement eMain, string descendants, string attrib, int defaultValue)
        {
            int result = defaultValue;
            var descendant = (from code in eMain.Descendants(descendants) select code);
            int i = 0;
            foreach (var e in descendant)
            {
                result = e.AttributeAsInt(attrib, defaultValue);
                i++;
                // i is 1 after the first pass, so the loop always stops after one element.
                if (i > 0) break;
            }

            return result;
        }
        /// <summary>
        /// Reads the first matching descendant only, and gives null when there is no such element
        /// or no valid attribute on it.
        /// </summary>
        public static decimal? AttributeAsDecimal(this XElement eMain, string descendants, string attrib)
        {
            decimal? result = null;
            var descendant = (from code in eMain.Descendants(descendants) select code);
            int i = 0;
            foreach (var e in descendant)
            {
                result = e.AttributeAsDecimal(attrib);
                i++;
                if (i> 0) break;
            }

            return result;
        }
        /// <summary>
        /// Default-returning form of the first-descendant decimal lookup. A match with bad text and
        /// no match at all both give defaultValue.
        /// </summary>
        public static decimal AttributeAsDecimal(this XElement eMain, string descendants, string attrib, decimal defaultValue)
        {
            decimal result = defaultValue;
            var descendant = (from code in eMain.Descendants(descendants) select code);
            int i = 0;
            foreach (var e in descendant)
            {
                result = e.AttributeAsDecimal(attrib, defaultValue);
                i++;
                if (i > 0) break;
            }

            return result;
        }
        /// <summary>
        /// Reads the date from the first matching descendant. No match, a missing attribute or
        /// unparsable text gives null.
        /// </summary>
        public static DateTime? AttributeAsDateTime(this XElement eMain, string descendants, string attrib)
        {
            DateTime? result = null;
            var descendant = (from code in eMain.Descendants(descendants) select code);
            int i = 0;
            foreach (var e in descendant)
            {
                result = e.AttributeAsDateTime(attrib);
                i++;
                if (i > 0) break;
            }

            return result;
        }
        /// <summary>
        /// Returns the first element with this name in document order, or null when the subtree has
        /// none. Like the overloads above, it stops after one iteration.
        /// </summary>
        public static XElement FirstDescendant(this XElement x, string descendant)
        {
            XElement result = null;
            var descendants = (from code in x.Descendants(descendant) select code);
            int i = 0;
            foreach (var e in descendants)
            {
                result = e;
                i++;
                if (i > 0) break;
            }

            return result;
        }
    }
}
