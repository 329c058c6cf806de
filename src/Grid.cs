using System.Collections.Generic;
using UnityEngine;

// The board: gridTiles[column][row], row 0 on top.
public class Grid : MonoBehaviour
{
    public int COLUMNS = 5;
    public int ROWS = 6;
    public float GRID_OFFSET_X = 2;
    public float GRID_OFFSET_Y = 2;
    public GameObject tile_prefab;
    public List<List<Tile>> gridTiles;

    // Creates the tiles once and records each cell's position for WordGame's touch lookup.
    public void set_positions_of_tiles()
    {
        if (gridTiles.Count > 0) return;
        for (int column = 0; column < COLUMNS; column++)
        {
            gridTiles.Add(new List<Tile>());
            WordGame.instance.tile_positions.Add(new List<Vector3>());
            for (int row = 0; row < ROWS; row++)
            {
                Tile tile = Instantiate(tile_prefab).GetComponent<Tile>();
                tile.SetTilePosition(this, column, row);
                gridTiles[column].Add(tile);
                WordGame.instance.tile_positions[column].Add(tile.transform.position);
            }
        }
    }

    // Hidden tiles take a new letter on their next UpdateData.
    public void BuildGrid()
    {
        foreach (List<Tile> column in gridTiles)
            foreach (Tile tile in column)
                tile.gameObject.SetActive(false);
    }

    public void fall_down_tiles()
    {
        foreach (List<Tile> column in gridTiles)
            foreach (Tile tile in column)
            {
                tile.transform.position += Vector3.up * ROWS * Tile.size_y;
                tile.UpdateData();
            }
    }

    // The used (hidden) tiles of each column go to its top and fall back in with new letters; the
    // others move down over the gaps.
    public void CollapseGrid()
    {
        foreach (List<Tile> column in gridTiles)
        {
            List<Tile> used = column.FindAll(tile => !tile.gameObject.activeSelf);
            column.RemoveAll(tile => used.Contains(tile));
            column.InsertRange(0, used);
            for (int row = 0; row < column.Count; row++)
            {
                column[row].row = row;
                if (used.Contains(column[row])) column[row].transform.position += Vector3.up * ROWS * Tile.size_y;
                column[row].UpdateData();
            }
        }
    }
}
