// The start: it does the host's part with the engine stand-in (the scenes that Unity would load), then runs frames.
// Arguments: the number of frames, then any number of frame:text inputs, a click on the button or toggle
// with that text in that frame, or, where the text is a number, that value for the speed slider.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var inputs = args.Skip(1).Select(a => a.Split(':', 2)).ToList();
        Boot(Environment.CurrentDirectory);
        for (var frame = 0; frame < int.Parse(args[0]); frame++)
        {
            foreach (var input in inputs.Where(i => int.Parse(i[0]) == frame))
            {
                if (float.TryParse(input[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                    GUI.Slide(value);
                else
                    GUI.Click(input[1]);
            }
            Engine.RunFrame();
        }
        Console.WriteLine("Last frame's screen:");
        foreach (var line in GUI.Drawn)
            Console.WriteLine(line);
    }

    // Clears the stand-in, registers both scenes and loads scene 0; settings.bin lands in dataPath.
    public static void Boot(string dataPath)
    {
        Engine.Clear();
        Application.persistentDataPath = dataPath;
        Engine.Scenes[0] = () =>
        {
            var initializer = new GameObject("Initializer").AddComponent<Initializer>();
            initializer.DataObject = Engine.Prefab("Data");
            initializer.DataObject.AddComponent<Data>();
            initializer.Debugging = Engine.Prefab("Debugging");
            initializer.Debugging.AddComponent<Debugging>();
        };
        Engine.Scenes[1] = () =>
        {
            new GameObject("Main Camera").AddComponent<Camera>();
            var manager = new GameObject("GameManager");
            manager.AddComponent<OldTileManager>();
            var gameManager = manager.AddComponent<GameManager>();
            gameManager.Background = Engine.Prefab("Background");
            gameManager.CharacterDelay = 1f;
            gameManager.TilePrefabs = new[] { "corner", "dead end", "straight", "three exits", "four exits" }
                .Select(name => Engine.Prefab(name, "marked", "walked", "hint"))
                .Concat(new[] { "marker", "way in", "way out", "border edge", "border corner" }.Select(name => Engine.Prefab(name)))
                .ToList();
            gameManager.TreasurePrefabs = new List<GameObject> { Engine.Prefab("treasure"), Engine.Prefab("money") };
        };
        Engine.LoadScene(0);
    }
}
