/*
 * Empty component that marks the pause menu's GameObject.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour { }
