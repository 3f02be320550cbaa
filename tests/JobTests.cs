/*
 * Runs the whole program frame by frame through Program.Boot and Engine.RunFrame, then checks
 * scene objects against the Game singleton's tiles, flags, scores and GUI output. Each test gets
 * its own temporary folder, and Boot can seed it with a save file before the program reads it.
 * Test parallelization is off for the assembly, so tests that share the one Game instance run one
 * after another. Every wait is bounded by a frame budget, so a stuck scene fails the test instead
 * of hanging it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using UnityEngine;
using Xunit;
using Vector2 = Core.Vector2;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job, through the scenes that the start builds.
public class JobTests
{
    /// <summary>
    /// A new temporary folder for each test; xUnit makes one class instance per test, so save files
    /// never carry over between tests.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly Game game = Game.GetInstance();

    // Every tile of the game's current maze.
    internal static List<ITile> Tiles => Enumerable.Range(0, Game.GetInstance().GetSize().X)
        .SelectMany(x => Enumerable.Range(0, Game.GetInstance().GetSize().Y).Select(y => Game.GetInstance().GetTile(x, y))).ToList();

    /// <summary>
    /// Children of the Tiles object; the tests read each tile object's maze coordinates from its
    /// position x and y.
    /// </summary>
    private static List<Transform> TileObjects => GameObject.Find("Tiles").transform.Cast<Transform>().ToList();

    // Boots with a save file that holds a score for each of these levels, and runs until the player stands.
    private void Boot(params int[] savedLevels)
    {
        // The save holds a count, then an id and a score of 0 for each level; Boot(1, 2) writes
        // the 32-bit integers 2, 1, 0, 2, 0.
        using (var writer = new BinaryWriter(File.Create(Path.Combine(folder, "settings.bin"))))
        {
            writer.Write(savedLevels.Length);
            foreach (var id in savedLevels)
            {
                writer.Write(id);
                writer.Write(0);
            }
        }
        Program.Boot(folder);
        // Frames run until a Player object exists, so callers start with the maze built and the
        // walk under way.
        RunUntil(() => GameObject.Find("Player") != null);
    }

    /// <summary>
    /// Done is checked before each frame, so at most the given number of frames run; if done is
    /// still false when the budget is spent, the test fails.
    /// </summary>
    private static void RunUntil(Func<bool> done, int frames = 20000)
    {
        for (var frame = 0; !done(); frame++)
        {
            Assert.True(frame < frames, "ran out of frames");
            Engine.RunFrame();
        }
    }

    /// <summary>
    /// The click is followed by exactly one frame, which the callers' assertions count on.
    /// </summary>
    private static void Click(string text)
    {
        GUI.Click(text);
        Engine.RunFrame();
    }

    [Fact]
    public void BootLoadsTheTileSpritesAndTheGameScene()
    {
        Program.Boot(folder);
        // One frame after Boot the Initializer object is gone and the GameManager and Data objects
        // exist; this test does not wait for the Player.
        Engine.RunFrame();
        var data = GameObject.Find("Data").GetComponent<Data>();
        // Sprites are keyed 0 to 5, and key 1 maps to a deadend sprite in each of the three sets.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, data.FloorSprites.Keys.OrderBy(k => k));
        Assert.Equal("deadend_0marked", data.MarkedSprites[1].name);
        Assert.Equal("deadend_1current", data.CurrentSprites[1].name);
        Assert.Equal("deadend_3floor", data.FloorSprites[1].name);
        Assert.Equal(new Vector2(15, 10), game.GetSize());
        Assert.Null(GameObject.Find("Initializer"));
        Assert.NotNull(GameObject.Find("GameManager"));
    }

    [Fact]
    public void ALevelIsWalkedScoredSavedAndLoadedAgain()
    {
        Boot();
        // Expected y rotation for some direction sets; tiles whose set is not listed are not
        // checked for rotation.
        var rotations = new Dictionary<Direction, float>
        {
            [Direction.Left | Direction.Right] = 90f, [Direction.Up | Direction.Right] = -90f,
            [Direction.Down | Direction.Left | Direction.Right] = 90f, [Direction.Up] = 180f
        };
        // 15 by 10 tiles give 150 objects, each named after the ToString of its open directions.
        Assert.Equal(150, TileObjects.Count);
        foreach (var tileObject in TileObjects)
        {
            var directions = game.GetTile((int)tileObject.position.x, (int)tileObject.position.y).GetDirections();
            Assert.Equal(directions.ToString(), tileObject.gameObject.name);
            if (rotations.TryGetValue(directions, out var rotation))
                Assert.Equal(rotation, tileObject.eulerAngles.y);
        }

        // The walk cannot reach the Finish in 300 frames; the overlays show it so far.
        for (var frame = 0; frame < 300; frame++)
            Engine.RunFrame();
        Assert.Contains(Tiles, t => t.GetFlags() == TileFlag.Walked);
        foreach (var tileObject in TileObjects)
        {
            var flags = game.GetTile((int)tileObject.position.x, (int)tileObject.position.y).GetFlags();
            // The walked and marked overlays must be active exactly when the tile's flags equal
            // Walked or ClosedDeadend.
            Assert.Equal(flags == TileFlag.Walked, tileObject.FindChild("walked").gameObject.active);
            Assert.Equal(flags == TileFlag.ClosedDeadend, tileObject.FindChild("marked").gameObject.active);
        }

        var finish = Tiles.Single(t => t.GetTileType() == TileType.Finish).GetLocation();
        game.SetPlayerMovementSpeed(1f);
        RunUntil(() => !game.Running);
        // When Running turns false, the player stands on the Finish tile's coordinates.
        Assert.Equal(new Vector3(finish.X, finish.Y), GameObject.Find("Player").transform.position);
        // One more frame draws the score label.
        Engine.RunFrame();
        var score = game.GetCurrentLevelScore();
        Assert.Contains("label: Score: " + score, GUI.Drawn);

        var manager = GameObject.Find("GameManager");
        // The next level shows up as a new GameManager object, which must appear within 301
        // frames.
        RunUntil(() => GameObject.Find("GameManager") != manager, 301);

        // Reading the save file again shows the score stored under level 1; the maze loaded this
        // way holds 5 money tiles.
        game.Initialize(Path.Combine(folder, "settings.bin"), Resources.Load<TextAsset>("levelOverview").text, "");
        Assert.Equal(score, game.GetScores().Single(s => s.GetLevelId() == 1).GetTotalScore());
        Assert.Equal(5, Tiles.Count(t => t.GetTileType() == TileType.Money));
    }

    [Fact]
    public void AContinuousLevelPlacesTheNextMazeToTheRight()
    {
        Boot(1, 2);
        var finishRow = Tiles.Single(t => t.GetTileType() == TileType.Finish).GetLocation().Y;
        game.SetPlayerMovementSpeed(1f);
        // Finishing a continuous level adds a second maze instead of replacing the first: 300
        // objects, 150 at x 15 to 29 and 150 at x -15 to -1.
        RunUntil(() => TileObjects.Count == 300);
        Assert.Equal(150, TileObjects.Count(t => t.position.x >= 15 && t.position.x < 30));
        Assert.Equal(150, TileObjects.Count(t => t.position.x >= -15 && t.position.x < 0));
        Assert.Equal(new Vector2(15, 10), game.GetSize());
        // The new maze's Start row equals the old Finish row, so the way through lines up.
        Assert.Equal(finishRow, Tiles.Single(t => t.GetTileType() == TileType.Start).GetLocation().Y);
        Assert.True(game.Running);
    }

    [Fact]
    public void WalkingOntoATreasureRemovesItAndScores()
    {
        Boot(1, 2);
        game.SetPlayerMovementSpeed(1f);
        // Treasure and money objects are found by their instantiated names.
        List<GameObject> Treasures() => Engine.Objects.Where(o => o.name == "treasure(Clone)" || o.name == "money(Clone)").ToList();
        Assert.Equal(6, Treasures().Count);
        var before = Treasures();
        var score = 0;
        // Each frame keeps the treasure list and score seen before it; when the count drops,
        // before and score still hold the values from just before the pickup.
        RunUntil(() =>
        {
            if (Treasures().Count < before.Count)
                return true;
            before = Treasures();
            score = game.GetCurrentLevelScore();
            return false;
        }, 5000);
        var collected = before.Except(Treasures()).Single();
        // Money adds 1 and a treasure adds 10, so a score of 4 becomes 14 after a treasure.
        Assert.Equal(collected.name == "money(Clone)" ? 1 : 10, game.GetCurrentLevelScore() - score);
        var tile = game.GetTile((int)collected.transform.position.x, (int)collected.transform.position.y);
        Assert.Equal(TileType.Normal, tile.GetTileType());
    }

    [Fact]
    public void CooldownHintsTheShortestWayOnce()
    {
        Boot();
        Click("Cooldown");
        var hints = Tiles.Where(t => t.GetFlags() == TileFlag.Hint).ToList();
        // One Cooldown click flags 5 hint tiles and shows each one's hint overlay; a second click
        // leaves the same hints.
        Assert.Equal(5, hints.Count);
        Assert.All(hints, h => Assert.True(TileObjects.Single(o => o.position.x == h.GetLocation().X && o.position.y == h.GetLocation().Y).FindChild("hint").gameObject.active));
        Click("Cooldown");
        Assert.Equal(hints, Tiles.Where(t => t.GetFlags() == TileFlag.Hint));

        // The way that Solve takes passes over every hinted tile.
        Click("Solve");
        RunUntil(() => !game.Running);
        Assert.All(hints, h => Assert.Equal(TileFlag.Walked, h.GetFlags()));
    }

    [Fact]
    public void PauseSliderAndSolveDriveThePlayer()
    {
        Boot();
        // Waits up to 100 frames for the player to leave its starting point: X above 0 or Y
        // between whole numbers.
        RunUntil(() => game.GetPlayerLocation().X > 0 || game.GetPlayerLocation().Y % 1 != 0, 100);
        Click("Pause");
        var paused = game.GetPlayerLocation();
        Click("Resume");
        // The frame run by the Resume click leaves the player where it paused; only the frame
        // after it moves the player.
        Assert.Equal(paused, game.GetPlayerLocation());
        Engine.RunFrame();
        Assert.NotEqual(paused, game.GetPlayerLocation());

        // The slider value becomes the movement speed after one frame.
        GUI.Slide(0.2f);
        Engine.RunFrame();
        Assert.Equal(0.2f, game.GetPlayerMovementSpeed());

        // The list is taken before Solve and counted again afterwards, so the check shows that
        // Solve closes no further tiles.
        var tiles = Tiles;
        var closed = tiles.Count(t => t.GetFlags() == TileFlag.Closed || t.GetFlags() == TileFlag.ClosedDeadend);
        Click("Solve");
        RunUntil(() => !game.Running);
        Assert.True(game.Finished);
        Assert.Equal(closed, tiles.Count(t => t.GetFlags() == TileFlag.Closed || t.GetFlags() == TileFlag.ClosedDeadend));
    }

    [Fact]
    public void TheOverlayShowsTheLast14LinesAndTheScores()
    {
        Boot();
        // Thirteen numbered lines plus a repeated one make 14; with the extra repeated line logged
        // first, 15 lines are logged and the oldest drops out.
        var lines = Enumerable.Range(0, 13).Select(i => "line " + i).Append("repeated").ToList();
        Debugging.Log("repeated");
        lines.ForEach(Debugging.Log);
        Engine.RunFrame();
        // The lines are joined with newlines and the label ends with one.
        Assert.Contains("label: " + string.Join("\n", lines) + "\n", GUI.Drawn);

        Click("Solve");
        RunUntil(() => !game.Running);
        Engine.RunFrame();
        // After the level ends, the overlay shows the level id 1 with its score.
        Assert.Contains("label: 1 - " + game.GetCurrentLevelScore(), GUI.Drawn);
    }
}
