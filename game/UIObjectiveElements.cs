/*
 * Draws the objective list as status text and places an edge-of-screen pointer for each objective
 * whose target is off screen. Awake maps objective names to icon templates and debug labels, and
 * Start caches the camera, the player and the screen geometry. Each objective change destroys and
 * rebuilds the pointers from the game manager's current objectives, adding a return-to-ship entry
 * once all are complete. Update rebuilds the text every frame and pairs objectives with pointers
 * by index, hiding a pointer when its target is visible or its objective is done.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pointer prefab component; OnObjectiveChanged fills its group and transform fields from its own
/// components when it creates the pointer.
/// </summary>
[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(CanvasGroup))]
public class UIObjectiveIndicator : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public RectTransform RectTransform;
    public GameObject IconObject;
}

public class UIObjectiveElements : MonoBehaviour
{
    [SerializeField]
    List<UIObjectiveIcon> _icons;
    Dictionary<ObjectiveNames, GameObject> _iconDict;
    Dictionary<ObjectiveNames, string> _debugTextDict;
    /// <summary>
    /// Half of the pointer prefab's size, so a pointer's center stays far enough in for the whole
    /// pointer to fit on screen.
    /// </summary>
    float _heightPad;
    float _widthPad;
    [SerializeField]
    float _edgePadding = 50f;

    Vector3 _screenCenter;
    GameObject _player;
    Camera _cam;

    /// <summary>
    /// The largest offset from screen center a pointer may take on each axis; SetScreenData sets
    /// both.
    /// </summary>
    float _maxDistX;
    float _maxDistY;

    TMP_Text _textMeshPro;

    List<IObjectiveInfo> _objectiveInfos;

    List<UIObjectiveIndicator> _indicators = new();

    [SerializeField]
    private UIObjectiveIndicator _indicatorPrefab;

    private void Awake()
    {
        _iconDict = new();
        _debugTextDict = new();

        foreach (var icon in _icons)
        {
            icon.IconObject.SetActive(false);
            _iconDict[icon.Name] = icon.IconObject;
            _debugTextDict[icon.Name] = icon.DebugText;
        }

        GameManager.OnObjectiveChanged += OnObjectiveChanged;
    }

    private void Start()
    {
        _textMeshPro = GetComponent<TMP_Text>();
        _cam = GameManager.Instance.Camera;
        _widthPad = _indicatorPrefab.GetComponent<RectTransform>().rect.width * 0.5f;
        _heightPad = _indicatorPrefab.GetComponent<RectTransform>().rect.height * 0.5f;
        _player = GameManager.Instance.Player;

        SetScreenData();
        GameManager.OnScreenSizeChanged += SetScreenData;

        OnObjectiveChanged();
    }

    private void Update()
    {
        if (!GameManager.Instance.AllObjectivesComplete)
        {
            // Fetched lazily only while objectives remain; once all are complete, the list built
            // by OnObjectiveChanged is kept.
            _objectiveInfos ??= GameManager.Instance.GetCurrentObjectivesInfo();
        }

        string text = "";
        foreach (var info in _objectiveInfos)
        {
            if (info == null) continue;
            text += info.StatusText() + '\n';

        }
        _textMeshPro.text = text;

        for (int i = 0; i < _objectiveInfos.Count && i < _indicators.Count; i++)
        {
            var ob = _objectiveInfos[i];
            var indic = _indicators[i];
            if (ob == null) continue;
            Vector3 targetPos = ob.Transform().position;

            if (TargetOnScreen(_cam, targetPos))
            {
                indic.CanvasGroup.alpha = 0;
                continue;
            }

            if (GameManager.Instance.CompleteObjectives.TryGetValue(ob.Name(), out bool complete)
                && complete)
            {
                indic.CanvasGroup.alpha = 0;
                continue;
            }

            indic.CanvasGroup.alpha = 1;

            Vector3 playerPos = _player.transform.position;

            // The direction runs from the player to the target in world space; it is flattened to
            // 2D and reused as a screen-space direction from the center.
            Vector3 dir = (Vector2)(targetPos - playerPos).normalized;

            // Ray cast to edges
            float tX;
            if (dir.x == 0)
            {
                tX = float.MaxValue;
            }
            else
            {
                tX = _maxDistX / Math.Abs(dir.x);
            }

            float tY;
            if (dir.y == 0)
            {
                tY = float.MaxValue;
            }
            else
            {
                tY = _maxDistY / Math.Abs(dir.y);
            }


            // Each t is how far along the direction the ray meets a vertical or horizontal edge,
            // and the smaller one marks the edge hit first; a zero component never limits.
            // Example: a 1920x1080 screen, padding 50 and a half pointer of 10 give limits 900 and
            // 480. Direction (0.6, 0.8) then gives 1500 and 600, so the pointer sits at center
            // plus (360, 480), on the top edge.
            float distMult = Math.Min(tX, tY);

            indic.RectTransform.position = _screenCenter + dir * distMult;
        }

    }

    private void OnObjectiveChanged()
    {
        // Every change starts from no pointers and rebuilds one per usable objective.
        foreach (var existingIndicator in _indicators)
        {
            Destroy(existingIndicator.gameObject);
        }

        _indicators.Clear();

        if (GameManager.Instance.AllObjectivesComplete)
        {
            _objectiveInfos.Add(new CustomObjectiveInfo(ObjectiveNames.GoToShip, "Go back to your ship!",
                GameManager.Instance.IntroShipController.transform));
        }
        else
        {
            _objectiveInfos = GameManager.Instance.GetCurrentObjectivesInfo();
        }

        foreach (var objective in _objectiveInfos)
        {
            if (objective == null)
            {
                Debug.LogError("Objective no longer exists!!");
                continue;
            }

            var indicator = Instantiate(_indicatorPrefab, transform);
            // An objective with no icon template gets no pointer.
            _iconDict.TryGetValue(objective.Name(), out GameObject iconObj);
            if (!iconObj)
            {
                Debug.LogError("Icon Object not set for " + iconObj);
                Destroy(indicator.gameObject);
                continue;
            }

            // Each pointer gets its own clone of the template icon, which must be activated
            // because Awake hides the templates.
            indicator.IconObject = Instantiate(iconObj, indicator.transform);

            var textMesh = indicator.IconObject.GetComponentInChildren<TMP_Text>(true);
            if (textMesh != null)
            {
                textMesh.text = _debugTextDict[objective.Name()];
            }

            indicator.IconObject.SetActive(true);

            indicator.RectTransform = indicator.GetComponent<RectTransform>();
            indicator.CanvasGroup = indicator.GetComponent<CanvasGroup>();

            _indicators.Add(indicator);
        }
    }

    private void SetScreenData()
    {
        _screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0);

        _maxDistX = _screenCenter.x - (_edgePadding + _widthPad);
        _maxDistY = _screenCenter.y - (_edgePadding + _heightPad);
    }
    public bool TargetOnScreen(Camera cam, Vector3 targetPos)
    {
        // Viewport coordinates run from 0 to 1 across the view, and z above zero means in front of
        // the camera, so points on the border count as off screen.
        Vector3 screenPoint = cam.WorldToViewportPoint(targetPos);

        bool onScreen = screenPoint.z > 0
                     && screenPoint.x > 0 && screenPoint.x < 1
                     && screenPoint.y > 0 && screenPoint.y < 1;
        return onScreen;
    }
    private void OnDestroy()
    {
        // Both events are static, so the handlers are removed here to stop calls into this
        // destroyed component.
        GameManager.OnObjectiveChanged -= OnObjectiveChanged;
        GameManager.OnScreenSizeChanged -= SetScreenData;
    }
}
