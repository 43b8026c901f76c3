using UnityEngine;

/// <summary>
/// Sits on the virtual camera's Follow target, a child of CameraPos, and shakes the view by moving
/// itself around its parent; CameraTarget moves the parent.
/// </summary>
public class ScreenShake : MonoBehaviour
{
    public static ScreenShake Instance;

    /// <summary>
    /// World units of offset for each unit of intensity: 6 shakes up to 0.3 units each way.
    /// </summary>
    [SerializeField] private float unitsPerIntensity = 0.05f;

    private float intensity;
    private float shakeTime;

    void Awake()
    {
        Instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        if (shakeTime > 0f)
        {
            // Counted in real time, so a shake also ends while the game is paused.
            shakeTime -= Time.unscaledDeltaTime;
            float range = intensity * unitsPerIntensity;
            transform.localPosition = new Vector3(Random.Range(-range, range), Random.Range(-range, range), 0f);
        }
        else
        {
            transform.localPosition = Vector3.zero;
        }
    }

    public void shake(float intensity, float time)
    {
        this.intensity = intensity;
        shakeTime = time;
    }
}
