/*
 * Turns a click on a map object into a camera zoom onto that object. Click acts only when the map
 * is unzoomed and accepting input; it then hides this object's renderer and collider. It also
 * subscribes to MenuMapController.onZoomOut to re-enable the collider, and ZoomOut clears that
 * event after firing it, so each subscription runs once.
 */
using UnityEngine;

public class LocationZoomButton : MonoBehaviour, IClickable
{
    public float camSize;

    private Renderer _rendererCache;
    private Collider _colliderCache;

    private Renderer rendererCache {
        get {
            if (_rendererCache == null)
            {
                _rendererCache = GetComponent<Renderer>();
            }
            return _rendererCache;
        }
    }

    private Collider colliderCache {
        get {
            if (_colliderCache == null)
            {
                _colliderCache = GetComponent<Collider>();
            }
            return _colliderCache;
        }
    }

    public void Click()
    {
        if (!MenuMapController.instance.isZoomed && MenuMapController.instance.inputEnabled)
        {
            MenuMapController.instance.ZoomIn(transform.position, camSize);
            rendererCache.enabled = false;
            colliderCache.enabled = false;
            MenuMapController.instance.onZoomOut += () => colliderCache.enabled = true;
        }
    }
}
