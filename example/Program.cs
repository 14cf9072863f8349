// The start: plays the engine's part for the GamePlay scene. Arguments key=value set PlayerPrefs;
// then each typed line is a command, and after each one the screen is printed as text.
using System;
using UnityEngine;

const float frame = 0.02f;
foreach (string arg in args)
{
    string[] pair = arg.Split('=');
    PlayerPrefs.SetInt(pair[0], int.Parse(pair[1]));
}
GamePlayScene scene = new GamePlayScene();
bool running = Run(frame);
string line;
while (running && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    float seconds = frame;
    switch (words.Length > 0 ? words[0] : "")
    {
        case "tap" when words.Length == 2 && GameObject.Find(words[1]) != null: GamePlayScene.Tap(words[1]); break;
        case "fire": scene.spawner.Fire(); break;
        case "freeze": scene.spawner.SlowMotionTrue(); break;
        case "bomb": scene.spawner.Bomb(); break;
        case "pause": scene.ui.Paused(); break;
        case "resume": scene.ui.Resume(); break;
        case "home": scene.ui.Home(); break;
        case "retry": scene.ui.Retry(); break;
        case "wait" when words.Length == 2 && float.TryParse(words[1], out seconds): break;
        default:
            Console.WriteLine("commands: tap NAME, fire, freeze, bomb, pause, resume, home, retry, wait SECONDS");
            continue;
    }
    running = Run(seconds);
}

// Runs that much game time in small frames; false once a scene other than GamePlay is loaded.
bool Run(float seconds)
{
    for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / frame)); i++)
    {
        string loaded = Engine.Step(frame);
        if (loaded == null) continue;
        Console.WriteLine($"scene {loaded}  result {PlayerPrefs.GetInt("result")}  killedEnemies {PlayerPrefs.GetInt("killedEnemies")}");
        if (loaded != "GamePlay") return false;
        scene = new GamePlayScene();
        Engine.Step(frame);
        break;
    }
    Console.WriteLine(scene.Screen());
    return true;
}
