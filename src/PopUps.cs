/*
 * Shows and hides the game scene's panels and moves the match between them. Start either has
 * WordGame load the saved match or starts a new one, with the tutorial on a first run. Load copies
 * the saved Game into WordGame and redraws the keys. save does the reverse when leaving for the
 * menu or quitting, and sets the savedGame flag that Start and Menu read. Pause keeps WordGame's
 * state for resume to put back.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The game scene's panels and the match flow around them.
public class PopUps : MonoBehaviour
{
    public static PopUps instance;
    public GameObject round_panel;
    public GameObject winlost_panel;
    public GameObject levelup_panel;
    public GameObject rate_panel;
    public GameObject dontgiveup_panel;
    public GameObject pause_panel;
    WordGame.GameState paused_state;

    void Awake()
    {
        instance = this;
    }

    // Runs after WordGame.Start has placed the tiles.
    void Start()
    {
        WordGame game = WordGame.instance;
        if (PlayerPrefs.GetInt("savedGame", 0) == 1) game.load_game();
        else
        {
            game.InitGame();
            // The tutorial key counts as 1 until Tutorial.panel_off stores 0.
            if (PlayerPrefs.GetInt("tutorial", 1) == 1) game.tutorial_start();
        }
    }

    public void open_round_panel() { round_panel.SetActive(true); }
    public void open_winlost_panel() { winlost_panel.SetActive(true); }
    public void open_levelup_panel() { levelup_panel.SetActive(true); }
    public void open_rate_panel() { rate_panel.SetActive(true); }
    public void open_dontgiveup_panel() { dontgiveup_panel.SetActive(true); }

    public void Load()
    {
        SaveLoad.Load();
        Game saved = SaveLoad.savedGame;
        WordGame game = WordGame.instance;
        game.player_health = saved.player_health;
        game.bot_health = saved.bot_health;
        game.player_keys = saved.player_keys;
        game.bot_keys = saved.bot_keys;
        game.levelCounter = saved.levelCounter;
        game.level_bot_img = saved.level_bot_img;
        game.player_words = saved.player_words;
        game.bot_words = saved.bot_words;
        // Each key the player holds unlocks one icon and hides one keys-to-win marker in the round
        // panel; with 2 keys, children 0 and 1 change.
        for (int i = 0; i < game.player_keys; i++)
        {
            game.player_key_object.GetChild(i).GetComponent<Image>().sprite = Resources.Load<Sprite>("key_unlocked");
            game.horizontal_key_layout.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < game.bot_keys; i++)
            game.bot_key_object.GetChild(i).GetComponent<Image>().sprite = Resources.Load<Sprite>("key_unlocked");
        // The round in play is one past the keys handed out, so 1 player key and 1 bot key make
        // round 3.
        PlayerPrefs.SetInt("round_count", game.player_keys + game.bot_keys + 1);
        // set_health keeps the loaded health while "savedGame" is 1.
        game.InitGame();
        // The flag is cleared only after InitGame, which must still see 1.
        PlayerPrefs.SetInt("savedGame", 0);
        game.set_health_bars();
    }

    public void next_round()
    {
        round_panel.SetActive(false);
        WordGame.instance.round_initialize();
    }

    // The second chance: the bot keeps its health and gives back its third key.
    public void dont_give_up()
    {
        dontgiveup_panel.SetActive(false);
        WordGame game = WordGame.instance;
        // Decrementing first turns the count into the index of the key to relock; from 3 keys,
        // child 2 goes back to locked.
        game.bot_keys--;
        game.bot_key_object.GetChild(game.bot_keys).GetComponent<Image>().sprite = Resources.Load<Sprite>("key_locked");
        game.give_up_chance = true;
        game.round_initialize();
        game.set_health_bars();
    }

    public void give_up()
    {
        dontgiveup_panel.SetActive(false);
        WordGame.instance.winlost_values();
    }

    public void rate()
    {
        PlayerPrefs.SetInt("rate", 1);
        rate_panel.SetActive(false);
    }

    // The next level after a win, a new game after a loss.
    public void continue_game()
    {
        PlayerPrefs.SetInt("isCont", 1);
        SceneManager.LoadScene("Game");
    }

    public void pause()
    {
        // Stored so that resume brings back the exact state, such as BotTurn, rather than a fixed
        // one.
        paused_state = WordGame.instance.state;
        WordGame.instance.state = WordGame.GameState.Pause;
        pause_panel.SetActive(true);
    }

    public void resume()
    {
        WordGame.instance.state = paused_state;
        pause_panel.SetActive(false);
    }

    public void home()
    {
        save();
        SceneManager.LoadScene("Menu");
    }

    void OnApplicationQuit()
    {
        save();
    }

    // Only a classic match in progress is kept: no duel, no tutorial, no match that is over.
    void save()
    {
        WordGame game = WordGame.instance;
        // A bot holding all three keys has the match unless the player takes the second chance, so
        // that match is not kept.
        if (PlayerPrefs.GetInt("duel", 0) == 1 || PlayerPrefs.GetInt("tutorial", 1) == 1 || game.state == WordGame.GameState.GameOver || game.bot_keys == 3) return;
        // The word lists go in by reference, so Game and WordGame share them.
        SaveLoad.savedGame = new Game
        {
            player_health = game.player_health,
            bot_health = game.bot_health,
            player_keys = game.player_keys,
            bot_keys = game.bot_keys,
            levelCounter = game.levelCounter,
            level_bot_img = game.level_bot_img,
            player_words = game.player_words,
            bot_words = game.bot_words
        };
        SaveLoad.Save();
        // Set after Save returns; if Save throws, the flag keeps its old value.
        PlayerPrefs.SetInt("savedGame", 1);
    }
}
