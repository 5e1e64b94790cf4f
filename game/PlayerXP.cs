/*
 * Logs each XP gain and forwards the amount to the shared GameManager instance.
 */
using UnityEngine;

public class PlayerXP : MonoBehaviour
{
    public void AddXP(int amount)
    {
        Debug.Log($"Player gained {amount} XP!");
        GameManager.Instance.AddXP(amount);
    }
}
