// The start: loads the menu, runs frames in real time (about 30 a second) and reads commands, one a
// line: tap C R, click NAME, wait S, show, quit. After each command it prints the screen.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("Menu");
        FrameDriver.Frame();
        FrameDriver.Frame();
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();
        Console.Write(Show());
        while (!commands.IsCompleted)
        {
            if (commands.TryTake(out string command, 33) && !Do(command)) break;
            FrameDriver.Frame();
        }
        FrameDriver.Quit();
    }

    // Runs one command and prints the screen; false on quit.
    public static bool Do(string command)
    {
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.FirstOrDefault();
        if (verb == "quit") return false;
        if (verb == "tap" && words.Length == 3 && int.TryParse(words[1], out int column) && int.TryParse(words[2], out int row))
        {
            if (!Tap(column, row)) Console.WriteLine("no tile at " + column + " " + row);
        }
        else if (verb == "click" && words.Length == 2)
        {
            if (!Click(words[1])) Console.WriteLine("no active button " + words[1]);
        }
        else if (verb == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; FrameDriver.Frame()) Thread.Sleep(33);
        }
        else if (verb != "show") Console.WriteLine("commands: tap C R | click NAME | wait S | show | quit");
        Console.Write(Show());
        return true;
    }

    // A screen tap on the tile at column C, row R, seen by the next frame.
    public static bool Tap(int column, int row)
    {
        WordGame game = WordGame.instance;
        if (!game || column < 0 || row < 0 || column >= game.tile_positions.Count || row >= game.tile_positions[column].Count) return false;
        Input.Tap(Camera.main.WorldToScreenPoint(game.tile_positions[column][row]));
        FrameDriver.Frame();
        return true;
    }

    public static bool Click(string name)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name && b.interactable);
        if (button == null) return false;
        button.onClick.Invoke();
        // A second frame lets a newly loaded scene start.
        FrameDriver.Frame();
        FrameDriver.Frame();
        return true;
    }

    // The scene, the grid ([X] selected, (X) marked for the tutorial), every active text by
    // its object's name and every active button ("off" when not interactable).
    public static string Show()
    {
        var screen = new StringBuilder("== " + SceneManager.GetActiveScene().name + " ==\n");
        WordGame game = WordGame.instance;
        if (game && game.grid.gridTiles.Count > 0)
            for (int row = 0; row < game.grid.ROWS; row++)
            {
                for (int column = 0; column < game.grid.COLUMNS; column++)
                {
                    Tile tile = game.grid.gridTiles[column][row];
                    string letter = tile.type;
                    bool marked = tile.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder == 55;
                    screen.Append(tile.selected ? "[" + letter + "]" : marked ? "(" + letter + ")" : " " + letter + " ");
                }
                screen.Append('\n');
            }
        foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
        {
            string text = c is TextMeshProUGUI t ? t.text : c is Text u ? u.text : null;
            if (!string.IsNullOrEmpty(text)) screen.Append(c.name + ": " + text + "\n");
        }
        screen.Append(string.Join(" ", UnityEngine.Object.FindObjectsOfType<Button>().Select(b => "[" + b.name + (b.interactable ? "]" : " off]"))) + "\n");
        return screen.ToString();
    }
}
