/*
 * Runs a maze game from one lazily created shared instance. Initialize parses the level and
 * upgrade tables, loads saved scores and builds the maze of the first level without a score. Start
 * places the player on the Start tile. Each MoveToNextWaypoint call moves the player by speed
 * toward a target tile, and each arrival picks the next target by depth-first walking. Arrival
 * collects money and treasure and counts toward upgrades; at the Finish it scores, saves and
 * prepares the next level. The host hears of changes only through the registered callbacks, and
 * all tile state lives in the grid that MakeMaze replaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Core
{
    public class Game
    {
        private static Game instance;

        // Each direction's step, and the exit that answers it on the tile there.
        private static readonly (Direction direction, int dx, int dy, Direction back)[] steps =
        {
            (Direction.Up, 0, 1, Direction.Down),
            (Direction.Down, 0, -1, Direction.Up),
            (Direction.Left, -1, 0, Direction.Right),
            (Direction.Right, 1, 0, Direction.Left)
        };

        /// <summary>
        /// Each callback is optional and holds only the last one registered; while it is null the
        /// event is dropped.
        /// </summary>
        private Action<object> logger;
        private Action<ITile> tileChanged;
        private Action<IEnumerable<ITile>> newMazeGenerated;
        private Action<Vector2, TreasureType> collectedTreasure;

        private string saveGamePath;
        private List<Level> levels;
        private List<Upgrade> upgrades;
        private List<Score> scores;
        /// <summary>
        /// The level being played; newLevel tells the next Start to reset points and Mode for it.
        /// </summary>
        private Level level;
        private bool newLevel;
        /// <summary>
        /// Score of the current level: 1 per money, 10 per treasure, plus one per tile never
        /// entered when the Finish is reached.
        /// </summary>
        private int points;

        /// <summary>
        /// Indexed [x, y], with x growing to the right and y growing upward, since Up adds 1 to y.
        /// </summary>
        private Tile[,] tiles;
        private Tile start;
        private Tile finish;
        /// <summary>
        /// Seed of the last maze's Random, drawn from an unseeded Random for every maze.
        /// </summary>
        private int seed;
        /// <summary>
        /// Tiles arrived at since Start: hints skip them, and the tiles not in it score at the end.
        /// </summary>
        private HashSet<Tile> entered;
        /// <summary>
        /// The depth-first path, made of the tiles left through an unentered exit; it is popped to
        /// step back.
        /// </summary>
        private Stack<Tile> way;
        private Tile current;
        private Tile target;
        /// <summary>
        /// Position in tile units; it equals a tile's location right after arriving there.
        /// </summary>
        private double playerX;
        private double playerY;
        /// <summary>
        /// Distance per MoveToNextWaypoint call in tiles; it stays 0 until set, and then the player
        /// never leaves a tile.
        /// </summary>
        private float speed;

        /// <summary>
        /// Copied from the level only on the first Start after PrepareLevel, so it stays fixed
        /// while ContinueLevel adds mazes.
        /// </summary>
        public GameMode Mode { get; private set; }
        public bool Running { get; private set; }
        /// <summary>
        /// Set by Solve; from then on walking follows the shortest way, and a Continuous level can
        /// end.
        /// </summary>
        public bool Finished { get; private set; }

        public static Game GetInstance()
        {
            return instance ?? (instance = new Game());
        }

        /// <summary>
        /// Must run first, since the levels, upgrades and tiles are built here; a malformed line
        /// throws while parsing.
        /// </summary>
        public void Initialize(string saveGamePath, string levelOverview, string upgradeOverview)
        {
            this.saveGamePath = saveGamePath;
            // Enum.Parse needs the exact mode name, e.g. "2 8 6 Continuous 4 1".
            levels = Lines(levelOverview).Select(f => new Level
            {
                Id = int.Parse(f[0]), Width = int.Parse(f[1]), Height = int.Parse(f[2]),
                Mode = Enum.Parse<GameMode>(f[3]), Money = int.Parse(f[4]), Treasures = int.Parse(f[5])
            }).ToList();
            // An upgrade is ready from the start.
            upgrades = Lines(upgradeOverview).Select(f => new Upgrade
            {
                Name = f[0], Length = int.Parse(f[1]), Cooldown = int.Parse(f[2]), Walked = int.Parse(f[2])
            }).ToList();
            scores = new List<Score>();
            // Format: an int count, then a level id and a total score per entry, as EndMaze writes
            // it; a missing file means no scores.
            if (File.Exists(saveGamePath))
            {
                using (var reader = new BinaryReader(File.OpenRead(saveGamePath)))
                    for (var count = reader.ReadInt32(); count > 0; count--)
                        scores.Add(new Score(reader.ReadInt32(), reader.ReadInt32()));
            }
            // This is the first level in table order with no saved score; when all are scored,
            // FindIndex gives -1 and play starts at index 0.
            var unplayed = levels.FindIndex(l => scores.All(s => s.GetLevelId() != l.Id));
            PrepareLevel(Math.Max(unplayed, 0));
        }

        public void RegisterLogger(Action<object> logger)
        {
            this.logger = logger;
        }

        public void RegisterTileChangedCallback(Action<ITile> callback)
        {
            tileChanged = callback;
        }

        public void RegisterNewMazeGeneratedCallback(Action<IEnumerable<ITile>> callback)
        {
            newMazeGenerated = callback;
        }

        public void RegisterCollectedTreasureCallback(Action<Vector2, TreasureType> callback)
        {
            collectedTreasure = callback;
        }

        public Vector2 GetSize()
        {
            return new Vector2(tiles.GetLength(0), tiles.GetLength(1));
        }

        public ITile GetTile(int x, int y)
        {
            return tiles[x, y];
        }

        public int GetSeed()
        {
            return seed;
        }

        public IEnumerable<Score> GetScores()
        {
            return scores;
        }

        public int GetCurrentLevelScore()
        {
            return points;
        }

        public void SetPlayerMovementSpeed(float speed)
        {
            this.speed = speed;
        }

        public float GetPlayerMovementSpeed()
        {
            return speed;
        }

        public (double X, double Y) GetPlayerLocation()
        {
            return (playerX, playerY);
        }

        /// <summary>
        /// Starts or restarts the walk through the current maze; points and Mode reset only once
        /// per prepared level, so a Continuous level keeps its points over later mazes.
        /// </summary>
        public void Start()
        {
            if (newLevel)
            {
                newLevel = false;
                points = 0;
                Mode = level.Mode;
            }
            Running = true;
            Finished = false;
            // These are made fresh before Arrive, which adds the Start tile to entered.
            entered = new HashSet<Tile>();
            way = new Stack<Tile>();
            Arrive(start);
        }

        /// <summary>
        /// Steps straight toward the target's centre; once the target is no farther than speed, it
        /// snaps onto it and Arrive picks the next target. Example: from x 2 toward 3 with speed
        /// 0.4 gives 2.4, then 2.8, then 3 (0.2 ≤ 0.4). It needs Start first, or target is null.
        /// </summary>
        public void MoveToNextWaypoint()
        {
            var dx = target.GetLocation().X - playerX;
            var dy = target.GetLocation().Y - playerY;
            var distance = Math.Sqrt(dx * dx + dy * dy);
            if (distance > speed)
            {
                playerX += dx / distance * speed;
                playerY += dy / distance * speed;
                return;
            }
            Arrive(target);
        }

        /// <summary>
        /// Only marks the maze; from the next arrival on, Arrive takes ShortestWay instead of
        /// exploring.
        /// </summary>
        public void Solve()
        {
            Log("solving");
            Finished = true;
        }

        /// <summary>
        /// Takes the first upgrade in table order whose Walked has reached its Cooldown, and hints
        /// up to Length tiles of the shortest way ahead that were not entered. Example: Length 3 on
        /// way A, B, C, D, E with B entered hints A, C and D.
        /// </summary>
        public void ActivateUpgrade()
        {
            if (!Running)
                return;
            var upgrade = upgrades.FirstOrDefault(u => u.Walked >= u.Cooldown);
            if (upgrade == null)
            {
                Log("upgrade cooling down");
                return;
            }
            Log(upgrade.Name + " used");
            // Walked counts arrivals, so Cooldown 5 means five arrivals since the last use.
            upgrade.Walked = 0;
            foreach (var tile in ShortestWay(current).Where(t => !entered.Contains(t)).Take(upgrade.Length))
                SetFlag(tile, TileFlag.Hint);
        }

        /// <summary>
        /// Builds a new maze with Start in the old Finish's row, keeping the level, points and
        /// Mode, and hands all new tiles to the host. Height must exceed that row or the grid index
        /// throws, and Start must be called again to walk it.
        /// </summary>
        public void ContinueLevel(int width, int height)
        {
            MakeMaze(width, height, finish.GetLocation().Y);
            newMazeGenerated?.Invoke(tiles.Cast<ITile>().ToList());
        }

        private static IEnumerable<string[]> Lines(string text)
        {
            // Example: "1 5 4 Single 2 1\r" gives six fields, and blank lines drop out.
            return text.Split('\n').Select(l => l.Split(new[] { ' ', '\r' }, StringSplitOptions.RemoveEmptyEntries)).Where(f => f.Length > 0);
        }

        private void Log(object message)
        {
            logger?.Invoke(message);
        }

        private void PrepareLevel(int index)
        {
            level = levels[index];
            newLevel = true;
            // A null start row lets MakeMaze pick a random one.
            MakeMaze(level.Width, level.Height, null);
        }

        // A perfect maze by randomised depth-first search, Start on the left column and Finish on the right.
        private void MakeMaze(int width, int height, int? startRow)
        {
            // Every random choice below draws from this one Random, so within one runtime the
            // seed, size, start row and the level's counts fix the whole maze.
            seed = new Random().Next();
            var random = new Random(seed);
            tiles = new Tile[width, height];
            for (var x = 0; x < width; x++)
                for (var y = 0; y < height; y++)
                    tiles[x, y] = new Tile(x, y);

            // Depth-first from (0, 0): the stack is the current path, and each step opens a random
            // unvisited neighbour or backs up when none is left. Every tile gets visited, so any
            // two tiles are joined by exactly one path.
            var visited = new HashSet<Tile> { tiles[0, 0] };
            var stack = new Stack<Tile>(visited);
            while (stack.Count > 0)
            {
                var open = Around(stack.Peek()).Where(n => !visited.Contains(n.tile)).ToList();
                if (open.Count == 0)
                {
                    stack.Pop();
                    continue;
                }
                var next = open[random.Next(open.Count)];
                // The exit is set on both tiles, so Exits agrees in both directions.
                stack.Peek().Directions |= next.direction;
                next.tile.Directions |= next.back;
                visited.Add(next.tile);
                stack.Push(next.tile);
            }

            // The outward Left and Right exits lead outside the grid, so Around never follows
            // them. With width 1 both can fall on one tile, which ends up a Finish.
            start = tiles[0, startRow ?? random.Next(height)];
            start.Type = TileType.Start;
            start.Directions |= Direction.Left;
            finish = tiles[width - 1, random.Next(height)];
            finish.Type = TileType.Finish;
            finish.Directions |= Direction.Right;
            // Shuffles the Normal tiles by random keys; the first level.Money become Money and the
            // next level.Treasures become Treasure, and with too few tiles Take just gives fewer.
            var plain = tiles.Cast<Tile>().Where(t => t.Type == TileType.Normal).OrderBy(t => random.Next()).ToList();
            foreach (var tile in plain.Take(level.Money))
                tile.Type = TileType.Money;
            foreach (var tile in plain.Skip(level.Money).Take(level.Treasures))
                tile.Type = TileType.Treasure;
            Log("maze " + GetSize() + " made from seed " + seed);
        }

        // The tiles beside this one inside the grid, with the direction to each and back.
        private IEnumerable<(Tile tile, Direction direction, Direction back)> Around(Tile tile)
        {
            var location = tile.GetLocation();
            // Keeps only steps that land inside the grid; at (0, 0) that leaves Up and Right.
            return steps.Where(s => location.X + s.dx >= 0 && location.X + s.dx < tiles.GetLength(0) && location.Y + s.dy >= 0 && location.Y + s.dy < tiles.GetLength(1))
                .Select(s => (tiles[location.X + s.dx, location.Y + s.dy], s.direction, s.back));
        }

        private IEnumerable<Tile> Exits(Tile tile)
        {
            return Around(tile).Where(n => tile.Directions.HasFlag(n.direction)).Select(n => n.tile);
        }

        // The tiles after this one on the shortest way to the Finish, breadth-first over the exits.
        private List<Tile> ShortestWay(Tile from)
        {
            // cameFrom also serves as the visited set; from maps to null, which ends the walk
            // back.
            var cameFrom = new Dictionary<Tile, Tile> { [from] = null };
            var queue = new Queue<Tile>(cameFrom.Keys);
            var tile = queue.Peek();
            // Runs until the finish is dequeued, and since every tile is connected the queue can't
            // empty first; if from is the finish, the result is empty.
            while (tile != finish)
            {
                tile = queue.Dequeue();
                foreach (var next in Exits(tile).Where(t => !cameFrom.ContainsKey(t)))
                {
                    cameFrom[next] = tile;
                    queue.Enqueue(next);
                }
            }
            var result = new List<Tile>();
            // Prepends while walking back, so from A along A→B→F the result is [B, F].
            for (; tile != from; tile = cameFrom[tile])
                result.Insert(0, tile);
            return result;
        }

        private void SetFlag(Tile tile, TileFlag flag)
        {
            // A tile holds one flag, so a hinted tile turns Walked on arrival; tileChanged fires
            // only on an actual change.
            if (tile.Flags == flag)
                return;
            tile.Flags = flag;
            tileChanged?.Invoke(tile);
        }

        // The player stands on the tile's centre.
        private void Arrive(Tile tile)
        {
            playerX = tile.GetLocation().X;
            playerY = tile.GetLocation().Y;
            current = tile;
            entered.Add(tile);
            // Every arrival, steps back included, counts toward each upgrade's cooldown.
            foreach (var upgrade in upgrades)
                upgrade.Walked++;
            if (tile.Type == TileType.Money || tile.Type == TileType.Treasure)
            {
                var type = tile.Type == TileType.Money ? TreasureType.Money : TreasureType.Treasure;
                points += type == TreasureType.Money ? 1 : 10;
                tile.Type = TileType.Normal;
                Log(type + " collected at " + tile.GetLocation());
                collectedTreasure?.Invoke(tile.GetLocation(), type);
            }
            // At the Finish the tile keeps its flag and target is not changed.
            if (tile == finish)
            {
                EndMaze();
                return;
            }
            SetFlag(tile, TileFlag.Walked);
            // ShortestWay(tile)[0] is safe here, because the finish returned above.
            target = Finished ? ShortestWay(tile)[0] : NextTile(tile);
        }

        // Depth-first: an exit not yet entered, a hinted one first; where there is none, close the tile and step back.
        private Tile NextTile(Tile tile)
        {
            // OrderBy is stable and false sorts before true, so hinted exits come first and the
            // rest keep the order Up, Down, Left, Right.
            var next = Exits(tile).Where(t => !entered.Contains(t)).OrderBy(t => t.Flags != TileFlag.Hint).FirstOrDefault();
            if (next != null)
            {
                way.Push(tile);
                return next;
            }
            // A tile with one exit is a dead end. Pop gives back the tile the walk came from, and
            // the Finish is reached before the path runs empty, since every tile is connected.
            SetFlag(tile, tile.Directions.Count() == 1 ? TileFlag.ClosedDeadend : TileFlag.Closed);
            return way.Pop();
        }

        // One point for each tile never entered; a level that is over is scored, saved and followed by the next.
        private void EndMaze()
        {
            // Example: a 5 by 4 maze with 12 tiles entered adds 8.
            points += tiles.Length - entered.Count;
            Running = false;
            // In Continuous mode an unsolved Finish only stops the walk and keeps the points for
            // ContinueLevel's next maze.
            if (!Finished && Mode == GameMode.Continuous)
                return;
            Log("level " + level.Id + " ended with score " + points);
            // Keeps one score per level id: a replay replaces the old entry, and the whole list is
            // rewritten in the format Initialize reads.
            scores.RemoveAll(s => s.GetLevelId() == level.Id);
            scores.Add(new Score(level.Id, points));
            using (var writer = new BinaryWriter(File.Create(saveGamePath)))
            {
                writer.Write(scores.Count);
                foreach (var score in scores)
                {
                    writer.Write(score.GetLevelId());
                    writer.Write(score.GetTotalScore());
                }
            }
            // After the last level, play wraps to the first.
            PrepareLevel((levels.IndexOf(level) + 1) % levels.Count);
        }
    }
}
