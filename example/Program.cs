// The host's part: loads the plug-in as BepInEx does, spawns packs from the level's pool as the game
// does, and presses E beside each as a player would.
// dotnet run --project example -- <plugins folder> [packs]
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using UnityEngine;

Paths.PluginPath = args[0];
int packs = args.Length > 1 ? int.Parse(args[1]) : 1;

var level = ScriptableObject.CreateInstance<LevelValuables>();
level.name = "Level";
level.small = new List<PrefabRef>();
new GameObject("Enemy");
var camera = new GameObject("Main Camera").AddComponent<Camera>();
new GameObject("BepInEx").AddComponent<QuaveVik>();

if (level.small.Count == 0)
{
    Console.WriteLine("The level's pool of small valuables is empty.");
    return;
}
for (int i = 0; i < packs; i++)
{
    var pack = GameObject.Instantiate(level.small[0].Prefab, new Vector3(i * 10f, 0f, 0f), Quaternion.identity);
    camera.transform.position = pack.transform.position + Vector3.up;
    Host.Press(KeyCode.E);
    for (int frame = 0; frame < 6; frame++) Host.RunFrame(0.25f);
}
Console.WriteLine("Scene objects left: " + string.Join(", ", GameObject.FindObjectsOfType<GameObject>().Select(g => g.name)));
