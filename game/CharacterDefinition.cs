using System;
using UnityEngine;

/// <summary>
/// Sits on a character's visual prefab and carries that character's stats.
/// </summary>
public class CharacterDefinition : MonoBehaviour
{
    public CharacterData data;
}

[Serializable]
public class CharacterData
{
    public string characterName;
    public float moveSpeed;
    public int maxHealth;
}
