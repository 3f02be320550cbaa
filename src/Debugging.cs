/*
 * Collects log messages into a static list and draws an on-screen debug overlay with the seed, a
 * movement speed slider, Pause and Solve buttons, the recent log and, once requested, the level
 * scores. OnGUI reads game and log, so Register has to run before the first GUI pass: it creates
 * the list, fetches the Game instance and routes the game's log output to Log. The static fields
 * let GameManager call SetPlayerSpeed, Log and ShowScores without holding a reference to the
 * component.
 */
using Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Debugging : MonoBehaviour
{
    private static Game game;
    /// <summary>
    /// Shared by every instance and null until Register runs, so Log only writes to the Unity
    /// console before that.
    /// </summary>
    private static List<string> log;
    private static float playerSpeed;
    /// <summary>
    /// Speed from the previous GUI pass, so a new speed is pushed to the game only on a pass where
    /// the slider value changed.
    /// </summary>
    private static float lastPlayerSpeed;
    private static bool showScores = false;

    private bool showLog = true;
    private string pauseText;

    public void Register() 
    {
        log = new List<string>();
        game = Game.GetInstance();
        game.RegisterLogger(Log);
        playerSpeed = -1f;
        pauseText = "Pause";
    }

    public static void SetPlayerSpeed() 
    {
        playerSpeed = game.GetPlayerMovementSpeed();
    }

    /// <summary>
    /// After Register, message must be non-null because its ToString is stored; it is always
    /// written to the Unity console as well.
    /// </summary>
    public static void Log(object message) 
    {
        if (log != null)
            log.Add(message.ToString());
        Debug.Log(message);
    }

    private void OnGUI() 
    {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height), new GUIContent());
        showLog = GUI.Toggle(new Rect(25f, 25f, 150f, 25f), showLog, "toggle debug log");
        GUI.Label(new Rect(Screen.width - 150, 25f, 150f, 25f), game.GetSeed().ToString());

        // -1 is the "not set" marker. Register sets it and SetPlayerSpeed replaces it with the
        // game's speed, so the slider, Pause and Solve controls only appear once a speed has been assigned.
        if (playerSpeed != -1f) 
        {
            playerSpeed = GUI.HorizontalSlider(new Rect(Screen.width - 250, 25f, 150f, 25f), playerSpeed, 0.001f, 0.3f);
            GUI.Label(new Rect(Screen.width - 75f, 20f, 50f, 25f), playerSpeed.ToString());

            if (lastPlayerSpeed != playerSpeed) 
            {
                game.SetPlayerMovementSpeed(playerSpeed);
            }

            lastPlayerSpeed = playerSpeed;
            if (GUI.Button(new Rect(Screen.width - 250, 75f, 50f, 25f), pauseText))
            {
                GameManager.TogglePause();
                // The label flips in step with each toggle, so it names the action the next click
                // performs.
                pauseText = pauseText == "Pause" ? "Resume" : "Pause";
            }

            if (GUI.Button(new Rect(Screen.width - 175, 75f, 50f, 25f), "Solve"))
            {
                game.Solve();
            }
        }

        if (showLog) 
        {
            var message = string.Empty;
            // The last 14 entries by position, repeated messages included.
            foreach (var m in log.Skip(Math.Max(0, log.Count - 14)))
                message += m + "\n";
            GUI.Label(new Rect(25f, 75f, 200f, Screen.height - 50), message);
        }

        if (showScores) 
        {
            var height = 20;
            var currentY = 0;
            foreach (var score in game.GetScores())
            {
                // Rows are stacked 20 units apart from y 75, e.g. the third score is drawn at 75 +
                // 2 * 20 = 115.
                GUI.Label(new Rect(250, 75 + currentY * height, 200f, Screen.height - 50), score.GetLevelId() + " - " + score.GetTotalScore());
                currentY++;
            }
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Only switches the score list on; being static, the flag stays set for every later GUI pass.
    /// </summary>
    public static void ShowScores()
    {
        showScores = true;
    }
}
