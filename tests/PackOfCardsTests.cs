using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Through the plug-in as its host joins it; the stand-ins' state is static, so the tests of this one
// class run one at a time.
public class PackOfCardsTests
{
    /// <summary>
    /// Card bundle file names. A spawned object counts as a card only if its name is one of these
    /// plus "(Clone)".
    /// </summary>
    static readonly string[] cardNames =
        { "xrcard", "rcard1", "rarecard2", "basecard", "2ndtmehcard", "3rdtmehcard", "cc", "3rdworstcard", "2ndtwcard", "mcard" };
    /// <summary>
    /// Each test instance gets its own temp directory. PluginPath is set to its parent, so the
    /// plug-in finds the bundles written into this named subfolder.
    /// </summary>
    readonly string folder = Path.Combine(Directory.CreateTempSubdirectory().FullName, "DradaVik-Pack_Of_Cards");
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Field initializers run before the constructor body, so this level already exists when the
    /// cleanup runs and is the one object it spares.
    /// </summary>
    readonly LevelValuables level = ScriptableObject.CreateInstance<LevelValuables>();
    Camera camera;

    public PackOfCardsTests()
    {
        // Destroy only queues each object. The zero-length frame reaches DestroyDue, which removes
        // them all, but any leftover behaviours still get one Update first. The console is
        // redirected only afterwards, so output from that frame stays out of this test's log.
        foreach (var o in Resources.FindObjectsOfTypeAll<Object>().Where(o => o != level)) Object.Destroy(o);
        Host.RunFrame(0f);
        Console.SetOut(log);
        Paths.PluginPath = Path.GetDirectoryName(folder);
        Directory.CreateDirectory(folder);
        level.small = new List<PrefabRef>();
    }

    /// <summary>
    /// Writes the format LoadFromFile accepts: a "UnityFS" line, then one asset path per line.
    /// </summary>
    void Bundle(string name, params string[] assetNames) => File.WriteAllLines(Path.Combine(folder, name), assetNames.Prepend("UnityFS"));

    QuaveVik Load()
    {
        // This camera is the only Camera in the scene, so Camera.main resolves to it.
        camera = new GameObject("Main Camera").AddComponent<Camera>();
        return new GameObject("BepInEx").AddComponent<QuaveVik>();
    }

    GameObject SpawnPack(Vector3 at, float cameraDistance)
    {
        // The camera is placed straight above the pack, so its distance to the pack equals
        // cameraDistance. For example, 2.5 falls within the asserted interactRange of 2.5, while
        // 2.6 falls outside it.
        var pack = GameObject.Instantiate(level.small[0].Prefab, at, Quaternion.identity);
        camera.transform.position = at + Vector3.up * cameraDistance;
        return pack;
    }

    [Fact]
    public void LoadsTheFirstPrefabOfEachCardBundleAndSkipsTheRest()
    {
        // The first bundle lists a png and then two prefabs, and only "first" may load. basecard
        // has no prefab, rcard1 lacks the header so LoadFromFile returns null, and mcard is never
        // written.
        Bundle("xrcard", "assets/x.png", "assets/first.prefab", "assets/second.prefab");
        Bundle("basecard", "assets/readme.txt");
        File.WriteAllText(Path.Combine(folder, "rcard1"), "not a bundle");

        var plugin = Load();

        Assert.Same(plugin, QuaveVik.Instance);
        Assert.Equal("first", Assert.Single(plugin.cardPrefabs).Value.name);
        Assert.Contains("[Info   :Pack of Cards Item] PackOfCardsMod loaded.", log.ToString());
        Assert.Contains("[Error  :Pack of Cards Item] Failed to load card bundle: " + Path.Combine(folder, "rcard1"), log.ToString());
        Assert.Contains("[Warning:Pack of Cards Item] No prefab asset found inside bundle: basecard", log.ToString());
        Assert.Contains("[Warning:Pack of Cards Item] Card bundle not found: " + Path.Combine(folder, "mcard"), log.ToString());
    }

    [Fact]
    public void RegistersThePackWithEveryLevelThatHasASmallPool()
    {
        Bundle("cardpack", "assets/pack/packofcards.prefab");
        // The third level has a null pool, which must be skipped without an error, while both list
        // pools receive the same entry.
        var second = ScriptableObject.CreateInstance<LevelValuables>();
        second.small = new List<PrefabRef>();
        ScriptableObject.CreateInstance<LevelValuables>().small = null;

        Load();

        Assert.Same(Assert.Single(level.small), Assert.Single(second.small));
        var prefab = level.small[0].Prefab;
        Assert.Equal("packofcards", prefab.name);
        // The stub's prefab is an empty object, so the Rigidbody, collider and the other
        // components checked here must all be added by the plug-in.
        Assert.Equal(0.2f, prefab.GetComponent<Rigidbody>().mass);
        Assert.Equal(new Vector3(0.2f, 0.1f, 0.3f), prefab.GetComponent<BoxCollider>().size);
        var val = prefab.GetComponent<ValuableObject>();
        Assert.All(new Object[] { val.valuePreset, val.durabilityPreset, val.physAttributePreset, val.audioPreset,
            prefab.GetComponent<PhysGrabObject>(), prefab.GetComponent<PhysGrabObjectImpactDetector>(), prefab.GetComponent<RoomVolumeCheck>() },
            Assert.NotNull);
        Assert.Equal(ValuableVolume.Type.Small, prefab.GetComponent<ValuableVolume>().VolumeType);
        Assert.Equal(2.5f, prefab.GetComponent<PackOpenBehaviourNew>().interactRange);
    }

    [Theory]
    [InlineData(null, "Cannot register valuable")]
    [InlineData("assets/readme.txt", "No prefab found in cardpack AssetBundle!")]
    public void WithoutAPackPrefabNothingIsRegistered(string assetName, string error)
    {
        // With null, no cardpack file exists at all. With a readme, the bundle loads but holds no
        // prefab.
        if (assetName != null) Bundle("cardpack", assetName);

        Load();

        Assert.Empty(level.small);
        Assert.Contains("[Error  :Pack of Cards Item] " + error, log.ToString());
    }

    [Fact]
    public void PresetsHoldThePacksValueDurabilityAndMass()
    {
        var value = PackOfCardsPreset.CreateValuePreset();
        var durability = PackOfCardsPreset.CreateDurabilityPreset();
        Assert.Equal((3500f, 3500f), (value.valueMin, value.valueMax));
        Assert.Equal((10f, 50f), (durability.fragility, durability.durability));
        Assert.Equal(0.2f, PackOfCardsPreset.CreatePhysPreset().mass);
        Assert.NotNull(PackOfCardsPreset.CreateAudioPreset());
    }

    [Fact]
    public void OpeningAPackInRangeSpawnsCardsAndTheEnemyNearItAndDestroysItASecondLater()
    {
        Bundle("cardpack", "assets/pack/packofcards.prefab");
        foreach (var card in cardNames) Bundle(card, $"assets/cards/{card}.prefab");
        new GameObject("Enemy");
        Load();
        int cards = 0, enemies = 0;
        // Each pack sits 10 units further along x. Objects are compared with a snapshot taken
        // before the spawn, so only this pack's spawns are counted.
        for (int i = 0; i < 300; i++)
        {
            var before = Object.FindObjectsOfType<GameObject>();
            var pack = SpawnPack(new Vector3(i * 10f, 0f, 0f), 2.5f);
            // A press lasts one frame because RunFrame clears Input.down, so pressing in both
            // frames covers whichever frame handles it. The pack must outlive frame two with its
            // collider off and be gone after frame three.
            Host.Press(KeyCode.E);
            Host.RunFrame(0.5f);
            Host.Press(KeyCode.E);
            Host.RunFrame(0.5f);
            Assert.False(pack.GetComponent<Collider>().enabled);
            Assert.True(pack);
            Host.RunFrame(0.5f);
            Assert.False(pack);

            var spawned = Object.FindObjectsOfType<GameObject>().Except(before).ToList();
            Assert.All(spawned, s => Assert.InRange(Vector3.Distance(s.transform.position, pack.transform.position), 0.2f, 0.8f));
            int cardCount = spawned.Count(s => cardNames.Any(c => s.name == c + "(Clone)"));
            // Enemies are clones of the plain "Enemy" object made above. Every spawn must be
            // either a card or an enemy.
            int enemyCount = spawned.Count(s => s.name.StartsWith("Enemy(Clone)"));
            Assert.Equal(spawned.Count, cardCount + enemyCount);
            cards += cardCount;
            enemies += enemyCount;
        }
        // The rolls are random over 300 openings, so only wide bounds are checked.
        Assert.InRange(cards, 170, 320);
        Assert.InRange(enemies, 25, 100);
    }

    [Fact]
    public void OutOfRangeOrWithoutAPressThePackStays()
    {
        Bundle("cardpack", "assets/pack/packofcards.prefab");
        Load();
        // At 2.6 the press is out of range. Moving the camera onto the pack afterwards brings no
        // new press, so the pack must stay and nothing must log "opened".
        var pack = SpawnPack(new Vector3(), 2.6f);
        Host.Press(KeyCode.E);
        Host.RunFrame(1f);
        camera.transform.position = new Vector3();
        Host.RunFrame(1f);
        Host.RunFrame(1f);

        Assert.True(pack);
        Assert.DoesNotContain("opened", log.ToString());
    }

    [Fact]
    public void RolledCardsWithoutPrefabsAndMcardWithoutAMonsterOnlyWarn()
    {
        Bundle("cardpack", "assets/pack/packofcards.prefab");
        Load();
        var before = Object.FindObjectsOfType<GameObject>().Length;
        // No card bundles exist, so every roll only warns. The pack is still destroyed, which
        // leaves the object count where it started.
        for (int i = 0; i < 100; i++)
        {
            SpawnPack(new Vector3(i * 10f, 0f, 0f), 1f);
            Host.Press(KeyCode.E);
            Host.RunFrame(1f);
            Host.RunFrame(1f);
        }

        Assert.Equal(before, Object.FindObjectsOfType<GameObject>().Length);
        Assert.Contains("[Warning:Pack of Cards Item] Card prefab not available: ", log.ToString());
        Assert.Contains("[Warning:Pack of Cards Item] mcard effect: no monster prefab found to spawn.", log.ToString());
    }
}
