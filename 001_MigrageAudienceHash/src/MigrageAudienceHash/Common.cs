using System;

namespace MigrageAudienceHash
{
    /// <summary>
    /// Hashes an audience string into a small bucket number stored with each record.
    /// </summary>
    public class Common
    {
        public static int GetHash(string value)
        {
            // Null, empty or whitespace input yields 0.
            if (String.IsNullOrWhiteSpace(value))
                return default;

            int prime = 331;
            int hash = 0;
            int max = 1024;

            for (int i = 0; i < value.Length; i++)
            {
                // Each character is weighted by its position, so "ab" and "ba" hash differently;
                // the modulo keeps the result in 0..1023, and the product is taken in long so long
                // strings do not overflow.
                hash = (int)((hash + ((long)value[i] * (i + 1) * prime)) % max);
            }
            return hash;
        }
    }
}
