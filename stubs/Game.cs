// Stand-in for the game's own types, not the game itself: only the members that src/ and the example
// call. The presets and pools hold what src/ sets; the behaviours do nothing of their own here.
using System.Collections.Generic;
using UnityEngine;

public class Value : ScriptableObject
{
    public float valueMin, valueMax;
}

public class Durability : ScriptableObject
{
    public float fragility, durability;
}

public class PhysAttribute : ScriptableObject
{
    public float mass;
}

public class PhysAudio : ScriptableObject { }

public class ValuableObject : MonoBehaviour
{
    public Value valuePreset;
    public Durability durabilityPreset;
    public PhysAttribute physAttributePreset;
    public PhysAudio audioPreset;
}

public class PhysGrabObject : MonoBehaviour { }

public class PhysGrabObjectImpactDetector : MonoBehaviour { }

public class RoomVolumeCheck : MonoBehaviour { }

public class ValuableVolume : MonoBehaviour
{
    public enum Type { Small }

    public Type VolumeType;
}

/// <summary>Points at an asset of a bundle; the host spawns what Prefab gives.</summary>
public class PrefabRef<T> where T : Object
{
    AssetBundle bundle;
    string path;

    public void SetPrefab(AssetBundle bundle, string path)
    {
        this.bundle = bundle;
        this.path = path;
    }

    public T Prefab => bundle.LoadAsset<T>(path);
}

public class PrefabRef : PrefabRef<GameObject> { }

/// <summary>A level's pools of valuables to spawn.</summary>
public class LevelValuables : ScriptableObject
{
    public List<PrefabRef> small;
}
