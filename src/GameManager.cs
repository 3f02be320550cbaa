/*
 * Renders the Core maze game in Unity: it builds tile, border, marker and treasure objects from
 * the game's grid, moves a player sprite along the game's waypoints each frame, and shows a timed
 * score screen when play stops. Start registers three callbacks with the Game singleton before
 * starting it, so flag changes, new mazes and collected treasure arrive through UpdateTile,
 * BuildNewMaze and CollectedTreasure. In continuous mode a stopped, unfinished game triggers
 * ContinueLevel, and the resulting BuildNewMaze lays the new grid out offset by the old grid's
 * width and restarts the game. The static Pause flag is shared with the debug overlay.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vector2 = Core.Vector2;

public class GameManager : MonoBehaviour
{
    public GameObject Background;
    /// <summary>
    /// Seconds the timer must reach before the player starts moving; the timer is not reset while
    /// running, so after the delay the player advances one waypoint every frame.
    /// </summary>
    public float CharacterDelay;
    /// <summary>
    /// Used by index: 0 to 4 by open-side count, 5 for start and finish markers, 6 and 7 for the
    /// way signs, 8 for side border pieces and 9 for corner border pieces.
    /// </summary>
    public List<GameObject> TilePrefabs;
    /// <summary>
    /// Element 0 is spawned for Treasure tiles and element 1 for Money tiles.
    /// </summary>
    public List<GameObject> TreasurePrefabs;

    /// <summary>
    /// Static so the debug overlay can flip it through TogglePause; Initialize clears it for each
    /// new scene.
    /// </summary>
    public static bool Pause { get; set; }

    /// <summary>
    /// Uniform scale applied to tiles, borders, markers and the player sprite.
    /// </summary>
    private float scale = 0.1f;
    private GameObject borderParent;
    private List<GameObject> borders;
    private GameObject finish;
    private Game game;
    private float pixelsToUnit;
    private GameObject player;
    /// <summary>
    /// Counts seconds on the score screen; any value above zero also makes OnGUI show the level
    /// score.
    /// </summary>
    private float scoreScreenTimer;
    private GameObject start;
    private GameObject tileParent;
    /// <summary>
    /// Indexed [x, y] by grid cell; its first-dimension length becomes the x offset of the next
    /// maze.
    /// </summary>
    private GameObject[,] tiles;
    private float timer;
    private List<GameObject> treasures;
    /// <summary>
    /// Set when the next level is requested and cleared when BuildNewMaze receives tiles, so the
    /// request goes out once per level.
    /// </summary>
    private bool waitingForNextLevel;

    // Use this for initialization
    void Start()
    {
        Debugging.Log("GameManager started");
        game = Game.GetInstance();
        game.RegisterTileChangedCallback(UpdateTile);
        game.RegisterNewMazeGeneratedCallback(BuildNewMaze);
        game.RegisterCollectedTreasureCallback(CollectedTreasure);
        // Initialize must create the empty tiles array before ArrangeGameObjects reads its bounds.
        Initialize();
        ArrangeGameObjects();
        game.SetPlayerMovementSpeed(0.05f);
        // Debugging reads the speed back from the game, so this must follow
        // SetPlayerMovementSpeed; it also makes the overlay's speed controls appear.
        Debugging.SetPlayerSpeed();
        game.Start();
        // The player object is created only after the game has started and takes its first
        // position from the game.
        ArrangePlayer();
    }

    // Update is called once per frame
    private void Update()
    {
        if (!Pause)
        {
            if (game.Running)
            {
                // Once the delay has passed, or as soon as the game is finished, each frame moves
                // the player one waypoint and snaps the sprite to the new location.
                if (timer >= CharacterDelay || game.Finished)
                {
                    game.MoveToNextWaypoint();
                    var location = game.GetPlayerLocation();
                    player.transform.position = new Vector3((float)location.X, (float)location.Y);
                }
                else
                {
                    timer += Time.deltaTime;
                }
            }
            else if (game.Finished || game.Mode != GameMode.Continuous)
            {
                Debugging.ShowScores();
                scoreScreenTimer += Time.deltaTime;
                if (scoreScreenTimer >= 5f)
                {
                    Debugging.Log("returning to menu");
                    Application.LoadLevel(1);
                }

            }
            else if (!waitingForNextLevel) 
            {
                Debugging.Log("generating next level");
                
                waitingForNextLevel = true;
                game.ContinueLevel(15, 10);
            }
        }
    }

    void OnGUI()
    {
        GUI.BeginGroup(new Rect(0, 0, Screen.width, Screen.height));

        // Shown only after Update has started counting the score screen.
        if (scoreScreenTimer > 0) 
        {
            // Centres the 100 by 25 label by subtracting half its size from the screen centre.
            GUI.Label(new Rect(Screen.width / 2 - 50, Screen.height / 2 - 12.5f, 100f, 25f), "Score: " + game.GetCurrentLevelScore());
        }

        // Drawn on every GUI pass, whatever the pause or game state.
        if (GUI.Button(new Rect(100, 100, 50, 50), "Cooldown")) 
        {
            game.ActivateUpgrade();
        }

        GUI.EndGroup();
    }

    void OnDestroy()
    {
        // Scene objects are destroyed first, then the treasure and tile callbacks are cleared by
        // registering null.
        Reset();
        game.RegisterCollectedTreasureCallback(null);
        game.RegisterTileChangedCallback(null);
    }

    /// <summary>
    /// Destroys the tile, treasure, player, start and finish objects and empties the collections,
    /// leaving a zero timer.
    /// </summary>
    private void Reset() 
    {
        
            foreach (var tile in tiles)
            {
                Destroy(tile);
            }
        
        // A 0 by 0 array makes GetUpperBound(0) return -1, so the next layout's x offset is -1 + 1
        // = 0.
        tiles = new GameObject[0, 0];
        foreach (var treasure in treasures)
        {
            Destroy(treasure);
        }
        treasures = new List<GameObject>();
        Destroy(player);
        Destroy(start);
        Destroy(finish);
        timer = 0f;
    }

    public static void TogglePause()
    {
        Pause = !Pause;
    }

    private void Initialize()
    {
        Debugging.Log("initializing");
        var size = game.GetSize();
        treasures = new List<GameObject>();
        tiles = new GameObject[0, 0];

        // The camera is centred on the grid, so a width of 15 gives 7.5 - 0.5 = 7.
        Camera.main.transform.position = new Vector3(size.X / 2f - 0.5f, size.Y / 2f - 0.5f, -1f);
        var pos = Camera.main.transform.position;
        // The background is placed at z 1, behind the tiles at z 0, while the camera stays at z
        // -1.
        pos.z = 1f;

        var background = Instantiate(Background, pos, Quaternion.identity) as GameObject;
        background.name = "Background";
        background.transform.Rotate(Vector3.right, -90f);
        background.transform.localScale = new Vector3(4f, 4f, 4f);

        // An orthographic size of 5.25 is half the visible height, so 10.5 units are shown
        // vertically.
        Camera.main.orthographicSize = 5.25f;
        tileParent = new GameObject();
        tileParent.name = "Tiles";

        borderParent = new GameObject();
        borderParent.name = "Border";
        borders = new List<GameObject>();

        // Pause is static and would otherwise keep its value from an earlier scene; the other two
        // restore the fresh-level state.
        Pause = false;
        scoreScreenTimer = 0f;
        waitingForNextLevel = false;
    }

    /// <summary>
    /// Creates one tile object per cell of the game's current size and then replaces the tiles
    /// array, shifting every cell right by the previous array's width.
    /// </summary>
    private void ArrangeGameObjects(IEnumerable<ITile> tiles = null)
    {
        var size = game.GetSize();

        // Old width: -1 + 1 = 0 for the empty first array, 14 + 1 = 15 after a 15-wide grid.
        var offsetX = this.tiles.GetUpperBound(0) + 1;

        Debug.Log(size);
        GameObject[,] newTiles = new GameObject[size.X, size.Y];
        for (var x = 0; x < size.X; x++)
        {
            for (var y = 0; y < size.Y; y++)
            {
                    newTiles[x, y] = SpawnTile(x, y, size, offsetX);
            }
        }

        // The previous array's objects stay in the scene; only the reference moves to the new
        // grid.
        this.tiles = newTiles;
    }

    /// <summary>
    /// Picks a prefab by open sides, hides its three overlay children, adds a marker pair or a
    /// treasure for special tiles, adds border pieces for edge cells and finally rotates the tile
    /// to match its openings.
    /// </summary>
    private GameObject SpawnTile(int x, int y, Vector2 size, int offsetX)
    {
        var tile = game.GetTile(x, y);

        var directions = tile.GetDirections();
        var rot = GetRotation(directions);

        var tileObj = InstantiateTileObject(directions, tile.GetFlags());

        tileObj.name = tile.GetDirections().ToString();
        tileObj.transform.parent = tileParent.transform;
        tileObj.transform.position = new Vector3(x + offsetX, y, 0f);
        tileObj.transform.localScale = new Vector3(scale, scale, scale);
        // Every tile prefab needs children named marked, walked and hint, because FindChild would
        // otherwise return null here and in UpdateTile.
        tileObj.transform.FindChild("marked").gameObject.SetActive(false);
        tileObj.transform.FindChild("walked").gameObject.SetActive(false);
        tileObj.transform.FindChild("hint").gameObject.SetActive(false);
        switch (tile.GetTileType())
        {
            case TileType.Start:
                Debugging.Log("s " + tile.GetLocation());
                // The start marker and sign are created only while no wayStart object exists;
                // CleanupLevel removes only the finish sign, so one start sign is kept across
                // continued levels.
                if (GameObject.Find("wayStart") == null)
                {
                    // Marker one cell left of the start tile; the sign goes 2.5 left and 1.2 up.
                    var startMarker = Instantiate(TilePrefabs[5], new Vector3(x - 1, y), Quaternion.identity) as GameObject;
                    startMarker.name = tile.GetTileType().ToString();
                    startMarker.transform.Rotate(Vector3.up, 180f);
                    startMarker.transform.Rotate(Vector3.right, 90f);
                    startMarker.transform.localScale = new Vector3(scale, scale, scale);
                    start = startMarker;

                    var wayMarker = Instantiate(TilePrefabs[6],new Vector3(x - 2.5f, y + 1.2f), Quaternion.identity) as GameObject;
                    wayMarker.name = "wayStart";
                    wayMarker.transform.Rotate(Vector3.up, 180f);
                    wayMarker.transform.Rotate(Vector3.right, 90f);
                    wayMarker.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                }
                break;
            case TileType.Finish:
                {
                    Debugging.Log("f " + tile.GetLocation());
                    // Finish marker one cell right of the finish tile; its sign goes 2.5 right and
                    // 1.2 down.
                    var finishMarker = Instantiate(TilePrefabs[5], new Vector3(x + 1, y), Quaternion.identity) as GameObject;
                    finishMarker.name = tile.GetTileType().ToString();
                    finishMarker.transform.Rotate(Vector3.right, 270f);
                    finishMarker.transform.localScale = new Vector3(scale, scale, scale);
                    finish = finishMarker;

                    var wayMarker = Instantiate(TilePrefabs[7],new Vector3(x + 2.5f, y - 1.2f), Quaternion.identity) as GameObject;
                    wayMarker.name = "wayFinish";
                    wayMarker.transform.Rotate(Vector3.right, 270f);
                    wayMarker.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                }
                break;
            case TileType.Treasure:
            case TileType.Money:
                // Treasures are placed at whole grid coordinates, which CollectedTreasure relies
                // on when it matches them by exact x and y.
                var treasure = Instantiate(TreasurePrefabs[tile.GetTileType() == TileType.Treasure ? 0 : 1], new Vector3(x, y), Quaternion.identity) as GameObject;
                treasures.Add(treasure);
                break;
        }

        // Border pieces depend only on cell position and tile type, not on the tile's openings.
        InstantiateBorder(x, y, size, tile.GetTileType(), offsetX);

        tileObj.transform.Rotate(Vector3.up, rot);
        return tileObj;
    }

    /// <summary>
    /// Starts a fresh border list and destroys the finish marker and its sign, keeping the start
    /// sign for the next layout.
    /// </summary>
    private void CleanupLevel()
    {
        borders = new List<GameObject>();
        Destroy(GameObject.Find("wayFinish"));
        Destroy(finish);
    }

    /// <summary>
    /// The player is a bare sprite object; z -0.05 places it between the tiles at z 0 and the
    /// camera at z -1.
    /// </summary>
    private void ArrangePlayer()
    {
        Debugging.Log("spawning player");
        player = new GameObject("Player");
        player.transform.position = new Vector3((float)game.GetPlayerLocation().X, (float)game.GetPlayerLocation().Y, -0.05f);
        player.transform.localScale = new Vector3(scale, scale, scale);

        var renderer = player.AddComponent<SpriteRenderer>();
        // Resources.Load returns null when no sprite named char_front exists, leaving the renderer
        // without a sprite.
        renderer.sprite = Resources.Load<Sprite>("char_front");
    }

    /// <summary>
    /// Maps the open sides to a Y-axis rotation in degrees, testing three-sided patterns first,
    /// then pairs, then single sides. Because of that order a tile open on all four sides matches
    /// the first test and gets 90, and one with no openings keeps 0. Example: Up and Right fail
    /// every three-sided test and the Right-Left and Up-Left checks, then match Up-Right and give
    /// -90.
    /// </summary>
    private int GetRotation(Direction directions)
    {
        var rot = 0;

        if (directions.HasFlag(Direction.Down) && directions.HasFlag(Direction.Left) && directions.HasFlag(Direction.Right))
        {
            rot = 90;
        }
        else if (directions.HasFlag(Direction.Up) && directions.HasFlag(Direction.Left) && directions.HasFlag(Direction.Right))
        {
            rot = -90;
        }
        else if (directions.HasFlag(Direction.Up) && directions.HasFlag(Direction.Down) && directions.HasFlag(Direction.Left))
        {
            rot = 180;
        }
        else if (directions.HasFlag(Direction.Up) && directions.HasFlag(Direction.Down) && directions.HasFlag(Direction.Right))
        {
            rot = 0;
        }
        else if (directions.HasFlag(Direction.Right) && directions.HasFlag(Direction.Left))
        {
            rot = 90;
        }
        else if (directions.HasFlag(Direction.Up) && directions.HasFlag(Direction.Left))
        {
            rot = 180;
        }
        else if (directions.HasFlag(Direction.Up) && directions.HasFlag(Direction.Right))
        {
            rot = -90;
        }
        else if (directions.HasFlag(Direction.Down) && directions.HasFlag(Direction.Left))
        {
            rot = 90;
        }
        else if (directions.HasFlag(Direction.Down) && directions.HasFlag(Direction.Right))
        {
            rot = 0;
        }
        else if (directions.HasFlag(Direction.Up))
        {
            rot = 180;
        }
        else if (directions.HasFlag(Direction.Down))
        {
            rot = 0;
        }
        else if (directions.HasFlag(Direction.Right))
        {
            rot = -90;
        }
        else if (directions.HasFlag(Direction.Left))
        {
            rot = 90;
        }
        return rot;
    }

    /// <summary>
    /// Uses the result of Count as the prefab index, e.g. 3 selects TilePrefabs[3]; when Count is 2
    /// and Opposites is false the index becomes 0 instead of 2.
    /// </summary>
    private GameObject InstantiateTileObject(Direction directions, TileFlag flags)
    {
        var i = directions.Count();
        if (i == 2 && !directions.Opposites())
        {
            i = 0;
        }
        return Instantiate(TilePrefabs[i]) as GameObject;
    }

    /// <summary>
    /// Adds up to three border pieces for an edge cell: a corner piece for the four corner cells, a
    /// side piece beside column 0 or the last column unless the tile is start or finish, and a side
    /// piece below row 0 or above the last row. Example: a plain tile at (0, 0) gets a corner, a
    /// left piece and a bottom piece.
    /// </summary>
    private void InstantiateBorder(int x, int y, Vector2 size, TileType type, int offsetX)
    {
        GameObject border = null;

        if (x == 0 && y == 0)
        {
            border = Instantiate(TilePrefabs[9], new Vector3(x - 1 + offsetX, y - 1), Quaternion.identity) as GameObject;
            border.transform.Rotate(Vector3.up, 90f);
            border.transform.Rotate(Vector3.back, 90f);
        }
        else if (x == 0 && y == size.Y - 1)
        {
            border = Instantiate(TilePrefabs[9], new Vector3(x - 1 + offsetX, y + 1), Quaternion.identity) as GameObject;
            border.transform.Rotate(Vector3.up, 180f);
            border.transform.Rotate(Vector3.right, 90f);
        }
        else if (x == size.X - 1 && y == 0)
        {
            border = Instantiate(TilePrefabs[9], new Vector3(x + 1 + offsetX, y - 1), Quaternion.identity) as GameObject;
            border.transform.Rotate(Vector3.right, -90f);
        }
        else if (x == size.X - 1 && y == size.Y - 1)
        {
            border = Instantiate(TilePrefabs[9], new Vector3(x + 1 + offsetX, y + 1), Quaternion.identity) as GameObject;
            border.transform.Rotate(Vector3.right, -90f);
            border.transform.Rotate(Vector3.up, -90f);
        }

        if (border != null)
        {
            border.transform.parent = borderParent.transform;
            border.transform.localScale = new Vector3(scale, scale, scale);
            borders.Add(border);
        }

        border = null;
        // Start and finish cells get no left or right piece, leaving those spots to their markers
        // at x - 1 and x + 1.
        if (type != TileType.Finish && type != TileType.Start)
        {
            if (x == 0)
            {
                border = Instantiate(TilePrefabs[8], new Vector3(x - 1 + offsetX, y), Quaternion.identity) as GameObject;
                border.transform.Rotate(Vector3.up, 90f);
                border.transform.Rotate(Vector3.back, 90f);
            }
            else if (x == size.X - 1)
            {
                border = Instantiate(TilePrefabs[8], new Vector3(x + 1 + offsetX, y), Quaternion.identity) as GameObject;
                border.transform.Rotate(Vector3.up, -90f);
                border.transform.Rotate(Vector3.back, -90f);
            }
        }

        if (border != null)
        {
            border.transform.parent = borderParent.transform;
            border.transform.localScale = new Vector3(scale, scale, scale);
            borders.Add(border);
        }

        // This check is independent of the one above, so a tile on the top or bottom row gets an
        // extra edge piece.
        border = null;
        if (y == 0)
        {
            border = Instantiate(TilePrefabs[8], new Vector3(x + offsetX, y - 1), Quaternion.identity) as GameObject;
            border.transform.Rotate(Vector3.right, -90f);
        }
        else if (y == size.Y - 1)
        {
            border = Instantiate(TilePrefabs[8], new Vector3(x + offsetX, y + 1), Quaternion.identity) as GameObject;
            border.transform.Rotate(Vector3.right, -90f);
            border.transform.Rotate(Vector3.up, 180f);
        }
        if (border != null)
        {
            border.transform.parent = borderParent.transform;
            border.transform.localScale = new Vector3(scale, scale, scale);
            borders.Add(border);
        }
    }

    /// <summary>
    /// A null tile list is ignored. Otherwise it clears the wait flag, hands the current tiles to
    /// OldTileManager, removes the finish marker, lays out the new grid offset by the old width,
    /// recentres the camera and starts the game again.
    /// </summary>
    private void BuildNewMaze(IEnumerable<ITile> tiles)
    {
        if (tiles != null)
        {
            waitingForNextLevel = false;
            // Needs an object named GameManager with an OldTileManager component; if either is
            // missing this line throws.
            var oldTileManager = GameObject.Find("GameManager").GetComponent<OldTileManager>();
            oldTileManager.AddAllCurrentTiles();
            // Reads the old width, so it has to run before ArrangeGameObjects replaces this.tiles.
            oldTileManager.MoveAllTiles(this.tiles.GetUpperBound(0) + 1);
            CleanupLevel();
            ArrangeGameObjects(tiles);
            // One unit further right than in Initialize: for width 15 the camera x is 7.5 + 0.5 =
            // 8.
            Camera.main.transform.position = new Vector3(game.GetSize().X / 2f + 0.5f, game.GetSize().Y / 2f - 0.5f,
                -1f);
            // Zeroing the timer makes the player wait CharacterDelay again before moving in the
            // new maze.
            timer = 0f;
            game.Start();
        }
    }

    private void CollectedTreasure(Vector2 location, TreasureType type)
    {
        // Exact float equality works here because SpawnTile placed each treasure at whole grid
        // coordinates.
        var treasure = treasures.FirstOrDefault(t => t.transform.position.x == location.X && t.transform.position.y == location.Y);
        treasures.Remove(treasure);
        Destroy(treasure);
    }

    /// <summary>
    /// Shows at most one of the tile's marked, walked and hint children according to its flags. The
    /// switch compares the whole flag value, so a combination of flags or an unlisted value leaves
    /// the children as they were. ClosedDeadend shows marked, while None and Closed hide all three.
    /// </summary>
    private void UpdateTile(ITile tile)
    {
        var location = tile.GetLocation();
        var tileObj = tiles[location.X, location.Y];

        switch (tile.GetFlags())
        {
            case TileFlag.None:
                tileObj.transform.FindChild("marked").gameObject.SetActive(false);
                tileObj.transform.FindChild("walked").gameObject.SetActive(false);
                tileObj.transform.FindChild("hint").gameObject.SetActive(false);
                break;

            case TileFlag.ClosedDeadend:
                tileObj.transform.FindChild("marked").gameObject.SetActive(true);
                tileObj.transform.FindChild("walked").gameObject.SetActive(false);
                tileObj.transform.FindChild("hint").gameObject.SetActive(false);
                break;

            case TileFlag.Closed:
                tileObj.transform.FindChild("marked").gameObject.SetActive(false);
                tileObj.transform.FindChild("walked").gameObject.SetActive(false);
                tileObj.transform.FindChild("hint").gameObject.SetActive(false);
                break;

            case TileFlag.Hint:
                tileObj.transform.FindChild("marked").gameObject.SetActive(false);
                tileObj.transform.FindChild("walked").gameObject.SetActive(false);
                tileObj.transform.FindChild("hint").gameObject.SetActive(true);
                break;

            case TileFlag.Walked:
                tileObj.transform.FindChild("marked").gameObject.SetActive(false);
                tileObj.transform.FindChild("walked").gameObject.SetActive(true);
                tileObj.transform.FindChild("hint").gameObject.SetActive(false);
                break;
        }
    }
}
