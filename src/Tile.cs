/*
 * Represents one letter tile on the board: its letter, the uppercase display text, its score from
 * LetterValues, its grid column and row, and its selection state. SetTilePosition places the tile
 * from the grid offsets and the sprite size. Select swaps the background sprite and text colour,
 * and shows the first-tile arrow when no tiles are selected yet. UpdateData gives an inactive tile
 * a new random letter and slides the tile to its row's height.
 */
using DG.Tweening;
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Tile : MonoBehaviour
{

    public TextMeshPro charsGO;
    public TextMeshPro char_point_text;

    public TextMeshProUGUI charsGO_UGUI;
    public TextMeshProUGUI char_point_text_UGUI;

    [HideInInspector]
    public int char_point;

    public GameObject tileBg;


    /// <summary>
    /// Random letters are drawn uniformly by index from this string, so a letter that appears more
    /// often is drawn more often. The field is static and Awake overwrites it by language, so the
    /// last Awake to run sets it for every tile.
    /// </summary>
    static string chars = "aaaaaaaabbcccddddeeeeeeeeeeeeffgghhhhhiiiiiiijkllllmmnnnnnnnoooooooppqrrrrrrsssssstttttttttuuuvwwxyyz";

    [HideInInspector]
    
    public int row;
    [HideInInspector]
    public int column;
    [HideInInspector]
    public string type;
    [HideInInspector]
    public char character;
    [HideInInspector]
    public bool selected;
    [HideInInspector]
    public bool touched;
    Vector3 tilePosition;
    public static float size_x;
    public static float size_y;
    Grid grid;




    void Awake()
    {
        if (LocalizationManager.language == SystemLanguage.Turkish)
        {
            chars = "aaaaaaaaaaabbbbcccççdddddeeeeeeeeefggğhıııııiiiiiiiiikkkkkllllllmmmmnnnnnnnooooööprrrrrrrrsssşştttuuuuuüüüvyyyzz";
        }
        else
        {
            chars = "aaaaaaaabbcccddddeeeeeeeeeeeeffgghhhhhiiiiiiijkllllmmnnnnnnnoooooooppqrrrrrrsssssstttttttttuuuvwwxyyz";
        }


    }


    public void SetTileData(char c)
    {

        // Uppercasing uses the culture named by LocalizationManager.lang, so under a Turkish
        // culture 'i' becomes dotted 'İ' rather than 'I'.
        type = c.ToString().ToUpper(new CultureInfo(LocalizationManager.lang, true));
        character = c;
        charsGO.text = type;

        // The score is looked up from the original lower-case char, which is kept in character;
        // type only holds the display text.
        char_point = LetterValues.charValue(c);

        char_point_text.text = char_point.ToString();

    }


    /// <summary>
    /// Same steps as SetTileData, but the text goes to the TextMeshProUGUI fields instead.
    /// </summary>
    public void SetTileData_UGUI(char c)
    {

        type = c.ToString().ToUpper(new CultureInfo(LocalizationManager.lang, true));
        character = c;
        charsGO_UGUI.text = type;

        char_point = LetterValues.charValue(c);

        char_point_text_UGUI.text = char_point.ToString();

    }




    public void SetTilePosition(Grid grid, int column, int row)
    {

        this.grid = grid;
        // Both steps come from the parent sprite's height: the horizontal step equals it, and the
        // vertical step is 1.1 times it, scaled by WordGame.instance.scale. Being static, these
        // sizes are set by whichever tile was placed last.
        size_x = tileBg.transform.parent.GetComponent<SpriteRenderer>().bounds.size.y * 1.0f;
        size_y = tileBg.transform.parent.GetComponent<SpriteRenderer>().bounds.size.y * 1.1f* WordGame.instance.scale;

        this.column = column;
        this.row = row;
    
            // Columns run rightwards from -GRID_OFFSET_X and rows run downwards from
            // GRID_OFFSET_Y. For example, with size_x 1, size_y 1.1 and offsets 3 and 4, column 2
            // row 1 lands at (-1, 2.9).
            tilePosition = new Vector3(column * size_x - grid.GRID_OFFSET_X, grid.GRID_OFFSET_Y +  -row * size_y, 0);


        transform.position = tilePosition;
    
        Select(false);
    }

    public void Select(bool value)
    {
        selected = value;

        if (selected)
        {
            // An empty selectedTiles list marks this tile as the first one, so the arrow is moved
            // to the parent's second child; both branches load the same sprite.
            if (WordGame.instance.selectedTiles.Count == 0)
            {

                tileBg.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("tiles/first_tile");
                WordGame.instance.firstTileArrow.SetActive(true);
                WordGame.instance.firstTileArrow.transform.position = tileBg.transform.parent.GetChild(1).position;

            }
            else
            {
                tileBg.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("tiles/first_tile");

            }


            charsGO.color = new Color(142 / 255f, 34 / 255f, 34 / 255f);

        }
        else
        {

            // The arrow is hidden only once no tiles remain selected.
            if (WordGame.instance.selectedTiles.Count == 0)
            {
                WordGame.instance.firstTileArrow.SetActive(false);
            }
            tileBg.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("tiles/inactive_tile");
            charsGO.color = new Color(49 / 255f, 38 / 255f, 120 / 255f);

        }

      
    }

    public void UpdateData()
    {

        // Only a tile whose GameObject is inactive gets a new random letter; active tiles keep
        // theirs.
        if (!gameObject.activeSelf)
        {
            var _char = chars[Random.Range(0, chars.Length)];
            type = _char.ToString().ToUpper(new CultureInfo(LocalizationManager.lang, true));
            character = _char;

            charsGO.text = type;
            char_point = LetterValues.charValue(_char);

            char_point_text.text = char_point.ToString();
        }
        float y = grid.GRID_OFFSET_Y + -row * size_y;
        // A move is started only when the tile is more than 0.01 units away from its row's height,
        // and x is kept. Tiles already in place therefore start no tween.
        if (System.Math.Abs(transform.position.y - y) > 0.01f)
        {
            Vector3 pos = new Vector3(transform.position.x, y, 0);
            
      // The move is animated over WordGame.instance.speed, while the tile is reactivated at once
      // below.
      transform.DOMove(pos, WordGame.instance.speed);
        }
        gameObject.SetActive(true);
    
    }

  

    
}
