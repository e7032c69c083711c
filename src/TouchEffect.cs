/*
 * Keeps a single copy of a touch effect following the touch point while any touch is down, drawn
 * by this object's camera on top of the main camera, and destroys it half a second after release.
 * When dontDestroy is set, the first instance's parent survives scene loads and any later instance
 * removes its own parent.
 */
using System.Collections;
using UnityEngine;

public class TouchEffect : MonoBehaviour
{
    public GameObject effectTouch;
    private GameObject _touchGO;
    static TouchEffect _instance;
    public bool dontDestroy = true;


    void Awake()
    {
        if (!dontDestroy)
            return;

        if(_instance != null)
        {
            // Deactivated first because Destroy only takes effect at the end of the frame.
            gameObject.transform.parent.gameObject.SetActive(false);
            Destroy(gameObject.transform.parent.gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject.transform.parent.gameObject);
            _instance = this;
        }

    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            if (_touchGO)
            {
                Vector3 pz = gameObject.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
                // Only x and y follow the touch; z is fixed at 5.
                pz = new Vector3(pz.x, pz.y, 5f);
                _touchGO.transform.position = pz;
            }
            else
            {
                CreateTouchGO();
            }
        }

        if (Input.touchCount <= 0 && _touchGO != null)
        {
            StartCoroutine(DestroyTouchGO(_touchGO, 0.5f));
            // Clearing the reference lets the next touch create a new effect while the old one
            // waits out its delay.
            _touchGO = null;
        }
    }

    void CreateTouchGO()
    {
        gameObject.GetComponent<Camera>().orthographicSize = Camera.main.orthographicSize;
        gameObject.GetComponent<Camera>().depth = Camera.main.depth + 10f;
        // The main camera stops drawing the TransparentFX layer, so objects on that layer are not
        // drawn by the main camera.
        Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("TransparentFX"));

        Vector3 pz = gameObject.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        pz = new Vector3(pz.x, pz.y, 5f);
        effectTouch.transform.position = pz;

        _touchGO = Instantiate(effectTouch);
        _touchGO.transform.parent = gameObject.transform;
        _touchGO.transform.position = pz;
        _touchGO.SetActive(true);
    }

    IEnumerator DestroyTouchGO(GameObject go, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        Destroy(go);
        go = null;
    }
}
