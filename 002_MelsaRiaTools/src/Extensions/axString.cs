/*
 * Turns an integer flag into one of three text forms, and builds pre-filled strings whose length
 * follows a StringBuilder's capacity.
 */
namespace MelsaRia.Tools.Extensions
{
    static class axString
    {
        public enum EBoolFormat
        {
            ZeroOrOne,
            TrueFalse,
            YesNo
        };

        #region Public methods

        /// <summary>
        /// Only n == 1 counts as true, so GetBoolText(2, EBoolFormat.YesNo) returns "No".
        /// </summary>
        public static string GetBoolText(int n, EBoolFormat eFormat)
        {
            bool b = (n == 1);

            string s;

            switch (eFormat)
            {
                case EBoolFormat.TrueFalse:
                    s = b ? "True" : "False";
                    break;

                case EBoolFormat.YesNo:
                    s = b ? "Yes" : "No";
                    break;

                case EBoolFormat.ZeroOrOne:
                // An enum value outside the three named ones also uses the 1/0 form.
                default:
                    s = b ? "1" : "0";
                    break;
            }

            return s;
        }
        #endregion

        #region StringBuilder support

        // All strings that will serve as ref must be created before calling a method. 
        // You allocate storage by calling the StringBuilder constructor with an argument specifying the size.
        internal static void InitStr(int len, ref string s, out System.Text.StringBuilder sb)
        {
            sb = new System.Text.StringBuilder(len);
            sb.Append('\0');
            // With len 64, the result is a null character followed by 56 asterisks, 57 characters
            // in all; a Capacity below 8 makes the count negative and Append throws.
            sb.Append('*', (sb.Capacity - 8));
            s = sb.ToString();
        }

        internal static void InitStr(string input, int len, ref string s, out System.Text.StringBuilder sb)
        {
            sb = new System.Text.StringBuilder(input, len);
            sb.Append('\0');
            sb.Append('*', (sb.Capacity - 8));
            s = sb.ToString();
        }
        #endregion
    }
}
