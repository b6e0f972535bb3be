/*
 * Lets the player open a pack within reach by pressing E, then rolls each of ten card names for a
 * spawn. Update polls the main camera's distance every frame until the pack opens. OpenPack
 * shuffles the names and rolls a chance for each slot. A winning roll spawns that card's prefab
 * from QuaveVik.Instance.cardPrefabs, or for mcard a random monster-like object. The pack is then
 * hidden and destroyed after one second. The opened flag limits this to one opening per instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Behaviour that spawns cards from loaded bundles
public class PackOpenBehaviourNew : MonoBehaviour
{
    public float interactRange = 2.5f;
    private Transform mainCam;
    private bool opened = false;

    private void Start()
    {
        mainCam = Camera.main?.transform;
    }

    private void Update()
    {
        if (opened) return;
        // Camera.main may be null at Start and appear later, so the lookup is retried each frame.
        // Until a camera exists the pack cannot be opened.
        if (mainCam == null) mainCam = Camera.main?.transform;
        if (mainCam == null) return;

        float dist = Vector3.Distance(mainCam.position, transform.position);

        // Distance is measured from the camera, not from a player body. The default range of 2.5
        // is also what QuaveVik sets.
        if (dist <= interactRange && Input.GetKeyDown(KeyCode.E))
        {
            OpenPack();
        }
    }

    private void OpenPack()
    {
        // Set before any spawning, so a later frame cannot open the pack again while it lingers
        // during the one-second destroy delay.
        opened = true;
        QuaveVik.Instance?.Log("Player opened a Pack of Cards.");

        var spawnOrder = new List<string> {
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

        var rng = new System.Random();

        // Fisher-Yates shuffle of the spawn order
        int n = spawnOrder.Count;
        while (n > 1)
        {
            n--;
            // j runs from 0 to n inclusive, so an element may stay in place. With ten names the
            // loop makes nine swaps.
            int j = rng.Next(n + 1);
            string tmp = spawnOrder[j];
            spawnOrder[j] = spawnOrder[n];
            spawnOrder[n] = tmp;
        }

        // Roll each slot of the shuffled order independently
        for (int i = 0; i < spawnOrder.Count; i++)
        {
            string card = spawnOrder[i];

            float chance;
            // The mcard check comes first, so mcard keeps 20% wherever the shuffle puts it. Any
            // other name gets its chance from its slot: for example, cc at index 2 gets 7.5% and
            // at index 5 gets 10%.
            if (card == "mcard")
                chance = 0.2f; // mcard special is fixed 20%
            else if (i == 0)
                chance = 0.05f;
            else if (i == 1 || i == 2)
                chance = 0.075f;
            else
                chance = 0.10f;

            // Random.value lies in [0,1], so a chance of 0.1 passes on about one roll in ten. Each
            // slot rolls independently, so one pack can yield no cards or several.
            bool doSpawn = Random.value <= chance;

            if (!doSpawn)
            {
                QuaveVik.Instance?.Log($"Card {card} skipped (roll > {chance}).");
                continue;
            }

            if (card == "mcard")
            {
                // Special effect: spawn a random monster instead of a card
                bool spawned = TrySpawnRandomMonster();
                if (spawned) QuaveVik.Instance?.Log("mcard effect: spawned random monster.");
                else QuaveVik.Instance?.LogWarn("mcard effect: no monster prefab found to spawn.");
                continue;
            }

            // A name whose bundle or prefab failed to load is skipped with a warning instead of
            // throwing.
            if (QuaveVik.Instance != null && QuaveVik.Instance.cardPrefabs.ContainsKey(card))
            {
                var prefab = QuaveVik.Instance.cardPrefabs[card];
                // The spawn point sits half a unit above the pack plus up to 0.3 units of random
                // jitter, so several cards do not overlap exactly.
                Vector3 spawnPos = transform.position + Vector3.up * 0.5f + Random.insideUnitSphere * 0.3f;
                Instantiate(prefab, spawnPos, Quaternion.identity);
                QuaveVik.Instance?.Log($"Spawned card {card} at {spawnPos}.");
            }
            else
            {
                QuaveVik.Instance?.LogWarn("Card prefab not available: " + card);
            }
        }

        // Pack opening behaviour: make the pack disappear
        // Disable colliders / renderers so it's picked up / no longer usable
        var colliders = GetComponents<Collider>();
        // Colliders and the renderer are turned off at once, so the pack vanishes and stops
        // interacting before the delayed Destroy runs.
        foreach (var c in colliders) c.enabled = false;

        var renderer = GetComponent<Renderer>();
        if (renderer) renderer.enabled = false;

        // finally destroy self after short delay to let spawns instantiate
        Destroy(gameObject, 1f);
    }

    /// <summary>
    /// Scans every loaded GameObject for a lowercase name containing enemy, monster or spawner. It
    /// instantiates one match at random half a unit above the pack. It returns false only when
    /// nothing matches.
    /// </summary>
    private bool TrySpawnRandomMonster()
    {
        // Look for game objects whose name suggests they're enemies / monster prefabs
        var candidates = Resources.FindObjectsOfTypeAll<GameObject>()
            .Where(g => g.name.ToLower().Contains("enemy") || g.name.ToLower().Contains("monster") || g.name.ToLower().Contains("spawner"))
            .ToArray();

        if (candidates.Length == 0) return false;

        var prefab = candidates[Random.Range(0, candidates.Length)];
        Vector3 spawnPos = transform.position + Vector3.up * 0.5f;
        Instantiate(prefab, spawnPos, Quaternion.identity);
        return true;
    }
}
