/*
 * Caches Camera.main, querying again only while the cache is null or its camera has been
 * destroyed.
 */
using UnityEngine;

public class CameraCache
{
    static Camera _camera;

    public static Camera mainCamera
    {
        get
        {
            if (_camera == null)
            {
                _camera = Camera.main;
            }

            return _camera;
        }
    }
}
