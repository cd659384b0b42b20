/*
 * Appends, strips and checks a decimal checksum written after a separator, "++" by default. The
 * text is cut into five-character chunks, and each chunk yields one check digit computed from the
 * decimal digits of its ASCII codes. Validate splits at the separator and recomputes over the
 * first part.
 */
using System.Collections.Generic;
using System.Linq;
namespace MeldaRen.Core.HelperClasses
{
internal static class ChecksumGenerator
{
    private static readonly int[] Results = {0, 2, 4, 6, 8, 1, 3, 5, 7, 9};
    private static int CheckDigit(IList<int> digits)
    {
        int i = 0;
        var lengthMod = digits.Count % 2;
        // Digits whose index parity equals the list length's parity keep their value, the rest go
        // through Results; the sum times 9, mod 10, is the check digit. Example: [1,2] gives 1 +
        // Results[2] = 5, and 45 % 10 = 5.
        return digits.Sum(d => (i++ % 2) == lengthMod ? d : Results[d]) * 9 % 10;
    }
    private static IList<int> AppendCheckDigit(IList<int> digits)
    {
        IList<int> l = digits;
        // The digit is added to the caller's own list, not to a copy.
        l.Add(CheckDigit(digits));
        return l;
    }
    private static bool HasValidCheckDigit(IList<int> digits)
    {
        return digits.Last() == CheckDigit(digits.Take(digits.Count - 1).ToList());
    }
    private static IList<int> ToDigitList(string digits)
    {
        // Each character becomes its ASCII code in decimal, so "A" gives 65 and the digits 6 and
        // 5, keeping every value within 0 to 9 for Results.
        byte[] b = System.Text.Encoding.ASCII.GetBytes(digits);
        string st = "";
        foreach (byte by in b)
            st += by.ToString();
        return st.Select(d => d - '0').ToList();
    }
    private static string CheckDigit(string digits)
    {
        return CheckDigit(ToDigitList(digits)).ToString();
    }
    private static string AppendCheckDigit(string digits)
    {
        return digits + CheckDigit(digits);
    }
    private static bool HasValidCheckDigit(string digits)
    {
        return HasValidCheckDigit(ToDigitList(digits));
    }
    private static IList<int> ToDigitList(int digits)
    {
        return digits.ToString().Select(d => d - '0').ToList();
    }
    private static int CheckDigit(int digits)
    {
        return CheckDigit(ToDigitList(digits));
    }
    private static int AppendCheckDigit(int digits)
    {
        return digits * 10 + CheckDigit(digits);
    }
    private static bool HasValidCheckDigit(int digits)
    {
        return HasValidCheckDigit(ToDigitList(digits));
    }
    private static IEnumerable<string> SplitIntoChunks(string str, int maxChunkSize)
    {
        for (int i = 0; i < str.Length; i += maxChunkSize)
            yield return str.Substring(i, System.Math.Min(maxChunkSize, str.Length - i));
    }
    private static string GetChecksum(string str)
    {
        // One check digit per chunk, so a 12-character text gets a 3-digit checksum and an empty
        // text an empty one.
        List<string> chunks = SplitIntoChunks(str, 5).ToList();
        string result = "";
        foreach (string chunk in chunks)
        {
            result += CheckDigit(chunk);
        }
        return result;
    }
    public static string AppendChecksum(string str, string Separator = "++")
    {
        return str + Separator + GetChecksum(str);
    }
    public static string RemoveChecksum(string str, out string checksum, string Separator = "++")
    {
        checksum = "";
        string[] strings = str.Split(new string[] { Separator }, System.StringSplitOptions.None);
        // Zero or several separators, including one inside the payload, give empty results, which
        // Validate rejects.
        if (strings.Length == 2)
        {
            checksum = strings[1];
            return strings[0];
        }
        else
            return "";
    }
    public static bool Validate(string str, string Separator = "++")
    {
        string check;
        string _check = RemoveChecksum(str, out check, Separator);
        if (check.Length > 0 && GetChecksum(_check) == check)
            return true;
        return false;
    }
}
}
