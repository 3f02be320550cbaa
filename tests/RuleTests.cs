/*
 * Checks the maze, walk, upgrade and save rules by calling Game directly, with no frames or
 * scenes. Initialize installs a logger that fills this test's log and clears both scene callbacks
 * before loading levels from a string. Walk then steps the player one waypoint per call. Each test
 * has its own save path, so saved scores come only from that test's walks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core;
using Xunit;
using static JobTests;

// The rules that the jobs rest on, through Game alone.
public class RuleTests
{
    private readonly string savePath = Path.Combine(Directory.CreateTempSubdirectory().FullName, "settings.bin");
    private readonly List<string> log = new List<string>();
    private readonly Game game = Game.GetInstance();

    private void Initialize(string levels, string upgrades = "")
    {
        game.RegisterLogger(m => log.Add(m.ToString()));
        // Both callbacks are cleared because the shared Game may still hold ones registered by a
        // booted scene.
        game.RegisterTileChangedCallback(null);
        game.RegisterCollectedTreasureCallback(null);
        game.Initialize(savePath, levels, upgrades);
        game.SetPlayerMovementSpeed(1f);
    }

    // One tile a step.
    private void Walk(int steps = int.MaxValue)
    {
        // Stops early once the game stops running, so Walk() with no count walks to the end of the
        // level.
        for (var step = 0; step < steps && game.Running; step++)
            game.MoveToNextWaypoint();
    }

    [Fact]
    public void TheMazeIsPerfectWithSymmetricExitsAndItsEndsOnTheEdgeColumns()
    {
        Initialize("1 7 4 Single 2 1");
        var size = game.GetSize();
        // Each direction with its step and its opposite direction; Up is y + 1.
        var steps = new[]
        {
            (Direction.Up, 0, 1, Direction.Down), (Direction.Down, 0, -1, Direction.Up),
            (Direction.Left, -1, 0, Direction.Right), (Direction.Right, 1, 0, Direction.Left)
        };
        var exits = 0;
        var reached = new HashSet<ITile> { game.GetTile(0, 0) };
        var queue = new Queue<ITile>(reached);
        while (queue.Count > 0)
        {
            var tile = queue.Dequeue();
            foreach (var (direction, dx, dy, back) in steps.Where(s => tile.GetDirections().HasFlag(s.Item1)))
            {
                var (x, y) = (tile.GetLocation().X + dx, tile.GetLocation().Y + dy);
                // A passage off the grid is allowed only to the left of the Start or to the right
                // of the Finish.
                if (x < 0 || x >= size.X || y < 0 || y >= size.Y)
                {
                    Assert.Equal(direction == Direction.Left ? TileType.Start : TileType.Finish, tile.GetTileType());
                    Assert.Contains(direction, new[] { Direction.Left, Direction.Right });
                    continue;
                }
                exits++;
                // Each passage inside the grid must be matched by the neighbour's opposite
                // passage.
                Assert.True(game.GetTile(x, y).GetDirections().HasFlag(back));
                if (reached.Add(game.GetTile(x, y)))
                    queue.Enqueue(game.GetTile(x, y));
            }
        }
        // Reaching all 28 tiles of the 7 by 4 maze shows it is connected. The 54 inner passages,
        // each counted from both sides, make 27 links, one fewer than the tiles, so there are no
        // loops.
        Assert.Equal(size.X * size.Y, reached.Count);
        Assert.Equal(2 * (size.X * size.Y - 1), exits);
        Assert.True(Tiles.Single(t => t.GetTileType() == TileType.Start).GetDirections().HasFlag(Direction.Left));
        Assert.True(Tiles.Single(t => t.GetTileType() == TileType.Finish).GetDirections().HasFlag(Direction.Right));
        Assert.Equal(2, Tiles.Count(t => t.GetTileType() == TileType.Money));
        Assert.Equal(1, Tiles.Count(t => t.GetTileType() == TileType.Treasure));
    }

    [Fact]
    public void TheWalkClosesTheTilesThatItStepsBackFrom()
    {
        // A walk may go straight to the Finish, so mazes are walked until one steps back.
        var closed = new List<ITile>();
        // At most 20 mazes are tried.
        for (var maze = 0; maze < 20 && closed.Count == 0; maze++)
        {
            Initialize("1 15 10 Continuous 0 0");
            game.Start();
            Walk();
            closed = Tiles.Where(t => t.GetFlags() == TileFlag.Closed || t.GetFlags() == TileFlag.ClosedDeadend).ToList();
        }
        Assert.NotEmpty(closed);
        // A closed tile is a ClosedDeadend exactly when it has one open direction.
        Assert.All(closed, t => Assert.Equal(t.GetDirections().Count() == 1, t.GetFlags() == TileFlag.ClosedDeadend));
        Assert.DoesNotContain(Tiles, t => t.GetFlags() == TileFlag.Hint);
    }

    [Fact]
    public void TheUpgradeIsReadyAgainOnlyAfterItsCooldownAndLeadsTheWalk()
    {
        Initialize("1 15 10 Continuous 0 0", "Hint 6 3");
        game.Start();
        game.ActivateUpgrade();
        Assert.Equal(6, Tiles.Count(t => t.GetFlags() == TileFlag.Hint));
        Walk(2);
        game.ActivateUpgrade();
        // Two steps after use the upgrade is still cooling down; after a third step it works
        // again.
        Assert.Equal("upgrade cooling down", log.Last());
        Walk(1);
        game.ActivateUpgrade();
        Assert.Equal("Hint used", log.Last());

        // Once on the first hinted tile, the walk takes the hinted exits first, up to the Finish.
        while (game.Running)
        {
            var hints = Tiles.Where(t => t.GetFlags() == TileFlag.Hint).ToList();
            // Steps until a hinted tile loses its Hint flag; the remaining hints.Count - 1 steps
            // should then walk every other hint. An empty list passes All, so with no new hints
            // the walk runs to the end.
            while (hints.All(h => h.GetFlags() == TileFlag.Hint) && game.Running)
                Walk(1);
            Walk(hints.Count - 1);
            Assert.All(hints.Where(h => h.GetTileType() != TileType.Finish), h => Assert.Equal(TileFlag.Walked, h.GetFlags()));
            // Asks for new hints for the next round; the outer loop ends once the Finish is
            // reached.
            game.ActivateUpgrade();
        }
    }

    [Fact]
    public void LevelsFollowTheSaveFileAndTheLastIsFollowedByTheFirst()
    {
        const string levels = "1 3 2 Single 0 0\n2 4 3 Single 0 0";
        Initialize(levels);
        game.Start();
        Walk();
        // Loading again after finishing the 3 by 2 level gives the 4 by 3 one.
        Initialize(levels);
        Assert.Equal(new Vector2(4, 3), game.GetSize());
        game.Start();
        Walk();
        // Finishing the second and last level loads the first one again.
        Assert.Equal(new Vector2(3, 2), game.GetSize());
        Initialize(levels);
        Assert.Equal(new Vector2(3, 2), game.GetSize());
        game.Start();
        Walk();
        // Both levels end up with a saved score.
        Assert.Equal(new[] { 1, 2 }, game.GetScores().Select(s => s.GetLevelId()).OrderBy(id => id));
    }
}
