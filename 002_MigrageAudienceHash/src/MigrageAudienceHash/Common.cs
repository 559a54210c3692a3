/*
 * Hashes a string by summing its UTF-16 code units, so "ab" gives 97+98=195.
 */
using System;

namespace MigrageAudienceHash
{
    public class Common
    {
        public static int GetHash(string value)
        {
            long sum = 0;
            foreach (char c in value)
            {
                sum += c;
            }
            return Convert.ToInt32(sum);
        }
    }
}
