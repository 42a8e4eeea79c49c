/*
 * Compares by walking both strings at once: digit runs compare as numbers, other characters one at
 * a time ignoring case, and the first difference decides.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Orders names so that the numbers inside them compare by value: "Level 2" comes before "Level 10"
/// </summary>
public class AlphanumComparator : IComparer<string>
{
    public int Compare(string X, string Y)
    {
        if (X == null || Y == null)
            return string.CompareOrdinal(X, Y);

        int i = 0, j = 0;
        while (i < X.Length && j < Y.Length)
        {
            if (char.IsDigit(X[i]) && char.IsDigit(Y[j]))
            {
                int startX = i, startY = j;
                while (i < X.Length && char.IsDigit(X[i])) i++;
                while (j < Y.Length && char.IsDigit(Y[j])) j++;
                string numberX = X.Substring(startX, i - startX).TrimStart('0');
                string numberY = Y.Substring(startY, j - startY).TrimStart('0');
                // Without leading zeros, the longer run is the larger number, so "10" beats "2" on
                // length alone; equal lengths compare digit by digit, so nothing is parsed and
                // nothing can overflow.
                int result = numberX.Length != numberY.Length ? numberX.Length.CompareTo(numberY.Length) : string.CompareOrdinal(numberX, numberY);
                if (result != 0)
                    return result;
            }
            else
            {
                int result = string.Compare(X[i].ToString(), Y[j].ToString(), StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                    return result;
                i++;
                j++;
            }
        }
        // When everything so far is equal, the string with characters left sorts later, so "Level
        // 2" comes before "Level 2b".
        return (X.Length - i).CompareTo(Y.Length - j);
    }
}
