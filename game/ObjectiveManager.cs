using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns the level's objectives and keeps their completion; each completed objective grants XP.
/// </summary>
public class ObjectiveManager : MonoBehaviour
{
    [SerializeField] private List<ObjectiveType> _objectives = new List<ObjectiveType>();
    /// <summary>
    /// Spawn point i places objective i; an objective without one spawns here.
    /// </summary>
    [SerializeField] private List<Transform> _spawnPoints = new List<Transform>();
    [SerializeField] private int _xpPerObjective = 25;

    public List<GameObject> spawnedObjectives = new List<GameObject>();
    public List<ObjectiveNames> activeObjectiveNames = new List<ObjectiveNames>();
    public Dictionary<ObjectiveNames, bool> CompleteObjectives = new Dictionary<ObjectiveNames, bool>();

    private void Awake()
    {
        for (int i = 0; i < _objectives.Count; i++)
        {
            Transform point = i < _spawnPoints.Count ? _spawnPoints[i] : transform;
            spawnedObjectives.Add(Instantiate(_objectives[i].prefab, point.position, Quaternion.identity));
            activeObjectiveNames.Add(_objectives[i].name);
            CompleteObjectives[_objectives[i].name] = false;
        }
    }

    public void GrantObjectiveXP(ObjectiveNames objective)
    {
        CompleteObjectives[objective] = true;
        GameManager.Instance.AddXP(_xpPerObjective);
        GameManager.Instance.AllObjectivesComplete = !CompleteObjectives.ContainsValue(false);
        GameManager.InvokeOnObjectiveChanged(true);
    }
}
