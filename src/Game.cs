using System;
using System.Collections.Generic;

// A classic match in progress, as SaveLoad keeps it.
[Serializable]
public class Game
{
    public int player_health = 100;
    public int bot_health = 100;
    public int player_keys;
    public int bot_keys;
    public int levelCounter = 1;
    public int level_bot_img = 1;
    public List<WordBox> player_words = new List<WordBox>();
    public List<WordBox> bot_words = new List<WordBox>();
}
