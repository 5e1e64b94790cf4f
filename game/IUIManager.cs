using UnityEngine;

/// <summary>
/// MonoBehaviour with no behaviour.
/// </summary>
public class IUIManager : MonoBehaviour
{
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }
}
