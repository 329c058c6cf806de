// The engine's part: builds in code what the two scenes hold, in the child layouts that the
// scripts index, with every button wired to the method it calls.
using System;
using CompleteProject;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        SceneManager.builders["Menu"] = BuildMenu;
        SceneManager.builders["Game"] = BuildGame;
    }

    /// <summary>
    /// With active false the object starts hidden. Panels, prefabs and letter panels are made this
    /// way and shown later through SetActive(true).
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static T Make<T>(string name, Transform parent = null) where T : Component, new() => Make(name, parent).AddComponent<T>();

    static TextMeshProUGUI Label(string name, Transform parent, string text = "")
    {
        var label = Make<TextMeshProUGUI>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// Program.Click finds buttons by object name and takes the first interactable match, so the
    /// names given here are what a command types.
    /// </summary>
    static Button Button(string name, Transform parent, Action click)
    {
        var button = Make<Button>(name, parent);
        button.onClick.AddListener(click);
        return button;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Both scene builders call this, so each load makes a new music object; AudioController.Awake
    /// destroys it when one already survives from an earlier scene.
    /// </summary>
    static void BuildAudio()
    {
        var sounds = Make<SoundController>("sounds");
        sounds.gameObject.AddComponent<AudioSource>();
        sounds.clicks.AddRange(new[] { Clip("click1"), Clip("click2"), Clip("click3"), Clip("click4") });
        // The lists are filled in a fixed order, so an index always picks the same clip; for
        // jokers, letter is 0, 2x is 1 and find word is 2.
        sounds.jokers.AddRange(new[] { Clip("joker_letter"), Clip("joker_2x"), Clip("joker_find_word") });
        sounds.win = Clip("win");
        sounds.lost = Clip("lost");
        sounds.dontgiveup = Clip("dont_give_up");
        sounds.clock_fast = Clip("clock_fast");
        var music = Make("music");
        // The AudioSource and its clip must be in place before AudioController is added, because
        // its Awake fetches the source and plays it at once.
        music.AddComponent<AudioSource>().clip = Clip("music");
        music.AddComponent<AudioController>();
    }

    static void BuildMenu()
    {
        BuildAudio();
        Transform root = Make("menu").transform;
        var menu = root.gameObject.AddComponent<Menu>();
        var market = root.gameObject.AddComponent<Purchaser>();
        menu.diamond_text = Label("diamonds", root);
        Button("classic", root, menu.classic);
        Button("duel", root, menu.duel);
        menu.continue_button = Button("continue", root, menu.continue_game).gameObject;
        // The market panel is a root object outside menu and starts hidden; the market button
        // shows it and close hides it.
        Transform panel = Make("market_panel", null, false).transform;
        Button("market", root, () => panel.gameObject.SetActive(true));
        market.gems30 = Make<Text>("price30", panel);
        market.gems150 = Make<Text>("price150", panel);
        market.gems300 = Make<Text>("price300", panel);
        Button("buy30", panel, market.buy30);
        Button("buy150", panel, market.buy150);
        Button("buy300", panel, market.buy300);
        Button("close", panel, () => panel.gameObject.SetActive(false));
    }

    /// <summary>
    /// Makes three children, key1 to key3, all locked; scripts reach them by child index 0 to 2, as
    /// PopUps.dont_give_up does with bot_keys.
    /// </summary>
    static Transform KeyRow(string name, Transform parent)
    {
        Transform row = Make(name, parent).transform;
        for (int i = 1; i <= 3; i++) Make<Image>("key" + i, row).sprite = Resources.Load<Sprite>("key_locked");
        return row;
    }

    static BarScript Bar(string name, Transform parent)
    {
        var bar = Make<BarScript>(name, parent);
        // BarScript.set_all fills child 1, so the background must be added first; in the other
        // order the background image would be the one filled.
        Make<Image>("back", bar.transform);
        Make<Image>("fill", bar.transform);
        return bar;
    }

    // The joker button's parent holds, as child 1, a price object whose child 1 is the price text.
    static Button Joker(string name, Transform parent, Action use)
    {
        // The button is child 0 of the group and price is child 1. Inside price the diamond comes
        // first, so the label is child 1, as the lookup above needs.
        Transform group = Make(name + "_group", parent).transform;
        Button button = Button(name, group, use);
        Transform price = Make("price", group).transform;
        Make<Image>("diamond", price);
        Label(name + "_price", price, "2");
        return button;
    }

    static GameObject LetterPanel(string name, string letters, string culture, WordGame game)
    {
        GameObject panel = Make(name, null, false);
        // Each button is named by its letter uppercased in the panel's culture, so in Turkish i
        // becomes İ and ı becomes I, while the lowercase letter is what reaches WordGame.
        var casing = new System.Globalization.CultureInfo(culture);
        foreach (char letter in letters)
            Button(letter.ToString().ToUpper(casing), panel.transform, () =>
            {
                // foreach gives each pass its own letter variable, so every button's lambda keeps
                // its own letter rather than the last one.
                game.extra_letter = letter;
                game.enter_letter();
            });
        return panel;
    }

    static void BuildGame()
    {
        BuildAudio();
        // The prefab root is inactive, so the templates never show and their scripts do not wake;
        // Grid instantiates the tile from here.
        Transform prefabs = Make("prefabs", null, false).transform;
        // Tile: child 0 holds the letter's SpriteRenderer and, under it, the background (child 0)
        // and the arrow's anchor (child 1).
        var tile = Make<Tile>("tile", prefabs);
        // The letter has to be the tile's first child, because Tutorial and Program read its
        // SpriteRenderer's sortingOrder through GetChild(0).
        Transform letter = Make<SpriteRenderer>("letter", tile.transform).transform;
        tile.tileBg = Make<SpriteRenderer>("background", letter).gameObject;
        Make("arrow_anchor", letter);
        tile.charsGO = Make<TextMeshPro>("char", tile.transform);
        tile.char_point_text = Make<TextMeshPro>("char_point", tile.transform);
        GameObject word_box = Make("word_box", prefabs);
        Label("word", word_box.transform);
        Label("points", word_box.transform);

        // WordGame's object comes before PopUps', so WordGame.Start places the tiles first.
        GameObject main = Make("game");
        main.AddComponent<Grid>().tile_prefab = tile.gameObject;
        main.AddComponent<WordData>();
        main.AddComponent<Bot>();
        var game = main.AddComponent<WordGame>();
        var popups = Make<PopUps>("popups");
        game.word_box_GO = word_box;

        Transform hud = Make("hud").transform;
        hud.gameObject.tag = "scale";
        game.game_bg = Make<Image>("background", hud);
        game.player_img = Make<Image>("player", hud);
        game.bot_img = Make<Image>("bot", hud);
        game.player_health_text = Label("player_health", hud);
        game.bot_health_text = Label("bot_health", hud);
        game.player_bar = Bar("player_bar", hud);
        game.bot_bar = Bar("bot_bar", hud);
        game.player_key_object = KeyRow("player_keys", hud);
        game.bot_key_object = KeyRow("bot_keys", hud);
        game.turn_light = Make("turn_light", hud).transform;
        game.time_text = Label("time", hud);
        game.time_bar = Bar("time_bar", hud);
        game.gemCount_text = Make<Text>("diamonds", hud);
        game.statusLabel = Label("word", hud);
        game.score_text = Label("score", hud);
        game.firstTileArrow = Make("first_tile_arrow", hud);
        game.check_button = Button("check", hud, game.check_word);
        Make("face", game.check_button.transform);
        // The count is read at click time, not at build time; with three tiles selected the lambda
        // passes 2.
        Button("undo", hud, () => game.undo_times(game.selectedTiles.Count - 1));
        game.joker_2x_button = Joker("joker_2x", hud, game.joker_2x);
        game.joker_find_word_button = Joker("joker_find_word", hud, game.joker_find_word);
        game.joker_letter_button = Joker("joker_letter", hud, game.joker_letter);
        game.corner_settings_object = Button("settings", hud, popups.pause).gameObject;
        game.turn_panel = Make("turn_panel", null, false);

        // As an inactive root, the tutorial runs no Update until Tutorial.Begin activates it, so
        // its completion check only runs during the lesson.
        game.tutorial = Make("tutorial_panel", null, false).AddComponent<Tutorial>();
        game.tutorial.word_text = Label("tutorial_word", game.tutorial.transform);
        Button("skip", game.tutorial.transform, game.cancel_tutorial);
        // These strings match the alphabets in LetterValues letter for letter, so each offered
        // letter has a point value there.
        game.tr_letter_panel = LetterPanel("tr_letter_panel", "abcçdefgğhıijklmnoöprsştuüvyz", "tr-TR", game);
        game.eng_letter_panel = LetterPanel("eng_letter_panel", "abcdefghijklmnopqrstuvwxyz", "en-US", game);

        Transform round = (popups.round_panel = Make("round_panel", null, false)).transform;
        game.round_text = Label("round", round);
        game.remaining_keys_text = Label("remaining_keys", round);
        game.horizontal_key_layout = KeyRow("keys_to_win", round);
        Button("next", round, popups.next_round);

        Transform winlost = (popups.winlost_panel = Make("winlost_panel", null, false)).transform;
        game.winlost_text = Label("winlost", winlost);
        game.winlost_image = Make<Image>("winlost_image", winlost);
        game.player_img_winlost = Make<Image>("player_winlost", winlost);
        game.bot_img_winlost = Make<Image>("bot_winlost", winlost);
        game.diamond_text = Label("diamonds_won", winlost);
        game.player_words_content = Make("player_words", winlost).transform;
        game.bot_words_content = Make("bot_words", winlost).transform;
        Transform next = Button("continue", winlost, popups.continue_game).transform;
        // Starts as the next.level text of page 1; a key missing from the texts shows as
        // next.level itself.
        game.cont_new_game_text = Label("continue_text", next, LocalizationManager.GetLocalizedText("next.level", 1));
        // This button and the pause panel's button are both named home and both call PopUps.home,
        // which saves before loading the menu.
        Button("home", winlost, popups.home);

        Transform levelup = (popups.levelup_panel = Make("levelup_panel", null, false)).transform;
        game.level_popup_text = Label("level", levelup);
        game.level_popup_diamonds = Label("level_diamonds", levelup);
        game.level_popup_health = Label("level_health", levelup);
        Button("ok", levelup, () => levelup.gameObject.SetActive(false));

        Transform rate = (popups.rate_panel = Make("rate_panel", null, false)).transform;
        Button("rate", rate, popups.rate);
        // Later only hides the panel and leaves the rate key as it was, while rate stores 1.
        Button("later", rate, () => rate.gameObject.SetActive(false));

        Transform dontgiveup = (popups.dontgiveup_panel = Make("dontgiveup_panel", null, false)).transform;
        Button("dont_give_up", dontgiveup, popups.dont_give_up);
        Button("give_up", dontgiveup, popups.give_up);

        Transform pause = (popups.pause_panel = Make("pause_panel", null, false)).transform;
        Button("resume", pause, popups.resume);
        Button("home", pause, popups.home);
    }
}
