using UnityEngine;

/// <summary>
/// The main camera: its view edges, and the target it follows (the hero by default).
/// </summary>
public class MainCameraScript : MonoBehaviour
{
    private static MainCameraScript _Instance = null;

    private Camera MyCamera;
    private Transform TargetT;
    private float LerpFactor;
    private float OffsetX;

    public static MainCameraScript Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = (MainCameraScript)FindObjectOfType(typeof(MainCameraScript));
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Half the view's width in world units.
    /// </summary>
    float HalfW
    {
        get { return MyCamera.orthographicSize * MyCamera.aspect; }
    }

    public float MinX
    {
        get { return transform.position.x - HalfW; }
    }

    public float MaxX
    {
        get { return transform.position.x + HalfW; }
    }

    public float ScreenH
    {
        get { return MyCamera.orthographicSize * 2f; }
    }

    void Awake()
    {
        MyCamera = GetComponent<Camera>();
    }

    void Start()
    {
        SetTarget(GameManager.Instance.HeroTransform, HelperData.CameraLerpFactor, HelperData.CameraDistanceFromHero);
    }

    public void SetPosition(float x)
    {
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }

    /// <summary>
    /// Follows the target, offsetX ahead of it; a null target leaves the camera where it is.
    /// </summary>
    public void SetTarget(Transform targetT, float lerpFactor, float offsetX)
    {
        TargetT = targetT;
        LerpFactor = lerpFactor;
        OffsetX = offsetX;
    }

    void LateUpdate()
    {
        if (TargetT != null)
        {
            SetPosition(Mathf.Lerp(transform.position.x, TargetT.position.x + OffsetX, LerpFactor));
        }
    }
}
