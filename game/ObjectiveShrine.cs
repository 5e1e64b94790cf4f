using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectiveShrine : MonoBehaviour, IObjectiveInfo
{
    [Tooltip("Minimum number of orbs the shrine can spawn.")]
    public int minOrbCount = 2;
    [Tooltip("Maximum number of orbs the shrine can spawn.")]
    public int maxOrbCount = 5;

    [HideInInspector]
    public int orbCount;
    public float activationRadius = 5f;
    public float orbLaunchDelay = 0.5f;
    public float orbLaunchSpeed = 6f;
    [Header("Shrine Settings")]
    public GameObject orbPrefab;

    private Transform player;
    private bool activated;

    [Header("Orb Management")]
    public List<ShrineOrb> spawnedOrbs = new List<ShrineOrb>();

    private int returnedOrbs = 0;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player")?.transform;

        // 🎲 Randomly pick the number of orbs this shrine will spawn
        orbCount = Random.Range(minOrbCount, maxOrbCount + 1);

        Debug.Log($"ObjectiveShrine initialized: spawning {orbCount} orbs.");
    }

    void Update()
    {
        // activated is set right after the coroutine starts, so orbs launch once, the first time
        // the player comes within activationRadius.
        if (!activated && player)
        {
            float dist = Vector2.Distance(player.position, transform.position);
            if (dist <= activationRadius)
            {
                StartCoroutine(LaunchOrbs());
                activated = true;
            }
        }
    }

    IEnumerator LaunchOrbs()
    {
        // 🔍 Find all orb target points in the scene named "ObjSpawn"
        Transform[] allTransforms = FindObjectsOfType<Transform>();
        List<Transform> targets = new List<Transform>();

        // Collect only objects whose name is "ObjSpawn"
        foreach (Transform t in allTransforms)
        {
            if (t.name.Equals("ObjSpawn"))
                targets.Add(t);
        }

        // Remove the shrine itself if accidentally named the same
        targets.RemoveAll(t => Vector3.Distance(t.position, transform.position) < 1f);
        // A scene with fewer targets than the rolled count launches, and waits for, one orb each.
        orbCount = Mathf.Min(orbCount, targets.Count);

        // Launch one orb per available target
        for (int i = 0; i < orbCount; i++)
        {
            // Pick a random target
            Transform target = targets[Random.Range(0, targets.Count)];
            // Each target is removed once chosen, so no two orbs share a destination.
            targets.Remove(target); // prevent duplicates

            // Spawn orb near the shrine
            Vector3 spawnPos = transform.position + Vector3.up * 1.5f + (Vector3)Random.insideUnitSphere * 0.5f;
            GameObject orbObj = Instantiate(orbPrefab, spawnPos, Quaternion.identity);
            ShrineOrb orb = orbObj.GetComponent<ShrineOrb>();

            // Passing the shrine transform lets the orb report back through OnOrbReturned.
            orb.Init(target.position, transform, orbLaunchSpeed);
            AudioManager.Instance.PlayGlobalSFX(GlobalSound.LaunchOrb);
            spawnedOrbs.Add(orb);


            // 🕒 Wait before spawning next orb
            yield return new WaitForSeconds(orbLaunchDelay);
        }

        Debug.Log($"🌀 Shrine launched {orbCount} orb(s)!");
    }
    
    /// <summary>
    /// Completion compares returns against orbCount, which LaunchOrbs lowers to the number of
    /// targets when they run short.
    /// </summary>
    public void OnOrbReturned()
    {
        returnedOrbs++;

        Debug.Log($"✨ Orb returned ({returnedOrbs}/{orbCount})");

        // Once an orb gets back, play the ReturnOrb sound
         AudioManager.Instance.PlayGlobalSFX(GlobalSound.ReturnOrb);


        // Uses >= with no completed flag, so each extra call after reaching the count grants XP
        // again.
        if (returnedOrbs >= orbCount)
        {
            CompleteObjective();
        }
    }

    void CompleteObjective()
    {
        Debug.Log("Shrine objective complete!");
        FindObjectOfType<ObjectiveManager>()?.GrantObjectiveXP(ObjectiveNames.Shrine);
        AudioManager.Instance.PlayGlobalSFX(GlobalSound.CompleteObjective);

    }
    
    public ObjectiveNames Name()
    {
        return ObjectiveNames.Shrine;
    }

    public string StatusText()
    {
        return $"Shrine: {returnedOrbs}/{orbCount} orbs returned";
    }

    public Transform Transform()
    {
        return transform;
    }
}
