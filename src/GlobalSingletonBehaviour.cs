using UnityEngine;

/// <summary>
/// One live instance of T per process: instance finds it in the scene or creates a GameObject holding
/// it, kept across scene loads. A second copy destroys itself on Awake.
/// </summary>
public class GlobalSingletonBehaviour<T> : MonoBehaviour where T : GlobalSingletonBehaviour<T>
{
    public static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Starts the singleton now (it is otherwise made on first use); logs it when showLog.
    /// </summary>
    public static T Run(bool showLog)
    {
        if (showLog)
        {
            Debug.Log(typeof(T).Name + ": run");
        }
        return instance;
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = (T)this;
        DontDestroyOnLoad(gameObject);
        DoAwake();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            DoDestroy();
            _instance = null;
        }
    }

    /// <summary>
    /// Gives up the instance: destroys its GameObject, or only this component when destroyGameObject is
    /// false; the next instance read creates a new one.
    /// </summary>
    public void Release(bool destroyGameObject)
    {
        if (destroyGameObject)
        {
            Destroy(gameObject);
        }
        else
        {
            Destroy(this);
        }
    }

    protected virtual void DoAwake() { }

    protected virtual void DoDestroy() { }
}
