/*
 * Persists the single static Game held in savedGame to a binary file and restores it. It tries a
 * fixed absolute device path first and falls back to a file of the same name under
 * Application.persistentDataPath. Save and Load both register WordBoxSerializationSurrogate for
 * WordBox on the BinaryFormatter, so WordBox values in the Game graph are written and read through
 * that surrogate, and the two registrations must stay matched for stored files to read back. Load
 * never leaves savedGame null, and delete_old_files removes the save file.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SaveLoad
{
    /// <summary>
    /// This is shared by all callers: Save writes whatever it holds at call time, and Load replaces
    /// it.
    /// </summary>
    public static Game savedGame;
    public static void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file;
      
      
        // If creating the file at the fixed path throws, for example because its directory is
        // missing, the same file name under persistentDataPath is used instead; File.Create
        // truncates an existing file.
        try
        {
            file = File.Create("/data/data/com.draravan.kelime.oyun/files/savedGames.gd");
       }
        catch
        {
            file = File.Create(Application.persistentDataPath + "/savedGames.gd");
        }
       
        // SurrogateSelector için gerekli 3 adım
        SurrogateSelector surrogateSelector = new SurrogateSelector();
        WordBoxSerializationSurrogate wordBoxSS = new WordBoxSerializationSurrogate();
        surrogateSelector.AddSurrogate(typeof(WordBox),
            new StreamingContext(StreamingContextStates.All),
            wordBoxSS);

        // Surrogate'ı kullanmasını söyleyeceğimiz yer
        bf.SurrogateSelector = surrogateSelector;


        // Serialize writes the whole object graph reachable from savedGame, not just the root
        // object.
        bf.Serialize(file, SaveLoad.savedGame);
        file.Close();
    }
    public static void Load()
    {
      
        // The fixed path is checked first, so when both files exist the one under
        // persistentDataPath is ignored.
        if (File.Exists("/data/data/com.draravan.kelime.oyun/files/savedGames.gd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open("/data/data/com.draravan.kelime.oyun/files/savedGames.gd", FileMode.Open);
            try
            {


                // Deserialize için 3 adım
                SurrogateSelector surrogateSelector = new SurrogateSelector();
                WordBoxSerializationSurrogate wordBoxSS = new WordBoxSerializationSurrogate();
                surrogateSelector.AddSurrogate(typeof(WordBox),
                    new StreamingContext(StreamingContextStates.All),
                    wordBoxSS);

                // Surrogate'ı kullanmasını söyleyeceğimiz yer
                bf.SurrogateSelector = surrogateSelector;



                // The cast requires the stored root object to be a Game; any other type throws,
                // and that lands in the catch below like any other read failure.
                savedGame = (Game)bf.Deserialize(file);
               

                file.Close();
            }
            catch
            {
                // The stream is closed before the delete, since an open file may not be deletable;
                // the unreadable save is discarded and play continues from a fresh Game.
                file.Close();
                File.Delete("/data/data/com.draravan.kelime.oyun/files/savedGames.gd");
                savedGame = new Game();
            }
        }
        else if (File.Exists(Application.persistentDataPath + "/savedGames.gd"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/savedGames.gd", FileMode.Open);
            try
            {

                // Deserialize için 3 adım
                SurrogateSelector surrogateSelector = new SurrogateSelector();
                WordBoxSerializationSurrogate wordBoxSS = new WordBoxSerializationSurrogate();
                surrogateSelector.AddSurrogate(typeof(WordBox),
                    new StreamingContext(StreamingContextStates.All),
                    wordBoxSS);

                // Surrogate'ı kullanmasını söyleyeceğimiz yer
                bf.SurrogateSelector = surrogateSelector;


                savedGame = (Game)bf.Deserialize(file);
                file.Close();
            }
            catch
            {
                file.Close();
                File.Delete(Application.persistentDataPath + "/savedGames.gd");
                savedGame = new Game();
            }
        }
        else
        {
            // No save file exists at either path, so a fresh Game is used.
            savedGame = new Game();
        }

    }

    public static void delete_old_files()
    {
        // File.Delete does not throw for an absent file, but it does throw when the directory is
        // missing, and that is what sends control to the persistentDataPath fallback.
        try
        {
            System.IO.File.Delete("/data/data/com.draravan.kelime.oyun/files/savedGames.gd");

        }
        catch
        {
            try
            {

                // Any error here is swallowed, so this method never throws.
                System.IO.File.Delete(Application.persistentDataPath + "/savedGames.gd");

            }
            catch
            {

            }

        }
    }


}
