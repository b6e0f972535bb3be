/*
 * BepInEx plugin entry point. On Awake it loads one AssetBundle per card name from the plugin's
 * subfolder and keeps each bundle's first prefab in cardPrefabs. It then loads the pack bundle and
 * equips its prefab with the physics, valuable and opener components. Finally it adds the pack to
 * the small list of every LevelValuables found. PackOpenBehaviourNew reaches the loaded prefabs
 * and the logging helpers through Instance, so card loading must finish before any pack is opened.
 */
using BepInEx;
using UnityEngine;
using System.IO;
using System.Linq;
using System.Collections.Generic;

[BepInPlugin("zenlavex", "Pack of Cards Item", "1.0.3")]
public class QuaveVik : BaseUnityPlugin
{
    /// <summary>
    /// Static handle read by PackOpenBehaviourNew with null checks. A null Instance silences its
    /// logs and skips all card spawns.
    /// </summary>
    internal static QuaveVik Instance;

    // Internal storage for card bundles / prefabs
    internal Dictionary<string, AssetBundle> cardBundles = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Keyed by card name and filled only when a bundle loaded and yielded a GameObject, so readers
    /// must check ContainsKey.
    /// </summary>
    internal Dictionary<string, GameObject> cardPrefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// Each name is both a bundle file name and a dictionary key. A name must also appear in
    /// PackOpenBehaviourNew's spawn list for that card to spawn.
    /// </summary>
    private readonly string[] cardNames = new[] {
        "xrcard",        // 1
        "rcard1",        // 2
        "rarecard2",     // 3
        "basecard",      // 4
        "2ndtmehcard",   // 5
        "3rdtmehcard",   // 6
        "cc",            // 7
        "3rdworstcard",  // 8
        "2ndtwcard",     // 9
        "mcard"          // 10
    };

    private void Awake()
    {
        Instance = this;
        Logger.LogInfo("PackOfCardsMod loaded.");

        LoadCardBundles();

        // register the pack valuable (the interactive Pack object that users pick up)
        RegisterPackValuable();
    }

    public void Log(string msg) => Logger.LogInfo(msg);
    public void LogWarn(string msg) => Logger.LogWarning(msg);

    private void LoadCardBundles()
    {
        // Card bundles are stored under plugins/DradaVik-Pack_Of_Cards/<filename>
        string folder = Path.Combine(Paths.PluginPath, "DradaVik-Pack_Of_Cards");

        foreach (var filename in cardNames)
        {
            string path = Path.Combine(folder, filename);
            // A missing file is logged and skipped, which leaves that name out of both
            // dictionaries.
            if (!File.Exists(path))
            {
                Logger.LogWarning($"Card bundle not found: {path}");
                continue;
            }

            var bundle = AssetBundle.LoadFromFile(path);
            if (bundle == null)
            {
                Logger.LogError($"Failed to load card bundle: {path}");
                continue;
            }

            cardBundles[filename] = bundle;
            Logger.LogInfo($"Loaded card bundle: {filename}");

            // Load the first asset path that ends with ".prefab" or has no extension
            string[] assetPaths = bundle.GetAllAssetNames();
            // Only the first match counts: an entry ending in .prefab, or one with no dot at all.
            // A bundle holding several prefabs therefore contributes just one.
            string chosenPath = assetPaths.FirstOrDefault(a => a.EndsWith(".prefab") || !a.Contains('.'));
            if (!string.IsNullOrEmpty(chosenPath))
            {
                var go = bundle.LoadAsset<GameObject>(chosenPath);
                if (go != null)
                {
                    cardPrefabs[filename] = go;
                    Logger.LogInfo($"Loaded card prefab for {filename}: {go.name}");
                }
                else
                {
                    Logger.LogWarning($"Prefab asset path found but failed to load GameObject: {chosenPath}");
                }
            }
            else
            {
                Logger.LogWarning($"No prefab asset found inside bundle: {filename}");
            }
        }
    }

    private void RegisterPackValuable()
    {
        string folder = Path.Combine(Paths.PluginPath, "DradaVik-Pack_Of_Cards");
        // The pack bundle is loaded on its own and is never unloaded here, because the PrefabRef
        // built below is given this bundle.
        var cardPackBundle = AssetBundle.LoadFromFile(Path.Combine(folder, "cardpack"));
        if (cardPackBundle == null)
        {
            Logger.LogError("Cannot register valuable — PackOfCards bundle not loaded.");
            return;
        }

        string[] assetPaths = cardPackBundle.GetAllAssetNames();
        string prefabPath = assetPaths.FirstOrDefault(a => a.EndsWith(".prefab") || !a.Contains('.'));
        if (prefabPath == null)
        {
            Logger.LogError("No prefab found in cardpack AssetBundle!");
            return;
        }

        GameObject prefab = cardPackBundle.LoadAsset<GameObject>(prefabPath);
        if (prefab == null)
        {
            Logger.LogError($"Failed to load prefab at path: {prefabPath}");
            return;
        }

        // --- Required Pickup Components (attached to valuable) ---
        if (!prefab.GetComponent<Rigidbody>())
        {
            // Added only when absent, so a prefab with its own Rigidbody keeps its own mass. The
            // 0.2 here matches the physics preset's mass.
            Rigidbody rb = prefab.AddComponent<Rigidbody>();
            rb.mass = 0.2f;
        }

        if (!prefab.GetComponent<BoxCollider>())
        {
            BoxCollider box = prefab.AddComponent<BoxCollider>();
            // Fallback box of 0.2 by 0.1 by 0.3 units, used only when the prefab has no
            // BoxCollider.
            box.size = new Vector3(0.2f, 0.1f, 0.3f);
        }

        // All four presets are replaced even on an existing ValuableObject, each with a new
        // instance from PackOfCardsPreset.
        var val = prefab.GetComponent<ValuableObject>() ?? prefab.AddComponent<ValuableObject>();
        val.valuePreset = PackOfCardsPreset.CreateValuePreset();
        val.durabilityPreset = PackOfCardsPreset.CreateDurabilityPreset();
        val.physAttributePreset = PackOfCardsPreset.CreatePhysPreset();
        val.audioPreset = PackOfCardsPreset.CreateAudioPreset();

        if (!prefab.GetComponent<PhysGrabObject>())
            prefab.AddComponent<PhysGrabObject>();

        if (!prefab.GetComponent<PhysGrabObjectImpactDetector>())
            prefab.AddComponent<PhysGrabObjectImpactDetector>();

        if (!prefab.GetComponent<RoomVolumeCheck>())
            prefab.AddComponent<RoomVolumeCheck>();

        var volume = prefab.GetComponent<ValuableVolume>() ?? prefab.AddComponent<ValuableVolume>();
        // The Small volume type matches the small list the pack is added to below.
        volume.VolumeType = ValuableVolume.Type.Small;

        if (!prefab.GetComponent<PackOpenBehaviourNew>())
        {
            // Guarded so a prefab that already carries an opener keeps its own interactRange and
            // does not get a second one.
            var opener = prefab.AddComponent<PackOpenBehaviourNew>();
            opener.interactRange = 2.5f;
        }

        // Create prefab ref to add to valuables pool
        var prefabRef = new PrefabRef();
        prefabRef.SetPrefab(cardPackBundle, prefabPath);

        // Add to every LevelValuables
        var levelValuables = Resources.FindObjectsOfTypeAll<LevelValuables>();
        Logger.LogInfo($"Registering Pack of Cards with {levelValuables.Length} levels");
        foreach (var levelVal in levelValuables)
        {
            if (levelVal.small != null)
            {
                levelVal.small.Add(prefabRef);
                Logger.LogInfo($"✓ Added Pack of Cards to {levelVal.name}");
            }
        }
    }
}
