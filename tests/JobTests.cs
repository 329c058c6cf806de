using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The game keeps static instances, so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts at the menu, built by the start's own scene code on a fresh persistentDataPath,
// and plays through the start's taps and clicks, with frames driven by the stand-in's frame driver.
public class JobTests
{
    /// <summary>
    /// This is read anew on each use, so after a scene is opened again it gives whatever instance
    /// is current then, not one captured earlier.
    /// </summary>
    static WordGame Game => WordGame.instance;

    public JobTests()
    {
        // A fresh folder per test gives PlayerPrefs an empty file, because the stub reloads its
        // values whenever this path changes. The en-US culture makes the stub report English.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "wordduel-tests", Guid.NewGuid().ToString());
        CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        Scenes.Register();
        Open("Menu");
    }

    static void Open(string scene)
    {
        SceneManager.LoadScene(scene);
        // The first frame ends by building the requested scene and waking it; the second runs
        // Start on what was built, since what a frame creates starts only on the next one.
        FrameDriver.Frame();
        FrameDriver.Frame();
    }

    static void StartMatch(string mode = "classic")
    {
        // With the tutorial flag at 0 the match opens without it; the tutorial tests click the
        // mode without this and get the tutorial.
        PlayerPrefs.SetInt("tutorial", 0);
        Program.Click(mode);
    }

    // Puts the word's letters on a row's first tiles.
    static void Lay(string word, int row)
    {
        // i % 5 walks the columns and i / 5 moves down rows, so longer words wrap. For example,
        // with abcdefghijk at row 0, k (i = 10) lands in column 0 of row 2.
        for (int i = 0; i < word.Length; i++) Game.grid.gridTiles[i % 5][row + i / 5].SetTileData(word[i]);
    }

    static void Spell(string word, int row = 0)
    {
        Lay(word, row);
        // The tiles are tapped in the same order as laid, so the selection spells the word.
        for (int i = 0; i < word.Length; i++) Program.Tap(i % 5, row + i / 5);
    }

    // The player submits a word; the bot, with a word it can spell on the board, answers.
    static void PlayerThenBot()
    {
        Spell("cat");
        Program.Click("check");
        // Row 5 gets a word of its own so the bot has a word to find after the player's tiles are
        // refilled.
        Lay("dog", 5);
        // Eight seconds of game time, about 240 frames of 1/30 s, give the bot room to pick and
        // submit.
        FrameDriver.Run(8);
    }

    static void PlayerTakesTheThirdKey()
    {
        Game.player_keys = 2;
        // CAT scores 5, so 3 health dies to it and the blow gives the third key.
        Game.bot_health = 3;
        Spell("cat");
        Program.Click("check");
    }

    static void BotTakesTheThirdKey()
    {
        Game.bot_keys = 2;
        // At 1 health any word the bot submits is the killing blow.
        Game.player_health = 1;
        PlayerThenBot();
    }

    /// <summary>
    /// FindObjectsOfType only returns objects active in the hierarchy, so a hidden panel counts as
    /// not shown.
    /// </summary>
    static bool Shown(string name) => Object.FindObjectsOfType<Transform>().Any(t => t.name == name);

    static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try { action(); }
        finally { Console.SetOut(console); }
        return printed.ToString();
    }

    [Fact]
    public void Menu_ShowsDiamondsCountsSessionsAndOffersContinueOnlyWithASave()
    {
        // A fresh prefs file starts with 10 diamonds, and each opening of the menu counts one
        // session.
        Assert.Equal("10", Menu.instance.diamond_text.text);
        Assert.Equal(1, PlayerPrefs.GetInt("Session"));
        Assert.False(Shown("continue"));
        PlayerPrefs.SetInt("savedGame", 1);
        Open("Menu");
        Assert.Equal(2, PlayerPrefs.GetInt("Session"));
        Assert.True(Shown("continue"));
    }

    [Fact]
    public void Classic_StartsAtItsLevelWithFilledBarsAndTheTimerOnThePlayersTurn()
    {
        StartMatch();
        FrameDriver.Run(3);
        Assert.Equal(100, Game.bot_health);
        Assert.Equal("ks_heroes/heroes/hero1", Game.bot_img.sprite.name);
        Assert.Equal("ks_heroes/bg/meydan1", Game.game_bg.sprite.name);
        for (int column = 0; column < Game.grid.COLUMNS; column++)
            for (int row = 0; row < Game.grid.ROWS; row++)
            {
                Tile tile = Game.grid.gridTiles[column][row];
                Assert.True(tile.gameObject.activeSelf && tile.type != null);
                // After 3 seconds each tile must have fallen to its cell's y, to 3 decimals.
                Assert.Equal(Game.tile_positions[column][row].y, tile.transform.position.y, 3);
            }
        Assert.True(Game.player_bar.transform.GetChild(1).GetComponent<Image>().fillAmount > 0.85f);
        // 60 seconds less the 3 that were run.
        Assert.Equal("57", Game.time_text.text);
        Assert.Equal(WordGame.GameState.PlayerTurn, Game.turn_state);
        // On a wider screen the tiles still fall to the cells that taps are matched against.
        Screen.width = 1440;
        try
        {
            Open("Menu");
            StartMatch();
            FrameDriver.Run(3);
            Assert.All(Game.grid.gridTiles.SelectMany(column => column), tile => Assert.Equal(Game.tile_positions[tile.column][tile.row].y, tile.transform.position.y, 3));
        }
        finally { Screen.width = 1080; }
    }

    [Fact]
    public void Duel_BothSidesStartAtThePlayersMaxHealthWithDistinctHeroes()
    {
        PlayerPrefs.SetInt("player_health", 130);
        StartMatch("duel");
        // The duel gives the bot the stored 130 rather than a level value.
        Assert.Equal(130, Game.bot_health);
        Assert.Equal(130, Game.player_health);
        Assert.NotEqual(Game.player_img.sprite.name, Game.bot_img.sprite.name);
    }

    [Fact]
    public void Tutorial_OnlyTheMarkedTilesCanBeTappedAndSpellingThemStartsTheRound()
    {
        Program.Click("classic");
        // Column 4 of row 5 is not among the marked tiles, so the tap selects nothing.
        Program.Tap(4, 5);
        Assert.Empty(Game.selectedTiles);
        // The marked tiles are the first ones of row 0, one per letter of the tutorial word.
        for (int i = 0; i < Game.tutorial.word_text.text.Length; i++) Program.Tap(i, 0);
        FrameDriver.Frame();
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial"));
        Assert.False(Shown("tutorial_panel"));
        Assert.True(Game.joker_2x_button.interactable);
    }

    [Fact]
    public void Tutorial_HasNoTimerAndSkippingEndsIt()
    {
        Program.Click("classic");
        FrameDriver.Run(3);
        // The clock stays at 60 while the tutorial runs, then 2 seconds after skipping it reads
        // 58.
        Assert.Equal(60, Game.time_limit);
        Program.Click("skip");
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial"));
        FrameDriver.Run(2);
        Assert.Equal(58, Game.time_limit);
    }

    [Fact]
    public void Spelling_AppendsLettersScoresWithTheLengthFactorAndRaisesCheck()
    {
        StartMatch();
        Spell("water");
        Assert.Equal("WATER", Game.statusLabel.text);
        Assert.Equal("12", Game.score_text.text);
        Assert.True(Game.check_button.interactable);
    }

    [Fact]
    public void Undo_ATappedSelectedTileOrUndoTimesCutsTheWordBack_AndWordsStopAtTenLetters()
    {
        StartMatch();
        Spell("abcdefghijk");
        // The eleventh letter is refused, as words stop at ten.
        Assert.Equal("ABCDEFGHIJ", Game.statusLabel.text);
        Game.undo_times(4);
        Assert.Equal("ABCD", Game.statusLabel.text);
        Assert.Equal(4, Game.selectedTiles.Count);
        // Tapping the second selected tile cuts the word back to the letters before it, leaving
        // only A.
        Program.Tap(1, 0);
        Assert.Equal("A", Game.statusLabel.text);
        Assert.Single(Game.selectedTiles);
    }

    [Fact]
    public void Submit_AValidWordHidesAndRefillsItsTilesDamagesAndPassesTheTurn()
    {
        StartMatch();
        Tile above = Game.grid.gridTiles[0][0];
        // Left with less health than the score, the bot still gets its turn.
        Game.bot_health = 7;
        Spell("cat", 1);
        Program.Click("check");
        // Spelling on row 1 frees column 0's tile there, so the tile from row 0 falls into its
        // place.
        Assert.Same(above, Game.grid.gridTiles[0][1]);
        Assert.All(Game.grid.gridTiles.SelectMany(column => column), tile => Assert.True(tile.gameObject.activeSelf && !tile.selected));
        Assert.Equal(2, Game.bot_health);
        Assert.Equal("CAT", Game.player_words[0].word);
        Assert.Equal(WordGame.GameState.BotTurn, Game.turn_state);
    }

    [Fact]
    public void Bot_SpellsAValidWordFromTheGridAndSubmitsIt()
    {
        StartMatch();
        PlayerThenBot();
        WordBox word = Assert.Single(Game.bot_words);
        Assert.True(WordData.instance.IsValidWord(word.word.ToLower()));
        // The player started at 100 and loses the bot word's score.
        Assert.Equal(100 - word.score, Game.player_health);
        Assert.Equal(WordGame.GameState.PlayerTurn, Game.turn_state);
    }

    [Fact]
    public void Timer_TicksWithTheClockSoundAndHandsTheTurnOverAtZero()
    {
        StartMatch();
        // 61 seconds passes the 60-second limit.
        Assert.Contains("sound: clock_fast", Printed(() => FrameDriver.Run(61)));
        Assert.Equal(WordGame.GameState.BotTurn, Game.turn_state);
    }

    [Fact]
    public void Timer_AtZeroSubmitsTheSelectedWordWhichPassesTheTurnOnce()
    {
        StartMatch();
        Spell("xq");
        FrameDriver.Run(61);
        Assert.Equal(WordGame.GameState.BotTurn, Game.turn_state);
        // xq is not a word, so the bot keeps its 100 and the turn passes only to the bot.
        Assert.Equal(100, Game.bot_health);
    }

    [Fact]
    public void RoundEnd_TheKillingBlowWinsAKeyAndNextStartsTheWinnersRound()
    {
        StartMatch();
        Game.bot_health = 3;
        Spell("cat");
        Program.Click("check");
        Assert.Equal(1, Game.player_keys);
        Assert.True(Shown("round_panel"));
        Assert.Equal("2. Round", Game.round_text.text);
        Assert.Equal("Keys still to win: 2 of 3", Game.remaining_keys_text.text);
        Program.Click("next");
        Assert.Equal(100, Game.bot_health);
        Assert.Equal(WordGame.GameState.Playing, Game.state);
        Assert.Equal(WordGame.GameState.PlayerTurn, Game.turn_state);
    }

    [Fact]
    public void MatchWon_OpensTheWinPanelRaisesTheLevelPaysAndCarriesExperienceOver()
    {
        StartMatch();
        PlayerPrefs.SetInt("val", 495);
        string printed = Printed(PlayerTakesTheThirdKey);
        Assert.True(Shown("winlost_panel"));
        Assert.Equal("You win!", Game.winlost_text.text);
        Assert.Equal(2, PlayerPrefs.GetInt("levelCounter"));
        Assert.Equal("CAT", Game.player_words_content.GetChild(0).GetChild(0).GetComponent<TextMeshProUGUI>().text);
        Assert.Contains("ads: interstitial", printed);
        // 495 + 5 experience: level 1 -> 2 at 100, 2 -> 3 at 400, nothing left over.
        Assert.True(Shown("levelup_panel"));
        Assert.Equal(3, PlayerPrefs.GetInt("user_level"));
        Assert.Equal(0, PlayerPrefs.GetInt("val"));
        Assert.Equal(900, PlayerPrefs.GetInt("max_val"));
        Assert.Equal(10 + 5 + 5 + 1, PlayerPrefs.GetInt("diamond"));
        Assert.Equal(110, PlayerPrefs.GetInt("player_health"));
    }

    [Fact]
    public void MatchLost_DontGiveUpTakesBackTheBotsThirdKeyAndKeepsItsHealth()
    {
        StartMatch();
        BotTakesTheThirdKey();
        Assert.True(Shown("dontgiveup_panel"));
        Program.Click("dont_give_up");
        // Taking back the third key leaves the bot at 2; its 95 is 100 less the player's CAT.
        Assert.Equal(2, Game.bot_keys);
        Assert.Equal(95, Game.bot_health);
        Assert.Equal(100, Game.player_health);
        Assert.Equal(WordGame.GameState.Playing, Game.state);
    }

    [Fact]
    public void MatchLost_GivingUpOpensTheLostPanelAndResetsTheLevel()
    {
        StartMatch();
        PlayerPrefs.SetInt("levelCounter", 4);
        BotTakesTheThirdKey();
        Program.Click("give_up");
        Assert.Equal("You lost!", Game.winlost_text.text);
        Assert.Equal("New game", Game.cont_new_game_text.text);
        // Giving up resets the stored level from 4 to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("levelCounter"));
        Assert.Equal(100, PlayerPrefs.GetInt("bot_health"));
    }

    [Fact]
    public void Jokers_ExtraLetterAnd2xEachSpendTheDoublingPrice()
    {
        StartMatch();
        Spell("ca");
        Program.Click("joker_letter");
        Program.Click("T");
        Assert.Equal("CAT", Game.statusLabel.text);
        Assert.Equal("5", Game.score_text.text);
        Program.Click("joker_2x");
        // Doubling CAT's 5 gives 10.
        Assert.Equal("10", Game.score_text.text);
        // The letter joker costs 2 and the 2x joker then costs 4, leaving 10 - 2 - 4 = 4. The next
        // joker is shown at 8.
        Assert.Equal(10 - 2 - 4, PlayerPrefs.GetInt("diamond"));
        Assert.Equal("8", Game.joker_find_word_button.transform.parent.GetChild(1).GetChild(1).GetComponent<TextMeshProUGUI>().text);
    }

    [Fact]
    public void Jokers_FindWordLeavesTheBotsWordForThePlayerToSubmit()
    {
        StartMatch();
        Lay("dog", 5);
        Program.Click("joker_find_word");
        // Six seconds let the joker's search finish and lay its word into the selection.
        FrameDriver.Run(6);
        Assert.True(WordData.instance.IsValidWord(Game.statusLabel.text.ToLower()));
        Assert.True(Game.check_button.interactable);
        Assert.Equal(WordGame.GameState.PlayerTurn, Game.turn_state);
    }

    [Fact]
    public void Jokers_AreLockedInTheTutorialOnTheBotsTurnAndWhenUnaffordable()
    {
        Program.Click("classic");
        Assert.False(Game.joker_2x_button.interactable);
        Program.Click("skip");
        Spell("cat");
        Program.Click("check");
        Assert.False(Game.joker_2x_button.interactable);
        // One diamond is below the 2 that the first joker costs, so on the player's next turn 2x
        // stays locked.
        PlayerPrefs.SetInt("diamond", 1);
        Lay("dog", 5);
        FrameDriver.Run(8);
        Assert.Equal(WordGame.GameState.PlayerTurn, Game.turn_state);
        Assert.False(Game.joker_2x_button.interactable);
    }

    [Fact]
    public void NextMatch_ContinueAfterAWinStartsTheNextLevel()
    {
        StartMatch();
        PlayerTakesTheThirdKey();
        Program.Click("continue");
        Assert.Equal(2, Game.levelCounter);
        // Level 2's bot starts at 110 instead of 100.
        Assert.Equal(110, Game.bot_health);
        Assert.Equal(0, Game.player_keys);
        Assert.Equal("ks_heroes/heroes/hero2", Game.bot_img.sprite.name);
    }

    [Fact]
    public void SaveAndContinue_HomeSavesTheMatchContinueRestoresItAndANewGameDeletesIt()
    {
        StartMatch();
        PlayerThenBot();
        // Set after the bot's reply so that the save has to carry a nonzero key count.
        Game.player_keys = 1;
        int player_health = Game.player_health;
        Program.Click("settings");
        Program.Click("home");
        Program.Click("continue");
        Assert.Equal(95, Game.bot_health);
        Assert.Equal(player_health, Game.player_health);
        Assert.Equal(1, Game.player_keys);
        Assert.Equal("CAT", Game.player_words[0].word);
        Assert.Single(Game.bot_words);
        // Quitting sends OnApplicationQuit to every behaviour; the save flag must survive it.
        FrameDriver.Quit();
        Assert.Equal(1, PlayerPrefs.GetInt("savedGame"));
        Open("Menu");
        Program.Click("classic");
        // Starting a new classic match deletes the saved match file.
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "savedGames.gd")));
        Assert.Equal(100, Game.bot_health);
    }

    [Fact]
    public void Market_APurchaseIsUnpaidUnlessTheTestApprovesIt()
    {
        Program.Click("market");
        Program.Click("buy30");
        // 10 is passed as the default, so an unset key also reads 10 and the check only fails if
        // diamonds changed.
        Assert.Equal(10, PlayerPrefs.GetInt("diamond", 10));
        UnityPurchasing.ApproveNextPurchase();
        Program.Click("buy30");
        // The approved purchase adds 30 to the starting 10.
        Assert.Equal("40", Menu.instance.diamond_text.text);
    }

    [Fact]
    public void Pause_StopsTheTimerAndTapsUntilResumed()
    {
        StartMatch();
        Program.Click("settings");
        // The extra 0.1 second lets the pause settle before the clock is read.
        FrameDriver.Run(1.1f);
        float time = Game.time_limit;
        FrameDriver.Run(3);
        Program.Tap(0, 0);
        // Neither 3 seconds of frames nor a tap changes anything while paused.
        Assert.Equal(time, Game.time_limit);
        Assert.Empty(Game.selectedTiles);
        Program.Click("resume");
        FrameDriver.Run(2);
        Assert.True(Game.time_limit < time);
    }

    [Fact]
    public void Sounds_PlayAtTheirMomentsAndTheMusicFadesUnderTheGame()
    {
        AudioSource music = AudioController.instance.GetComponent<AudioSource>();
        // Starting at full volume makes the fade visible: 1.1 seconds into the match it is down to
        // 0.2.
        music.volume = 1;
        StartMatch();
        Assert.Contains("sound: click", Printed(() => Program.Tap(0, 0)));
        FrameDriver.Run(1.1f);
        Assert.Equal(0.2f, music.volume, 3);
    }

    [Fact]
    public void Language_TurkishHasItsLettersWordsCasingAndLetterPanel()
    {
        // Set before the match so the stub reports Turkish when the game starts.
        CultureInfo.CurrentUICulture = new CultureInfo("tr-TR");
        StartMatch();
        Assert.All(Game.grid.gridTiles.SelectMany(column => column), tile => Assert.Contains(tile.character, "abcçdefgğhıijklmnoöprsştuüvyz"));
        Spell("inci");
        // Turkish casing turns the dotted i into İ; inci scores 9.
        Assert.Equal("İNCİ", Game.statusLabel.text);
        Assert.Equal("9", Game.score_text.text);
        Assert.True(Game.check_button.interactable);
        Program.Click("joker_letter");
        Assert.True(Shown("tr_letter_panel"));
    }
}
