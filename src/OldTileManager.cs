/*
 * Gathers the children of the objects named Tiles and Border into a set, then shifts each gathered
 * object left along x by the given offset on every MoveAllTiles call. The set only grows, and an
 * object added twice is kept once.
 */
using System.Collections.Generic;
using UnityEngine;

public class OldTileManager : MonoBehaviour
{
    private HashSet<GameObject> oldTiles = new HashSet<GameObject>();

    // Keeps every object now under the "Tiles" and "Border" parents: the maze being left.
    public void AddAllCurrentTiles()
    {
        foreach (var parent in new[] { "Tiles", "Border" })
        {
            foreach (Transform child in GameObject.Find(parent).transform)
            {
                oldTiles.Add(child.gameObject);
            }
        }
    }

    public void MoveAllTiles(int offset)
    {
        foreach (var tile in oldTiles)
        {
            var position = tile.transform.position;
            tile.transform.position = new Vector3(position.x - offset, position.y, position.z);
        }
    }
}
