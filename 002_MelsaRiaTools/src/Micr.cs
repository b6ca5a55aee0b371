using MelsaRia.Tools.Extensions;
using System;

namespace MelsaRia.Tools
{
    /// <summary>
    /// parses the semi-standard X9 MICR line
    /// using the standard X9 format
    /// with some minor additions. Verification of values is done on each part of the MICR and verification
    /// </summary>
    /// <remarks>
    /// This will have to be adjusted for different countries.
    /// </remarks>
    public class Micr
    {
        /// <summary>
        /// text on just of the string, minus trailing spaces
        /// </summary>
        public string MicrLine;

        /// <summary>
        /// text of the micr that is on-us, without trailing spaces
        /// /// </summary>
        public string AuxOnUs;
        /// <summary>
        /// text of the micr that is on-us, without trailing spaces
        /// /// </summary>
        public string OnUs;

        /// <summary>
        /// should be true. used internally until we release v2.05w
        /// </summary>
        public bool ImagesOK;


        /// <summary>
        /// if valid Micr was found
        /// </summary>
        public bool MicrOK;

        /// <summary>
        /// the confidence of the successful micr parsing, on scale of 0-99
        /// </summary>
        public int MicrConfidence;

        public bool ImagesTooDark;

        public bool ImagesTooLight;

        /// <summary>
        /// #0 = both images size match, 1 = front size did not match, 2 = back image size did not match
        /// </summary>
        public int ImageNotSize;

        /// <summary>
        /// true if the orientation code was wrong which means the front image is missing
        /// </summary>
        public bool FrontMissing;

        /// <summary>
        /// account number only
        /// </summary>
        public string Account;
        
        public string Epc;
        
        public string Routing;
        public string CheckNumber;

        public double Amount;

        /// <summary>
        /// CheckNumber and the text fields not set here start as null.
        /// </summary>
        public Micr()
        {
            Account = "";
            Amount = 0.0;
            Epc = "";
            Routing = "";
        }

        /// <summary>
        /// is the account number valid, that is all digits
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public static bool IsValidAccount(string a)
        {
            // Throws if the extension method does not accept a null string.
            return a.IsNaturalNumber();            
        }

        /// <summary>
        /// is the check number valid, that is all digits
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        /// /// <remarks>Be carefull with this as there could be non-numeric records containing 'TCKIns' and other things</remarks>
        public static bool IsValidCheckNum(string a)
        {            
            return a.IsNaturalNumber();
        }

        //Valid as far as the weighted mod 10 checksum is concerned                
        public static bool IsValidRT(string rn)
        {
           
            bool fReturnValue = false;
            if (rn != null)
            {

                if (rn.Length == 9)
                {
                    // Weights repeat 3, 7, 1 across all nine digits and the sum must be a multiple
                    // of ten; non-digit characters are not rejected.
                    if ((((rn[0] - '0') * 3) + ((rn[1] - '0') * 7) + (rn[2] - '0') +
                        ((rn[3] - '0') * 3) + ((rn[4] - '0') * 7) + (rn[5] - '0') +
                        ((rn[6] - '0') * 3) + ((rn[7] - '0') * 7) + (rn[8] - '0')) % 10 == 0)
                    {
                        fReturnValue = true;
                    }
                }                    

            }
            return fReturnValue;
        }

        //Computes the check digit from the first eight digits and compares it with the ninth.
        //000000000 returns 'true'.

        public static bool IsRoutingNumberValid(string routingNumber)
        {
            if(string.IsNullOrWhiteSpace(routingNumber))
            {
                return false;
            }
            else if(routingNumber.Length != 9)
            {
                return false;
            }
            else if(!routingNumber.IsNumeric())
            {
                return false;
            }
            else
            {//it is numeric and 9 digits long

                 // The check digit is what brings the weighted sum of the first eight digits to a
                 // multiple of ten.
                 var valid = int.Parse(routingNumber[0].ToString()) * 3 +
                             int.Parse(routingNumber[1].ToString()) * 7 +
                             int.Parse(routingNumber[2].ToString()) +
                             int.Parse(routingNumber[3].ToString()) * 3 +
                             int.Parse(routingNumber[4].ToString()) * 7 +
                             int.Parse(routingNumber[5].ToString()) +
                             int.Parse(routingNumber[6].ToString()) * 3 + 
                             int.Parse(routingNumber[7].ToString()) * 7;

                int checksum;
                if ((valid % 10) != 0)
                {
                    // For a weighted sum of 47 the ninth digit must be 3.
                    checksum = 10 - valid % 10;
                }
                else
                {
                    checksum = 0;
                }

                if (checksum != int.Parse(routingNumber[8].ToString()))
                {
                    return false;
                }
            }


            return true;
        }

        public static string GetIXCheckNumText(string v)
        {
            if (string.IsNullOrWhiteSpace(v))
            {
                return null;
            }

            return v.RemoveNonNumerics();                        
        }

        public static string GetIXAccountNumText(string v)
        {
            if (string.IsNullOrWhiteSpace(v))
            {
                return null;
            }
            // Keeps at most 18 digits so the value fits in a long.
            return v.RemoveNonNumerics().Left(18);            
        }


        public static long? GetIXAccountNum(string v)
        {
            long? value = null;
            try
            {
                var valueText = GetIXAccountNumText(v);

                if (valueText != null)
                {
                    // Input with no digits gives an empty string and this conversion throws, which
                    // is reported as an exception.
                    value = Convert.ToInt64(valueText);
                }                    
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get IXAccountNum from " + v, ex);
            }
            return value;
        }        

        public static long? GetIXCheckNum(string v)
        {
            long? value = null;
            try
            {
                var valueText = GetIXCheckNumText(v);

                if (valueText != null)
                {
                    // A check number longer than 19 digits overflows long and is reported as an
                    // exception.
                    value = Convert.ToInt64(valueText);
                }                    
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to get IXCheckNum from " + v, ex);
            }
            return value;           
        }        
    }
}
