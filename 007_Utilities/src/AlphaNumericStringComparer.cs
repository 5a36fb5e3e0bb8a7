/*
 * Splits both strings into chunks, each a longest run of digits or of non-digits, and compares
 * them pair by pair; the first unequal pair decides. For "Input 2" against "Input 10", the "Input
 * " chunks match, then "2" has one digit against two, so it sorts first.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    /// <summary>
    /// Orders names as people read them: runs of digits compare by their number, so "Input 2"
    /// comes before "Input 10"; other text compares without regard to case.
    /// </summary>
    public class AlphaNumericStringComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            // Null sorts before any string, and two nulls are equal.
            if (x == null || y == null)
                return x == null ? (y == null ? 0 : -1) : 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                bool xDigit = char.IsDigit(x[i]);
                bool yDigit = char.IsDigit(y[j]);
                int iEnd = i, jEnd = j;
                while (iEnd < x.Length && char.IsDigit(x[iEnd]) == xDigit) iEnd++;
                while (jEnd < y.Length && char.IsDigit(y[jEnd]) == yDigit) jEnd++;

                string xChunk = x.Substring(i, iEnd - i);
                string yChunk = y.Substring(j, jEnd - j);
                int result;
                if (xDigit && yDigit)
                {
                    // Leading zeros are dropped, so the longer number is the larger and numbers of
                    // equal length compare digit by digit; "007" equals "7".
                    string xNumber = xChunk.TrimStart('0');
                    string yNumber = yChunk.TrimStart('0');
                    result = xNumber.Length != yNumber.Length
                        ? xNumber.Length.CompareTo(yNumber.Length)
                        : string.CompareOrdinal(xNumber, yNumber);
                }
                else
                {
                    result = string.Compare(xChunk, yChunk, StringComparison.OrdinalIgnoreCase);
                }
                if (result != 0)
                    return result;
                i = iEnd;
                j = jEnd;
            }
            // Once either string is used up, the one with fewer characters left comes first, so
            // "Input" precedes "Input 1".
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
