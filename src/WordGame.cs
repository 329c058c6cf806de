/*
 * Runs one word duel between the player and a bot. The player taps tiles to spell a word, the word
 * is scored from letter values and length, and a submitted valid word takes its score off the
 * opponent's health. The countdown coroutine ticks once a second; when time runs out it submits
 * whatever is selected and passes the turn. Bringing a side's health to zero gives the other side
 * a key, and a third key ends the match, which then updates level, experience and diamonds stored
 * in PlayerPrefs. Jokers cost diamonds, and one shared price doubles after each use.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WordGame : MonoBehaviour
{
    public Tutorial tutorial;
    public GameObject turn_panel;
    public GameState turn_state;
    /// <summary>
    /// The most recently tapped tile; it is cleared whenever the selection is reset or a word is
    /// submitted.
    /// </summary>
    [HideInInspector] public Tile selectedTile;
    /// <summary>
    /// Tiles in the order they were tapped; statusLabel holds their letters in the same order, and
    /// the undo methods depend on that order.
    /// </summary>
    [HideInInspector] public List<Tile> selectedTiles;
    /// <summary>
    /// Snapshot of selectedTiles taken by undo_tiles and undo_times, so the live list can be
    /// rebuilt while the tail is removed.
    /// </summary>
    private List<Tile> temp_selectedTiles;
    public TextMeshProUGUI statusLabel;
    public Grid grid;
    /// <summary>
    /// Set in Awake to a factor of at most 1 that shrinks objects tagged "scale" when the screen's
    /// aspect ratio differs from 9:16.
    /// </summary>
    public float scale;
    public static WordGame instance;
    /// <summary>
    /// Indexed by column, then row, in parallel with grid.gridTiles, as TileCloseToPoint reads it;
    /// [0][0] is treated as the top-left tile.
    /// </summary>
    public List<List<Vector3>> tile_positions;
    public BarScript player_bar;
    public BarScript bot_bar;
    public int player_health;
    public int bot_health;
    public TextMeshProUGUI player_health_text;
    public TextMeshProUGUI bot_health_text;
    public TextMeshProUGUI score_text;
    private int score;
    public Button check_button;
    public TextMeshProUGUI time_text;
    public BarScript time_bar;

    /// <summary>
    /// Rounds won so far; it is also the child index of the next key to unlock, so it must stay
    /// below the number of key children until it reaches 3.
    /// </summary>
    public int player_keys;
    public int bot_keys;
    public Transform player_key_object;
    public Transform bot_key_object;
    public GameObject firstTileArrow;

    public Transform horizontal_key_layout;
    public TextMeshProUGUI round_text;
    public TextMeshProUGUI remaining_keys_text;
    /// <summary>
    /// Doubles word scores in calculate_word_score until the player lands a valid word, which
    /// clears it in damage.
    /// </summary>
    private bool joker_2x_active;

    /// <summary>
    /// Words and scores each side landed; add_contents lists them on the end panel.
    /// </summary>
    public List<WordBox> bot_words;
    public List<WordBox> player_words;
    public Transform player_words_content;
    public Transform bot_words_content;
    public GameObject word_box_GO;

    /// <summary>
    /// Sum of the player's word scores, added in add_contents and consumed by level_settings.
    /// </summary>
    private int exp_point;
    /// <summary>
    /// Diamonds won in this match, raised by one on a win and added to the stored total.
    /// </summary>
    private int diamond_point;
    public TextMeshProUGUI exp_text;
    public TextMeshProUGUI diamond_text;
    public TextMeshProUGUI level_popup_text;
    public TextMeshProUGUI level_popup_diamonds;
    public TextMeshProUGUI level_popup_health;
    public Image winlost_image;
    public TextMeshProUGUI winlost_text;

    public int gemCount;
    public int levelCounter = 1;
    /// <summary>
    /// Numeric suffix for the bot's hero and background resources in classic mode.
    /// </summary>
    public int level_bot_img = 1;

    public Text gemCount_text;
    public GameObject tr_letter_panel;
    public GameObject eng_letter_panel;
    /// <summary>
    /// Letter chosen on a letter panel; enter_letter turns it into a hidden tile.
    /// </summary>
    public char extra_letter;

    public TextMeshProUGUI cont_new_game_text;
    /// <summary>
    /// When true, the next set_health call resets only the player's health, keeps the bot's current
    /// health and then clears the flag.
    /// </summary>
    public bool give_up_chance;

    /// <summary>
    /// Overall phase of the match, while turn_state records whose turn it is; input and the
    /// countdown are gated on this value.
    /// </summary>
    public GameState state = GameState.Playing;
    public Winner winner = Winner.Nobody;
    public Transform turn_light;
    public GameObject corner_settings_object;
    public float speed = 0.4f;

    /// <summary>
    /// Seconds per turn; time_limit counts down from it and is reset to it at the start of every
    /// turn.
    /// </summary>
    public float time_limit_max = 60;
    public float time_limit = 5;

    /// <summary>
    /// Still false during the first round_initialize called from InitGame, so the opening round
    /// skips the turn-light and bot-start logic.
    /// </summary>
    public bool isInitiliazed = false;
    /// <summary>
    /// Current diamond price of any joker; it doubles after each joker use.
    /// </summary>
    public int joker_diamond_multiply = 2;

    public Button joker_2x_button;
    public Button joker_find_word_button;
    public Button joker_letter_button;

    public Image game_bg;
    public Image player_img;
    public Image bot_img;
    public Image player_img_winlost;
    public Image bot_img_winlost;

    public enum GameState
    {
        PlayerTurn,
        BotTurn,
        RoundOver,
        GameOver,
        Pause,
        Playing
    }

    public enum Winner
    {
        Player,
        Bot,
        Nobody
    }

    /// <summary>
    /// Keeps the first instance as the singleton; a later copy destroys only this component, not
    /// its GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            grid = GetComponent<Grid>();
            instance = this;
            tile_positions = new List<List<Vector3>>();
            bot_words = new List<WordBox>();
            player_words = new List<WordBox>();
            // Example: 1080x1920 gives ratio 0.5625 and scale 1; 1080x2340 gives about 0.82;
            // 1536x2048 gives 1.33, which is inverted to 0.75.
            float aspect = 9f / 16f;
            float ratio = (float)Screen.width / Screen.height;
            scale = ratio / aspect;
            if (scale > 1) scale = 1 / scale;
        }
        else
        {
            Destroy(this);
        }
    }

    void Start()
    {
        GoogleAnalyticsV4.instance.LogScreen("Game");
        set_sizes();
        Application.targetFrameRate = 60;
        // Round numbering restarts at 1 for each new scene load.
        PlayerPrefs.SetInt("round_count", 1);
        add_diamond_value(0);

        // activate_jokers only ever enables buttons, so they are disabled first to leave them off
        // when the tutorial is on or diamonds are short.
        deactivate_jokers();
        activate_jokers();
        AudioController.instance.GetComponent<AudioSource>().DOFade(0.2f, 1);
    }

    void Update()
    {
        // Unity also reports the first touch as mouse button 0 by default, so this line serves
        // taps as well as clicks.
        if (Input.GetMouseButtonDown(0)) HandleTouchDown(Input.mousePosition);
    }

    public void InitGame()
    {
        // Called again below, because a continued game can change level_bot_img, which selects the
        // hero and background.
        set_heroes_bgs();
        WordData.instance = GetComponent<WordData>();
        selectedTiles       = new List<Tile>();
        selectedTile        = null;
        statusLabel.text    = string.Empty;

        if (PlayerPrefs.GetInt("isCont", 0) == 1)
        {
            levelCounter = PlayerPrefs.GetInt("levelCounter", 1);
            // Random.Range with integers excludes the top value, so levels past 8 pick a bot image
            // from 0 to 8.
            if (levelCounter > 8) level_bot_img = Random.Range(0, 9);
            else level_bot_img = levelCounter;
        }

        set_heroes_bgs();
        // Runs before isInitiliazed is set, so this first round leaves the turn light and bot
        // start as they are.
        round_initialize();
        isInitiliazed = true;
    }

    public void load_game()
    {
        PopUps.instance.Load();

        deactivate_jokers();
        activate_jokers();
    }

    public void tutorial_start()
    {
        tutorial.Begin();
        deactivate_jokers();
    }

    public void cancel_tutorial() { tutorial.panel_off(); }

    void zooming_key(Transform key)
    {
        Sequence key_sequence = DOTween.Sequence();
        // Each pass grows the key to 1.2 and back in one second; two loops make a two-second
        // pulse.
        key_sequence.Append(key.DOScale(1.2f, 0.5f)).Append(key.DOScale(1.0f, 0.5f));
        key_sequence.SetLoops(2);
        key_sequence.Play();
    }

    void animate_key()
    {
        if (winner == Winner.Player)
        {
						// The key index is read before player_keys is incremented, so the first
						// won round unlocks child 0.
						Transform key_t = player_key_object.GetChild(player_keys);
						key_t.GetComponent<Image>().sprite = Resources.Load<Sprite>("key_unlocked");
						zooming_key(key_t);
						horizontal_key_layout.GetChild(player_keys).gameObject.SetActive(false);

						player_keys++;
            if (player_keys == 3)
            {
                // A third key goes straight to the end-of-match screens, skipping round_finished
                // and the round counter.
                winner = Winner.Player;
                winlost_values();
                return;
            }
            // The winner of the round keeps the turn, so the next round_initialize starts with
            // that side.
            turn_state = GameState.PlayerTurn;
        }
        else if (winner == Winner.Bot)
        {
            Transform key_t = bot_key_object.GetChild(bot_keys);
            key_t.GetComponent<Image>().sprite = Resources.Load<Sprite>("key_unlocked");
            zooming_key(key_t);

            bot_keys++;
            if (bot_keys == 3)
            {
                winner = Winner.Bot;
                // On the bot's third key, a panel opens here instead of winlost_values.
                PopUps.instance.open_dontgiveup_panel();
                SoundController.instance.dont_give_up_sound();
                return;
            }
            turn_state = GameState.BotTurn;
        }
        // Only rounds that do not end the match advance the stored round number shown by
        // round_finished.
        PlayerPrefs.SetInt("round_count", PlayerPrefs.GetInt("round_count", 1) + 1);
        state = GameState.RoundOver;
        round_finished();
    }

    /// <summary>
    /// Starts a round: resets health, refills the timer, rebuilds and drops the tiles, and on later
    /// rounds either starts the bot or hands the turn to the player.
    /// </summary>
    public void round_initialize()
    {
        state = GameState.Playing;
        set_health();
        reset_temp_values();
        // Started by name so that round_finished can stop it with StopCoroutine("countdown").
        StartCoroutine("countdown");
        grid.BuildGrid();
        grid.fall_down_tiles();

        add_diamond_value(0);

        if (isInitiliazed)
        {
            if (turn_state == GameState.BotTurn)
            {
                // A negative x scale mirrors the turn light to mark the bot's turn; the player's
                // turn uses the unmirrored scale.
                turn_light.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
                deactivate_jokers();
                Bot.instance.Play();
            }
            else
            {
                turn_light.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
                turn_panel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Flips turn_state and the turn light. A turn passed to the bot disables jokers and starts the
    /// bot unless the round is over; a turn passed to the player re-enables jokers if diamonds
    /// allow.
    /// </summary>
    void change_turn()
    {
        if (turn_state == GameState.PlayerTurn)
        {
            turn_light.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
            turn_state = GameState.BotTurn;
            deactivate_jokers();
            if (state != GameState.RoundOver)
                Bot.instance.Play();
        }
        else
        {
            turn_light.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            turn_state = GameState.PlayerTurn;
            activate_jokers();
        }
        firstTileArrow.SetActive(false);
    }

    void round_finished()
    {
        StopCoroutine("countdown");
        Bot.instance.DontPlay();
        // Shows the keys the player still needs, for example 3 - 1 = 2 after one won round.
        remaining_keys_text.text = LocalizationManager.GetLocalizedText("remaining.keys.0", 3) + (3 - player_keys).ToString() + LocalizationManager.GetLocalizedText("remaining.keys.1", 3);
        round_text.text = PlayerPrefs.GetInt("round_count", 2) + ". " + LocalizationManager.GetLocalizedText("round", 3);
        PopUps.instance.open_round_panel();
    }

    /// <summary>
    /// Ends the match: it may show an ad and a rating prompt, stops the bot, updates stored level
    /// and health, fills the word lists, applies experience and diamonds, then opens the win or
    /// loss panel.
    /// </summary>
    public void winlost_values()
    {
        corner_settings_object.SetActive(false);
        if (AdManager.instance) AdManager.instance.ShowInterstitial();

        if (PlayerPrefs.GetInt("Session", 1) > 2 && PlayerPrefs.GetInt("rate", 0) == 0)
        {
            // Random.Range with integers returns 0 to 99, so the rating panel opens about 40% of
            // the time from the third session on until "rate" is set.
            float session_rate_chance = Random.Range(0, 100);
            if (session_rate_chance < 40) PopUps.instance.open_rate_panel();
        }

        Bot.instance.DontPlay();
        state = GameState.GameOver;

        if (winner == Winner.Player)
        {
						SoundController.instance.win_sound();
						if (PlayerPrefs.GetInt("duel", 0) == 0)
            {
								// Classic mode only: the stored bot health is set from the level
								// just won, for example 90 + 3 * 10 = 120, and then the level
								// advances.
								PlayerPrefs.SetInt("bot_health", 90 + levelCounter * 10);
								levelCounter++;
                PlayerPrefs.SetInt("levelCounter", levelCounter);
            }

            set_heroes_bgs_winlost(true);

            // Logged after the increment, so a win reports the next level.
            GoogleAnalyticsV4.instance.LogEvent("WinLost", "Win", levelCounter.ToString(), 1);
            winlost_text.text = LocalizationManager.GetLocalizedText("you.win", 1);
        }
        else
        {
						SoundController.instance.lost_sound();
						cont_new_game_text.text = LocalizationManager.GetLocalizedText("new.game", 1);
            // A loss resets classic progress to level 1 and bot health to 100.
            PlayerPrefs.SetInt("levelCounter", 1);
            PlayerPrefs.SetInt("bot_health", 100);

            set_heroes_bgs_winlost(false);

            GoogleAnalyticsV4.instance.LogEvent("WinLost", "Lost", levelCounter.ToString(), 1);
            winlost_text.text = LocalizationManager.GetLocalizedText("you.lost", 1);
            winlost_image.sprite = Resources.Load<Sprite>("lost");
        }

        // add_contents must run before level_settings, because it is where exp_point is summed
        // from the player's words.
        add_contents();
        level_settings();

        if (instance.winner == Winner.Player)
        {
					diamond_point++;
					// Adds this match's diamonds to the stored total, which counts as 10 when the
					// key is missing.
					PlayerPrefs.SetInt("diamond", PlayerPrefs.GetInt("diamond", 10) + diamond_point);
					diamond_text.text = "+" + diamond_point;
				}

        PopUps.instance.open_winlost_panel();
    }

    /// <summary>
    /// Adds experience to the stored bar and levels up while it overflows. Example: max 100, level
    /// 1, stored 0, exp 250: 250 &gt;= 100 gives level 2, leftover 150 and a new max of 2 * 2 * 100
    /// = 400, and the loop stops there. Each level gained adds 5 diamonds, but health rises by 10
    /// only once per call.
    /// </summary>
    void level_settings()
    {
        int max_val = PlayerPrefs.GetInt("max_val", 100);
        int level = PlayerPrefs.GetInt("user_level", 1);
        int val = PlayerPrefs.GetInt("val", 0) + exp_point;
        bool isLevelUp = false;
        while (val >= max_val)
        {
            isLevelUp = true;
            PlayerPrefs.SetInt("diamond", PlayerPrefs.GetInt("diamond", 0) + 5);
            level++;
            val -= max_val;
            max_val = level * level * 100;
        }
        if (isLevelUp)
        {
            PopUps.instance.open_levelup_panel();

            PlayerPrefs.SetInt("player_health", PlayerPrefs.GetInt("player_health", 100) + 10);

            level_popup_health.text = "10";
            level_popup_diamonds.text = "5";
						level_popup_text.text   = level.ToString();
				}
        PlayerPrefs.SetInt("val", val);
        PlayerPrefs.SetInt("max_val", max_val);
        PlayerPrefs.SetInt("user_level", level);
    }

    /// <summary>
    /// Creates one row per word, with the word in child 0 and the score in child 1, and sums only
    /// the player's scores into exp_point.
    /// </summary>
    void add_contents()
    {
        for (int i = 0; i < player_words.Count; i++)
        {
            GameObject go                               = Instantiate(word_box_GO);
            go.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text   = player_words[i].word;
            go.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text   = player_words[i].score.ToString();
            go.transform.SetParent(player_words_content);
            // SetParent keeps the world transform by default, which can change local scale under a
            // scaled parent, so it is reset to 1.
            go.GetComponent<RectTransform>().localScale = Vector3.one;
            exp_point += player_words[i].score;
        }
        for (int i = 0; i < bot_words.Count; i++)
        {
            GameObject go                               = Instantiate(word_box_GO);
            go.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text   = bot_words[i].word;
            go.transform.GetChild(1).GetComponent<TextMeshProUGUI>().text   = bot_words[i].score.ToString();
            go.transform.SetParent(bot_words_content);
            go.GetComponent<RectTransform>().localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Runs one turn clock per round. It resets the bar to full, then each second plays a warning
    /// tick and decrements, and on zero submits and passes the turn. It exits on round or game over
    /// and stays waiting, frame by frame, while paused.
    /// </summary>
    IEnumerator countdown()
    {
        time_bar.MaxValue   = time_limit_max;
        time_bar.Value      = time_limit_max;
        time_bar.Value_add  = time_limit_max;
        time_bar.set_all();
        time_limit          = time_limit_max;
        time_text.text      = time_limit.ToString();

        while(state != GameState.GameOver && state != GameState.RoundOver)
        {
            while(PlayerPrefs.GetInt("tutorial", 1) == 1) yield break;
            while(state == GameState.Pause) yield return null;
            // Rechecked after the pause wait, because the round can end while paused.
            if(state == GameState.RoundOver) yield break;

            yield return new WaitForSeconds(1);

						// Checked before the decrement, so the clock sound plays on the last five
						// ticks, at 5, 4, 3, 2 and 1.
						if (time_limit < 6)
            {
                SoundController.instance.clock_sound();
            }
            time_limit--;
            time_bar.Value_add  = time_limit;
            time_bar.set_all();

            // When time runs out, whatever is selected is submitted before the turn passes. A
            // submitted word has already passed it.
            if (time_limit <= 0)
            {
                // check_word can already pass the turn, after an invalid word, a landed word or a
                // bot turn with fewer than two tiles. The snapshot stops a second flip, while a
                // player turn with fewer than two tiles still passes below.
                GameState turn = turn_state;
                check_word();
                reset_temp_values();
                while (time_bar.transform.GetChild(1).GetComponent<Image>().fillAmount < 0.9f) yield return null;
                if (turn_state == turn) change_turn();
                time_bar.lerpSpeed  = 0.8f;
            }

            time_text.text = time_limit.ToString();
        }
    }

    public void reset_temp_values() { StartCoroutine("reset_temp_values_routine"); }

    /// <summary>
    /// Refills the clock to full at the fast lerp speed 8, waits until the bar's child 1 fill
    /// reaches 0.9, then returns to the slow speed used for ticking.
    /// </summary>
    IEnumerator reset_temp_values_routine()
    {
        time_limit          = time_limit_max;
        time_bar.Value_add  = time_limit;
        time_bar.lerpSpeed  = 8;
        time_bar.set_all();
        time_text.text      = time_limit.ToString();
        clear_text();
        while (time_bar.transform.GetChild(1).GetComponent<Image>().fillAmount < 0.9f) yield return null;
        time_bar.lerpSpeed  = 0.8f;
    }

    /// <summary>
    /// Clears the typed word and its score, deselects every tile and lowers the check button to its
    /// disabled position.
    /// </summary>
    public void clear_text()
    {
        score               = 0;
        score_text.text     = "0";
        statusLabel.text    = string.Empty;
        for (int i = 0; i < selectedTiles.Count; i++){
            selectedTiles[i].Select(false);
        }
        selectedTiles.Clear();
        if (selectedTile) selectedTile.Select(false);
        selectedTile        = null;

        check_button.interactable   = false;
        check_button.transform.GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, -12, 0);
    }

    /// <summary>
    /// Scales every object tagged "scale" by the Awake factor and then asks the grid to lay out
    /// tile positions; it runs from Start, after scale is computed.
    /// </summary>
    void set_sizes()
    {
        List<GameObject> scaleable_objects = new List<GameObject>(GameObject.FindGameObjectsWithTag("scale"));
        for (int i = 0; i < scaleable_objects.Count; i++)
            if (scaleable_objects[i].GetComponent<Transform>() != null)
                scaleable_objects[i].GetComponent<Transform>().localScale = new Vector3(scale, scale, 1);
						else
                scaleable_objects[i].GetComponent<RectTransform>().localScale = new Vector3(scale, scale, 1);
				grid.set_positions_of_tiles();
    }

    public void set_health()
    {
        // A saved classic game returns early, leaving both health values and the bars as they are.
        if (PlayerPrefs.GetInt("savedGame", 0) == 1 && PlayerPrefs.GetInt("duel", 0) == 0) return;
        player_health       = PlayerPrefs.GetInt("player_health", 100);
        if (give_up_chance)
        {
            give_up_chance = false;
            return;
        }
        if (PlayerPrefs.GetInt("duel", 0) == 0)
        {
            // During the tutorial the bot always has 100 health.
            if (PlayerPrefs.GetInt("tutorial", 1) == 1) {  bot_health = 100;  }
            else
            {
                // Classic bot health grows with the level, for example 100 at level 1 and 140 at
                // level 5.
                PlayerPrefs.SetInt("bot_health", 90 + levelCounter * 10);
                bot_health          = PlayerPrefs.GetInt("bot_health", 100);
                GoogleAnalyticsV4.instance.LogScreen("Classic");
            }
        }
				else
        {
						GoogleAnalyticsV4.instance.LogScreen("Duel");
						// In duel mode the bot starts with the player's stored maximum health.
						bot_health          = PlayerPrefs.GetInt("player_health", 100);
				}
        set_health_bars();
    }

    public void set_health_bars()
    {
			// Bars take their maximum from stored values, while Value_add carries the current
			// health.
			player_bar.MaxValue = PlayerPrefs.GetInt("player_health", 100);
			player_bar.Value_add = player_health;
			player_health_text.text = player_health.ToString();
			player_bar.Value = 0;
			player_bar.set_all();

			// Overwrites the stored bot maximum from levelCounter on every refresh. In duel mode the
			// bot starts from the player's maximum, so its bar takes the player bar's maximum instead.
			PlayerPrefs.SetInt("bot_health", 90 + levelCounter * 10);
			bot_bar.MaxValue = PlayerPrefs.GetInt("duel", 0) == 1 ? player_bar.MaxValue : PlayerPrefs.GetInt("bot_health", 100);
      bot_bar.Value_add = bot_health;
			bot_health_text.text = bot_health.ToString();
      bot_bar.Value = 0;
      bot_bar.set_all();
		}

		/// <summary>
		/// Returns true when a tap must be ignored: it is not the player's turn, a letter panel is
		/// open, or the match is not in the Playing state.
		/// </summary>
		private bool check_touch_availability()
    {
        if (turn_state != GameState.PlayerTurn || tr_letter_panel.activeSelf || eng_letter_panel.activeSelf || state != GameState.Playing) return true;
        return false;
    }

		public void HandleTouchDown(Vector2 touch)
    {
        if (check_touch_availability()) return;
        Tile   tileTouch    = TileCloseToPoint(touch);
        // The return check applies only to a tile not yet selected, or to any tile during the
        // tutorial. Outside the tutorial, tapping a selected tile skips the 10-character limit and
        // goes to undo_tiles.
        if(!selectedTiles.Contains(tileTouch) || PlayerPrefs.GetInt("tutorial", 1) == 1)
		if (tileTouch == null || statusLabel.text.Length >= 10 || (PlayerPrefs.GetInt("tutorial", 1) == 1 && tileTouch.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder != 55)) return;	
		SoundController.instance.click_sound();
		selectedTile       = tileTouch;
		if (selectedTile != null)
        {
            if (!selectedTiles.Contains(selectedTile))
            {
				selectedTile.Select(true);
                selectedTiles.Add(selectedTile);
            }	
            else
            {
				// Tapping an already selected tile removes that tile and every tile chosen after
				// it.
				undo_tiles();
                calculate_word_score();
                return;
            }
        }
        // Upper-casing uses the game language's culture, so language-specific case rules such as
        // Turkish dotted and dotless i apply.
        statusLabel.text    += selectedTile.type.ToUpper(new System.Globalization.CultureInfo(LocalizationManager.lang, true));
        calculate_word_score();
    }

    /// <summary>
    /// Adds the letter values of the selected tiles, multiplies by the length factor, rounds up,
    /// then doubles if the 2x joker is active. For example, a letter sum of 7 with a factor of 1.5
    /// gives ceil(10.5) = 11, or 22 with the joker. It then updates the check button.
    /// </summary>
    public void calculate_word_score()
    {
        if (statusLabel.text.Length == 0)
        {
            score = 0;
            score_text.text = score.ToString();
            return;
        }
        score = 0;
        for (int i = 0; i < selectedTiles.Count; i++)
            score += LetterValues.charValue(selectedTiles[i].character);
		// Length comes from the label text, not from the tile count.
		score = (int)Mathf.Ceil(score * LetterValues.wordValue(statusLabel.text.Length)) * (joker_2x_active ? 2 : 1);
		score_text.text     = score.ToString();
        check_validation();
    }

    void check_validation()
    {
        string potentialWord = statusLabel.text.ToLower(new System.Globalization.CultureInfo(LocalizationManager.lang, true));
        if (WordData.instance.IsValidWord(potentialWord) && turn_state == GameState.PlayerTurn)
        {
						// In the tutorial the button is raised to its enabled position but stays
						// non-interactable.
						if (PlayerPrefs.GetInt("tutorial", 1) == 0) check_button.interactable = true;
						check_button.transform.GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
				}
        else
        {
            check_button.interactable = false;
            check_button.transform.GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0, -12, 0);
        }
    }

    /// <summary>
    /// Rebuilds the selection from the snapshot up to the tapped tile, then removes that tile and
    /// the ones after it. Example: with A, B, C, D selected, tapping B keeps A, and remove_tiles(1)
    /// deselects D, C and B.
    /// </summary>
    void undo_tiles()
    {
        statusLabel.text    = string.Empty;
        Tile   temp_tile    = selectedTile;
        temp_selectedTiles  = new List<Tile>(selectedTiles);
        selectedTiles.Clear();
        for (int i = 0; i < temp_selectedTiles.Count; i++)
        {
            if(temp_tile.Equals(temp_selectedTiles[i])) 
			{
				remove_tiles(i);
				break;
			}
            selectedTile = temp_selectedTiles[i];
            if (selectedTile != null)
            {
                selectedTile.Select(true);
                selectedTiles.Add(selectedTile);
            }
            statusLabel.text += selectedTile.type.ToUpper(new System.Globalization.CultureInfo(LocalizationManager.lang, true));
        }
    }

    void remove_tiles(int index)
    {
        // Walks backwards so that each RemoveAt leaves the indexes still to visit unchanged.
        for (int i = temp_selectedTiles.Count - 1; i >= index; i--)        
            remove_selected_tile(temp_selectedTiles[i]);
        temp_selectedTiles.Clear();
    }

    void remove_selected_tile(Tile temp_tile)
    {
        // IndexOf finds the first occurrence of the tile in the snapshot.
        int temp_index = temp_selectedTiles.IndexOf(temp_tile);
        temp_selectedTiles.RemoveAt(temp_index);
        temp_tile.Select(false);
    }

    /// <summary>
    /// Submits the selection. With fewer than two tiles, a bot turn passes and a player turn is
    /// left unchanged. A valid word hides its tiles, collapses the grid and deals damage; an
    /// invalid word passes the turn.
    /// </summary>
    public void check_word()
    {
        if (selectedTile == null || selectedTiles.Count < 2)
        {
						if (turn_state == GameState.BotTurn)
								change_turn();
						return;
				}
        if (selectedTile != null)
        {
            selectedTile.Select(false);
            selectedTile = null;
        }
        // Every tile is deselected before validation, so an invalid word also clears the
        // highlight.
        for (int i = 0; i < selectedTiles.Count; i++){
            selectedTiles[i].Select(false);
        }

        string potentialWord = statusLabel.text.ToLower(new System.Globalization.CultureInfo(LocalizationManager.lang, true));
        if (WordData.instance.IsValidWord(potentialWord))
        {
						for (int i = 0; i < selectedTiles.Count; i++)
            {
								selectedTiles[i].gameObject.SetActive(false);
						}
            // Used tiles are hidden before the grid collapses.
            grid.CollapseGrid();
						damage();
            // When damage ends the round, animate_key has already set up the next state, so the
            // turn does not change here.
            if (player_health > 0 && bot_health > 0) change_turn();
        }
        else change_turn();

        selectedTiles.Clear();
        statusLabel.text    = string.Empty;
    }

    /// <summary>
    /// Applies the current score to the side whose turn it is not, recording the word first. Health
    /// at or below the score ends the round; for example, 30 health hit by 30 drops to 0. It must
    /// run before check_word clears statusLabel, because the label text is stored as the word.
    /// </summary>
    void damage()
    {
        if (turn_state == GameState.PlayerTurn)
        {
            player_words.Add(new WordBox(statusLabel.text, score));
            // The 2x joker lasts only until the player's next landed word.
            joker_2x_active = false;
            turn_panel.SetActive(true);
            if (bot_health - score <= 0)
            {
                bot_health = 0;
                state = GameState.RoundOver;
                winner = Winner.Player;
                animate_key();
            }
            else bot_health -= score;

            bot_health_text.text = bot_health.ToString();
            bot_bar.Value_add   = bot_health;
            bot_bar.set_all();
        }
        else
        {
            bot_words.Add(new WordBox(statusLabel.text, score));
            turn_panel.SetActive(false);
            if (player_health - score <= 0)
            {
                player_health = 0;
                state = GameState.RoundOver;
                winner = Winner.Bot;
                animate_key();
            }
            else
            player_health -= score;

            player_health_text.text = player_health.ToString();
            player_bar.Value_add    = player_health;
            player_bar.set_all();
				}
        // Refills the clock for the next turn.
        reset_temp_values();
    }

		/// <summary>
		/// Finds the tile whose centre is nearest the tap, but only if the tap lies in the grid's
		/// rectangle, extended half a tile spacing past the outer centres; otherwise it returns
		/// null.
		/// </summary>
		Tile TileCloseToPoint(Vector2 point)
    {
        Vector3 touchPos    = Camera.main.ScreenToWorldPoint(point);
        // z is zeroed so that the distance compares only screen-plane position with the tile
        // centres.
        touchPos.z          = 0;
        Vector3 p1          = tile_positions[0][0];
        Vector3 p2          = tile_positions[grid.COLUMNS - 1][grid.ROWS - 1];
        // Half the spacing between the first two rows of column 0; for example, a spacing of 1.2
        // widens each border by 0.6.
        float tileSize      = Mathf.Abs(tile_positions[0][0].y - tile_positions[0][1].y) / 2;
        float topBorder     = p1.y + tileSize;
        float bottomBorder  = p2.y - tileSize;
        float leftBorder    = p1.x - tileSize;
        float rightBorder   = p2.x + tileSize;

        Tile tile           = null;
        Vector3 tempVec;
        float minDistance       = float.MaxValue;
        for (int i = 0; i < tile_positions.Count; i++)
        {
            for (int j = 0; j < tile_positions[i].Count; j++)
            {
                tempVec = tile_positions[i][j];
                if ((touchPos - tempVec).magnitude < minDistance && touchPos.y < topBorder && touchPos.y > bottomBorder && touchPos.x < rightBorder && touchPos.x > leftBorder)
                {
                    minDistance     = (touchPos - tempVec).magnitude;
                    tile            = grid.gridTiles[i][j];
                }
            }
        }
        return tile;
    }
		public void joker_2x()
    {
        SoundController.instance.joker_sound(1);
        GoogleAnalyticsV4.instance.LogEvent("Joker", "2x", "Used", 1);
        // Charges the current price, and increase_value_jokers then doubles it, for example 2 now
        // and 4 for the next joker.
        add_diamond_value(joker_diamond_multiply * -1);
        joker_2x_active = true;
        joker_2x_button.interactable = false;
        // Rescores the current selection right away, so the doubled score shows before submission.
        calculate_word_score();
        increase_value_jokers();
    }

    public void joker_find_word()
    {
        SoundController.instance.joker_sound(2);
        GoogleAnalyticsV4.instance.LogEvent("Joker", "Find Word", "Used", 1);
        add_diamond_value(joker_diamond_multiply * -1);
        // Using this joker also disables the letter joker, and it runs the bot's Play during the
        // player's own turn.
        joker_find_word_button.interactable = false;
            joker_letter_button.interactable = false;
            Bot.instance.Play();
        increase_value_jokers();
    }

    public void joker_letter()
    {
        SoundController.instance.joker_sound(0);
        GoogleAnalyticsV4.instance.LogEvent("Joker", "Extra Letter", "Used", 1);
        add_diamond_value(joker_diamond_multiply * -1);
        // The open panel blocks taps through check_touch_availability until enter_letter closes
        // it.
        if (LocalizationManager.language == SystemLanguage.Turkish) tr_letter_panel.SetActive(true);
        else eng_letter_panel.SetActive(true);
        increase_value_jokers();
    }

    void disable_letter_panels()
    {
        tr_letter_panel.SetActive(false);
        eng_letter_panel.SetActive(false);
    }

    /// <summary>
    /// One price is shared by all three jokers, and each of their price labels is updated to match.
    /// </summary>
    public void increase_value_jokers()
    {
        joker_diamond_multiply *= 2;

        joker_2x_button.transform.parent.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text = joker_diamond_multiply.ToString();
        joker_find_word_button.transform.parent.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text = joker_diamond_multiply.ToString();
        joker_letter_button.transform.parent.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text = joker_diamond_multiply.ToString();
    }

    public void deactivate_jokers()
    {
        joker_2x_button.interactable = false;
        joker_find_word_button.interactable = false;
        joker_letter_button.interactable = false;
    }

    public void activate_jokers()
    {
        // A missing "tutorial" key counts as 0 here but as 1 in the other reads. Buttons stay as
        // they were when the price is above the stored diamonds, for example a price of 8 with 5
        // diamonds.
        if (PlayerPrefs.GetInt("tutorial", 0) == 1 || PlayerPrefs.GetInt("diamond", 10) < joker_diamond_multiply) return;
        joker_2x_button.interactable = true;
        joker_find_word_button.interactable = true;
        joker_letter_button.interactable = true;
    }

    /// <summary>
    /// Clones a grid tile, shrinks it to zero scale and moves it far away so it stays unseen, then
    /// gives it the chosen letter and appends it to the selection without placing it in the grid.
    /// </summary>
    public void enter_letter()
    {
        GameObject temp_tile = Instantiate(grid.gridTiles[0][0].gameObject);
        temp_tile.GetComponent<Transform>().localScale = Vector3.zero;
        temp_tile.GetComponent<Transform>().position = Vector3.one * 9999;
        temp_tile.GetComponent<Tile>().SetTileData(extra_letter);

        selectedTiles.Add(temp_tile.GetComponent<Tile>());
        statusLabel.text += temp_tile.GetComponent<Tile>().type.ToUpper(new System.Globalization.CultureInfo(LocalizationManager.lang, true));
        calculate_word_score();
        disable_letter_panels();
    }

    /// <summary>
    /// Keeps the first until tiles and removes the rest. For example, until 2 with four tiles keeps
    /// indexes 0 and 1 and deselects 3 and then 2; if until is at least the count, nothing is
    /// removed.
    /// </summary>
    public void undo_times(int until)
    {
        SoundController.instance.click_sound();
        statusLabel.text    = string.Empty;
        temp_selectedTiles  = new List<Tile>(selectedTiles);
        selectedTiles.Clear();

        for (int i = 0; i < temp_selectedTiles.Count; i++)
        {
            if (until == i)
            {
                remove_tiles(i);
                break;
            }
            selectedTile = temp_selectedTiles[i];
            if (selectedTile != null)
            {
                selectedTile.Select(true);
                selectedTiles.Add(selectedTile);
            }
            statusLabel.text += selectedTile.type.ToUpper(new System.Globalization.CultureInfo(LocalizationManager.lang, true));
        }
        calculate_word_score();
    }

    /// <summary>
    /// Reads the stored diamonds, which count as 10 when missing, adds value, stores the result and
    /// shows it; a value of 0 only refreshes the label.
    /// </summary>
    public void add_diamond_value(int value)
    {
        gemCount = PlayerPrefs.GetInt("diamond", 10);

        gemCount += value;
        PlayerPrefs.SetInt("diamond", gemCount);
        gemCount_text.text = gemCount.ToString();
    }

    public void set_heroes_bgs()
    {
        if (PlayerPrefs.GetInt("duel", 0) == 0)
        {
            bot_img.sprite = Resources.Load<Sprite>("ks_heroes/heroes/hero" + level_bot_img.ToString());
            game_bg.sprite = Resources.Load<Sprite>("ks_heroes/bg/meydan" + level_bot_img.ToString());
        }
        else
        {
            // Random.Range with integers excludes the top value: the background is 1 to 8 and the
            // heroes 1 to 13, and the loop keeps drawing until the two heroes differ.
            int bg = Random.Range(1, 9);
            int h_index = Random.Range(1, 14);
            int h_index_2 = h_index;
            while (h_index == h_index_2)
            {
                h_index_2 = Random.Range(1, 14);
            }
            game_bg.sprite = Resources.Load<Sprite>("ks_heroes/bg/meydan" + bg.ToString());
            bot_img.sprite = Resources.Load<Sprite>("ks_heroes/heroes/hero" + h_index.ToString());
            player_img.sprite = Resources.Load<Sprite>("ks_heroes/heroes/hero" + h_index_2.ToString());
        }
    }

    /// <summary>
    /// Sets the end-screen portraits: a win shows the bot's defeat image for level_bot_img, and a
    /// loss shows the player's defeat image beside a mirrored bot hero, using fixed layout values.
    /// </summary>
    void set_heroes_bgs_winlost(bool isWin)
    {
        if (isWin)
        {
            player_img_winlost.sprite = Resources.Load<Sprite>("ks_heroes/heroes/hero");
            bot_img_winlost.sprite = Resources.Load<Sprite>("ks_heroes/oluler/herodeath" + level_bot_img.ToString());
            bot_img_winlost.GetComponent<RectTransform>().localPosition = new Vector3(230, 584.48f, 0);
            bot_img_winlost.GetComponent<RectTransform>().sizeDelta = new Vector2(307, 291);
            bot_img_winlost.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }
        else
        {
            player_img_winlost.sprite = Resources.Load<Sprite>("ks_heroes/oluler/herodeath");
            player_img_winlost.GetComponent<RectTransform>().localPosition = new Vector3(-230, 584.48f, 0);
            player_img_winlost.GetComponent<RectTransform>().sizeDelta = new Vector2(307, 291);

            bot_img_winlost.sprite = Resources.Load<Sprite>("ks_heroes/heroes/hero");
            bot_img_winlost.GetComponent<RectTransform>().localScale = new Vector3(-1, 1, 1);
        }
    }
}
