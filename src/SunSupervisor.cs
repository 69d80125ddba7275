/*
 * Moves a day-night cycle point from 0 to 1 and back to 0 each cycle, turns the sun to match and
 * keeps the point in PlayerPrefs. The second half of the cycle runs at timeMul × nightMultiplier.
 * Every frame it also sends unscaled time and wind to all shaders.
 */
using Common.Managers;
using UnityEngine;

public class SunSupervisor : MonoBehaviour
{
    private const string SUN_TIME_KEY = "sun.currentCuclePoint";
    public float lengthOfDay
    {
        get { return Common.Managers.Manager.Get<ModelManager>().daySettings.GetCycleLength(); }
    }

    public float nightMultiplier
    {
        get { return Common.Managers.Manager.Get<ModelManager>().daySettings.GetNightMultiplier(); }
    }
    public Vector4 wind;
    public GameObject sun;
    public Material skyboxMaterial;
    public float currentCyclePoint;
    public float zAngle;
    public float yAngle;
    public Vector3 axis;
    public float timeMul = 1f;
    public float minimalStep = 0.01f;

    private float lastStep;

    void Start()
    {
        currentCyclePoint = PlayerPrefs.GetFloat(SUN_TIME_KEY, 0.2f);
        skyboxMaterial = RenderSettings.skybox;
    }
    void Update()
    {
        // Converts frame time into a fraction of the cycle, e.g. a 600 s cycle moves the point
        // about 1/600 per second at timeMul 1.
        float cycleStep = (Time.deltaTime / lengthOfDay);
        cycleStep *= (currentCyclePoint < 0.5f ? timeMul : timeMul * nightMultiplier);
        currentCyclePoint += cycleStep;
        currentCyclePoint = Mathf.Clamp01(currentCyclePoint);
        // Because of the clamp, any overshoot past 1 is dropped and the cycle restarts at 0.
        if (currentCyclePoint >= 1f)
        {
            currentCyclePoint = lastStep = 0f;
        }

        // Rotation and saving happen only after the point has moved more than minimalStep, e.g.
        // about 100 times per cycle at 0.01.
        if ((currentCyclePoint - lastStep) > minimalStep)
        {
            lastStep = currentCyclePoint;
            sun.transform.rotation = Quaternion.AngleAxis(GetSunAngle(currentCyclePoint), axis);
            PlayerPrefs.SetFloat(SUN_TIME_KEY, currentCyclePoint);
        }

        Shader.SetGlobalFloat("_UnscaledTime", Time.unscaledTime);
        Shader.SetGlobalVector("_Wind", wind);
    }

    public void SetUnderwaterValue(float value)
    {
        Debug.LogError(value);
        skyboxMaterial.SetFloat("_Underwater", value);
    }
    private float GetSunAngle(float cyclePoint)
    {
        // Maps 0..0.5 to 0..180 degrees and 0.5..1 to 180..360, e.g. 0.75 gives 270.
        if (cyclePoint <= 0.5f)
        {
            return Mathf.LerpAngle(0f, 180f, cyclePoint*2);
        }
        else
        {
            return Mathf.LerpAngle(180, 360f, (cyclePoint-0.5f) * 2);
        }
    }
}
