using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The opponent: spells a word of the list from the visible tiles, one tap at a time.
public class Bot : MonoBehaviour
{
    public static Bot instance;

    void Awake()
    {
        instance = this;
    }

    public void Play()
    {
        StopCoroutine("play_word");
        StartCoroutine("play_word");
    }

    public void DontPlay()
    {
        StopCoroutine("play_word");
    }

    IEnumerator play_word()
    {
        WordGame game = WordGame.instance;
        game.clear_text();
        yield return new WaitForSeconds(1);
        foreach (Tile tile in find_word(game.grid))
        {
            tile.Select(true);
            game.selectedTiles.Add(tile);
            game.selectedTile = tile;
            game.statusLabel.text += tile.type;
            game.calculate_word_score();
            yield return new WaitForSeconds(game.speed);
        }
        // On the player's turn (the find-word joker) the word is left for the player to submit.
        if (game.turn_state == WordGame.GameState.BotTurn) game.check_word();
    }

    // The tiles of a random word that the visible tiles can spell, each tile once; none when no word fits.
    List<Tile> find_word(Grid grid)
    {
        List<Tile> visible = grid.gridTiles.SelectMany(column => column).Where(tile => tile.gameObject.activeSelf).ToList();
        List<List<Tile>> found = new List<List<Tile>>();
        foreach (string word in WordData.instance.words)
        {
            List<Tile> free = new List<Tile>(visible);
            List<Tile> spelled = new List<Tile>();
            foreach (char letter in word)
            {
                Tile tile = free.Find(t => t.character == letter);
                if (tile == null) break;
                free.Remove(tile);
                spelled.Add(tile);
            }
            if (spelled.Count == word.Length) found.Add(spelled);
        }
        return found.Count == 0 ? new List<Tile>() : found[Random.Range(0, found.Count)];
    }
}
