/*
 * Stores an objective name, status text and transform given to the constructor and returns them
 * unchanged through the three IObjectiveInfo methods; the public fields can still be reassigned
 * later.
 */
using UnityEngine;

public class CustomObjectiveInfo : IObjectiveInfo
{
    public ObjectiveNames _name;
    public string _statusText;
    public Transform _transform;

    public CustomObjectiveInfo(ObjectiveNames name, string statusText, Transform transform)
    {
        _name = name;
        _statusText = statusText;
        _transform = transform;
    }
    public ObjectiveNames Name()
    {
        return _name;
    }
    public string StatusText()
    {
        return _statusText;
    }
    public Transform Transform()
    {
        return _transform;
    }
}
