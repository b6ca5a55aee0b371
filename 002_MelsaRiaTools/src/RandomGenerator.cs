using System;
using System.Security.Cryptography;

namespace MelsaRia.Tools
{
    /// <summary>
    /// Random numbers from the platform cryptographic generator, not from System.Random.
    /// </summary>
    public class RandomGenerator
    {
        private RandomNumberGenerator _randomNumberGenerator;

        public RandomGenerator()
        {
            _randomNumberGenerator = RandomNumberGenerator.Create();
        }

        /// <summary>
        /// Full uint range, 0 to 4,294,967,295, from 4 random bytes in machine byte order.
        /// </summary>
        public uint GetRandomInt()
        {
            byte[] randomInt = new byte[4];
            _randomNumberGenerator.GetBytes(randomInt);

            return BitConverter.ToUInt32(randomInt, 0);
        }

        /// <summary>
        /// numberOfDigits can be at most 10, because uint.MaxValue has 10 digits. Zero or a
        /// negative value makes Substring return "", which Convert.ToUInt32 rejects.
        /// </summary>
        public uint GetRandomInt(int numberOfDigits)
        {
            if (numberOfDigits > 10)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfDigits), "Integers cannot be longer than 10 digits.  Cannot get random integer longer than 10.");
            }

            uint randomInteger = GetRandomInt();
            string integerAsString = randomInteger.ToString();
            // Retries until the value has at least the requested digits and its last
            // numberOfDigits digits don't start with 0. For example, 10 digits requires a draw of
            // 1,000,000,000 or more.
            while (integerAsString.Length < numberOfDigits || (numberOfDigits > 0 && integerAsString[integerAsString.Length - numberOfDigits] == '0'))
            {
                randomInteger = GetRandomInt();
                integerAsString = randomInteger.ToString();
            }

            // If it is exact length provided, then return it.  Otherwise, return its last digits with the correct length,
            // which are evenly spread, unlike the leading ones.
            if (integerAsString.Length > numberOfDigits)
            {
                // For example, 3141592653 with 4 digits gives 2653.
                return Convert.ToUInt32(integerAsString.Substring(integerAsString.Length - numberOfDigits));
            }
            return Convert.ToUInt32(randomInteger.ToString().Substring(0, numberOfDigits));
        }
    }
}
