using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The language's word list (Resources/words_en, words_tr), which also serves the bot and the tutorial.
public class WordData : MonoBehaviour
{
    public static WordData instance;
    public List<string> words;
    HashSet<string> word_set;

    void Awake()
    {
        instance = this;
        string list = LocalizationManager.language == SystemLanguage.Turkish ? "words_tr" : "words_en";
        words = Resources.Load<TextAsset>(list).text.Split('\n').Select(w => w.Trim()).Where(w => w.Length > 0).ToList();
        word_set = new HashSet<string>(words);
    }

    public bool IsValidWord(string word)
    {
        return word_set.Contains(word);
    }
}
