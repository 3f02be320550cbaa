/*
 * Bootstraps the app: loads the level and upgrade text assets from Resources, creates the
 * persistent debug overlay, initializes the Game singleton with a save path and both texts, builds
 * the tile sprite dictionaries and copies them into a persistent Data object, then loads scene 1.
 * The overlay is registered before game.Initialize, so log output from initialization is kept in
 * its list, and both created objects survive the scene change through DontDestroyOnLoad.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Initializer : MonoBehaviour
{
    public GameObject DataObject;
    /// <summary>
    /// Holds the prefab until Start replaces it with the spawned instance; the field shadows the
    /// Debugging type name, hence the global:: prefix below.
    /// </summary>
    public GameObject Debugging;

    public Dictionary<int, Sprite> FloorSprites;
    public Dictionary<int, Sprite> CurrentSprites;
    public Dictionary<int, Sprite> MarkedSprites;

    private string levelOverviewPath;
    private string saveGamePath;

    private string upgradeOverviewPath;
    // Use this for initialization
    private void Start()
    {
        levelOverviewPath = "levelOverview";
        upgradeOverviewPath = "upgradeOverview";
        // persistentDataPath is a writable per-user folder, so the settings file survives
        // restarts.
        saveGamePath = Application.persistentDataPath + "/settings.bin";

        // Resources.Load returns null for a missing asset, so both text assets must exist or
        // reading text throws.
        var levelOverview = Resources.Load<TextAsset>(levelOverviewPath);
        var levelOverviewFile = levelOverview.text;

        var upgradeOverview = Resources.Load<TextAsset>(upgradeOverviewPath);
        var upgradeOverviewFile = upgradeOverview.text;

        Debugging = Instantiate(Debugging) as GameObject;
        Debugging.name = "debugging";
        Debugging.GetComponent<global::Debugging>().Register();
        DontDestroyOnLoad(Debugging);

        global::Debugging.Log(upgradeOverviewFile);

        Log(saveGamePath);
        var game = Game.GetInstance();
        game.Initialize(saveGamePath, levelOverviewFile, upgradeOverviewFile);

        LoadTileSprites();

        DataObject = Instantiate(DataObject) as GameObject;
        DataObject.name = "Data";
        DontDestroyOnLoad(DataObject);
        var data = DataObject.GetComponent<Data>();
        data.FloorSprites = FloorSprites;
        data.CurrentSprites = CurrentSprites;
        data.MarkedSprites = MarkedSprites;

        Application.LoadLevel(1);
    }

    private void Log(string message) 
    {
        global::Debugging.Log(message);
    }

    /// <summary>
    /// Reads all sprites under Resources/Tiles in groups of four, keying each group by a type
    /// number found in the first sprite's name. The first sprite goes to MarkedSprites, the second
    /// to CurrentSprites and the fourth to FloorSprites; the third is not stored. 2corner and
    /// 4corner are tested before the plain corner match, and a name matching none gets type 0. Two
    /// groups with the same type make Add throw, and a trailing partial group is skipped: 10
    /// sprites give 10 / 4 = 2 groups.
    /// </summary>
    private void LoadTileSprites()
    {
        FloorSprites = new Dictionary<int, Sprite>();
        CurrentSprites = new Dictionary<int, Sprite>();
        MarkedSprites = new Dictionary<int, Sprite>();

        var sprites = Resources.LoadAll<Sprite>("Tiles");
        var size = 4;
        for (var i = 0; i < (sprites.Length / size); i++)
        {
            var type = 0;
            if (sprites[i * size].name.Contains("deadend"))
            {
                type = 1;
            }
            else if (sprites[i * size].name.Contains("2side"))
            {
                type = 2;
            }
            else if (sprites[i * size].name.Contains("2corner"))
            {
                type = 3;
            }
            else if (sprites[i * size].name.Contains("4corner"))
            {
                type = 4;
            }
            else if (sprites[i * size].name.Contains("corner"))
            {
                type = 5;
            }

            MarkedSprites.Add(type, sprites[i * size]);
            CurrentSprites.Add(type, sprites[i * size + 1]);
            FloorSprites.Add(type, sprites[i * size + 3]);
        }
    }
}
