using UnityEngine;

public enum ObjectiveNames
{
    /// <summary>
    /// None is the default value of an unset field, meaning no objective.
    /// </summary>
    None,
    Zone,
    KillEnemies,
    Payload,
    SimonSays,
    ZonePayload,
    Shrine,
    Defend,
    Crystal,
    GoToShip
}

/// <summary>
/// Serializable so prefab-per-objective pairs can be assigned in the Inspector.
/// </summary>
[System.Serializable]
public struct ObjectiveType
{
    public ObjectiveNames name;
    public GameObject prefab;
}

/// <summary>
/// For the Objectives UI, to grab important info about an objective 
/// </summary>
public interface IObjectiveInfo
{    
    /// <returns> This Objectives Name </returns>
    public ObjectiveNames Name();

    /// <returns> This Objectives Status as a string para </returns>
    public string StatusText();

    /// <returns> This Objectives Transform </returns>
    public Transform Transform();
    
}

/// <summary>
/// Pairs an objective kind with its on-screen icon; DebugText is only a label.
/// </summary>
[System.Serializable]
public struct UIObjectiveIcon
{
    public ObjectiveNames Name;
    public GameObject IconObject;
    public string DebugText;
}
