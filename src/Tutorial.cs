using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

// The first match's lesson: a short word laid on the top row, whose tiles alone can be tapped.
public class Tutorial : MonoBehaviour
{
    public TextMeshProUGUI word_text;
    List<Tile> word_tiles = new List<Tile>();

    public void Begin()
    {
        gameObject.SetActive(true);
        Grid grid = WordGame.instance.grid;
        List<string> short_words = WordData.instance.words.FindAll(w => w.Length >= 3 && w.Length <= grid.COLUMNS);
        string word = short_words[Random.Range(0, short_words.Count)];
        word_text.text = word.ToUpper(new CultureInfo(LocalizationManager.lang, true));
        for (int i = 0; i < word.Length; i++)
        {
            Tile tile = grid.gridTiles[i][0];
            tile.SetTileData(word[i]);
            // HandleTouchDown lets only tiles with this sorting order through during the tutorial.
            tile.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 55;
            word_tiles.Add(tile);
        }
    }

    void Update()
    {
        if (word_tiles.Count > 0 && word_tiles.TrueForAll(tile => WordGame.instance.selectedTiles.Contains(tile))) panel_off();
    }

    public void panel_off()
    {
        gameObject.SetActive(false);
        foreach (Tile tile in word_tiles) tile.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 0;
        word_tiles.Clear();
        PlayerPrefs.SetInt("tutorial", 0);
        WordGame.instance.round_initialize();
        WordGame.instance.activate_jokers();
    }
}
