/*
 * Runs the menu scene. Each start counts a session, shows the stored diamonds (10 if none) and
 * shows continue only while a match is saved. New classic or duel games store the mode and drop
 * the saved match before loading the game scene.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// The menu scene; the market (Purchaser) lives here too.
public class Menu : MonoBehaviour
{
    public static Menu instance;
    public TextMeshProUGUI diamond_text;
    public GameObject continue_button;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        PlayerPrefs.SetInt("Session", PlayerPrefs.GetInt("Session", 0) + 1);
        continue_button.SetActive(PlayerPrefs.GetInt("savedGame", 0) == 1);
        set_diamond_value();
    }

    public void set_diamond_value()
    {
        diamond_text.text = PlayerPrefs.GetInt("diamond", 10).ToString();
    }

    public void classic() { new_game(0); }

    public void duel() { new_game(1); }

    void new_game(int duel)
    {
        PlayerPrefs.SetInt("duel", duel);
        PlayerPrefs.SetInt("isCont", 0);
        // With savedGame at 0, PopUps.Start begins a new match instead of loading one.
        PlayerPrefs.SetInt("savedGame", 0);
        SaveLoad.delete_old_files();
        SceneManager.LoadScene("Game");
    }

    // PopUps loads the saved match when the game scene starts.
    public void continue_game()
    {
        SceneManager.LoadScene("Game");
    }
}
