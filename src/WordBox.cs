/*
 * Holds one submitted word and its score for the saved match. The surrogate stores and restores it
 * as two named values, since WordBox is not marked Serializable.
 */
using System.Runtime.Serialization;

// A submitted word and the score it did. Written by WordBoxSerializationSurrogate, not by itself.
public class WordBox
{
    public string word;
    public int score;

    public WordBox(string word, int score)
    {
        this.word = word;
        this.score = score;
    }
}

public class WordBoxSerializationSurrogate : ISerializationSurrogate
{
    public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
    {
        WordBox box = (WordBox)obj;
        info.AddValue("word", box.word);
        info.AddValue("score", box.score);
    }

    public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
    {
        // The formatter passes in an uninitialized WordBox, so the constructor never runs and both
        // fields are filled here.
        WordBox box = (WordBox)obj;
        box.word = info.GetString("word");
        box.score = info.GetInt32("score");
        return box;
    }
}
