/*
 * Builds new ScriptableObject presets for the pack valuable: a fixed value, durability figures, a
 * 0.2 mass and a default audio preset. RegisterPackValuable assigns them to the pack's
 * ValuableObject.
 */
using UnityEngine;

public static class PackOfCardsPreset
{
    public static Value CreateValuePreset()
    {
        var valueData = ScriptableObject.CreateInstance<Value>();
        // Min and max are equal, so the pack's value has no spread.
        valueData.valueMin = 3500f;
        valueData.valueMax = 3500f;
        return valueData;
    }

    public static Durability CreateDurabilityPreset()
    {
        var durabilityData = ScriptableObject.CreateInstance<Durability>();
        durabilityData.fragility = 10.0f;
        durabilityData.durability = 50.0f;
        return durabilityData;
    }

    public static PhysAttribute CreatePhysPreset()
    {
        var physData = ScriptableObject.CreateInstance<PhysAttribute>();
        physData.mass = 0.2f;
        return physData;
    }

    public static PhysAudio CreateAudioPreset()
    {
        return ScriptableObject.CreateInstance<PhysAudio>();
    }
}
