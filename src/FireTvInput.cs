using System;
using UnityEngine;

/// <summary>
/// Boot scene object, kept across loads, that turns the Fire TV remote's keys into static events.
/// </summary>
public class FireTvInput : MonoBehaviour
{
    public static readonly Vector2 Left = new Vector2(-1f, 0f);
    public static readonly Vector2 Right = new Vector2(1f, 0f);

    /// <summary>
    /// Back: Escape pressed. Arrow: left or right pressed, with Left or Right. PointerUp: select
    /// (Return) released.
    /// </summary>
    public static event Action Back;
    public static event Action<Vector2> Arrow;
    public static event Action PointerUp;

    private static FireTvInput _instance;

    private void Awake()
    {
        // A second copy, from Boot loading again, removes itself so each key is raised once.
        if (_instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && Back != null)
        {
            Back();
        }
        if (Input.GetKeyDown(KeyCode.LeftArrow) && Arrow != null)
        {
            Arrow(Left);
        }
        if (Input.GetKeyDown(KeyCode.RightArrow) && Arrow != null)
        {
            Arrow(Right);
        }
        if (Input.GetKeyUp(KeyCode.Return) && PointerUp != null)
        {
            PointerUp();
        }
    }
}
