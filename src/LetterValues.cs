/*
 * Scores letters for the device language and weights words by length. Each alphabet string lines
 * up by position with its points array, and a character not in the active alphabet, uppercase ones
 * included, is worth 0.
 */
using UnityEngine;

public static class LetterValues
{
    const string english = "abcdefghijklmnopqrstuvwxyz";
    static readonly int[] english_points = { 1, 3, 3, 2, 1, 4, 2, 4, 1, 8, 5, 1, 3, 1, 1, 3, 10, 1, 1, 1, 1, 4, 4, 8, 4, 10 };
    const string turkish = "abcçdefgğhıijklmnoöprsştuüvyz";
    static readonly int[] turkish_points = { 1, 3, 4, 4, 3, 1, 7, 5, 8, 5, 2, 1, 10, 1, 1, 2, 1, 2, 7, 5, 1, 2, 4, 1, 2, 3, 7, 3, 4 };

    public static int charValue(char c)
    {
        bool turkish_letters = LocalizationManager.language == SystemLanguage.Turkish;
        int index = (turkish_letters ? turkish : english).IndexOf(c);
        if (index < 0) return 0;
        return turkish_letters ? turkish_points[index] : english_points[index];
    }

    // Up to three letters a word counts once; each letter beyond adds a quarter.
    public static float wordValue(int length)
    {
        // A six-letter word scores 1 + (6 - 3) × 0.25 = 1.75.
        return length <= 3 ? 1 : 1 + (length - 3) * 0.25f;
    }
}
