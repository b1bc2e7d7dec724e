/*
 * Drives one dashboard gauge on a car. Start climbs the transform hierarchy to the nearest
 * CarController and caches the indicator's transform or TextMesh for the chosen indicator type.
 * Update then reads speed, RPM, gear or distance from that controller every frame and shows it as
 * a rotated needle, throttled text or a sliding bar. Speed is converted to miles when the unit
 * flag is off. That flag is read from DataController at start and kept current through its
 * speedUnitChanged event, which is subscribed only while the component is enabled.
 */
using UnityEngine;

public class Dashboard : MonoBehaviour
{
    public DashboardType dashboardType;
    public IndicatorType indicatorType;
    public GameObject indicatorObj;
    [Header("For Analog Indicator")]
    public float minAngle;
    /// <summary>
    /// For Bar indicators, minAngle and maxAngle act as the local X positions for zero and maxValue
    /// instead of angles.
    /// </summary>
    public float maxAngle = 180f;
    public float maxValue = 100f;

    private Transform analog;
    private TextMesh digital;
    private Transform bar;

    private float currentValue;
    private float nextUIUpdate;
    CarController carController;

    private bool speedUnitKMH = true;

    void Start()
    {
        Transform targetT = transform;

        // The gauge must sit on or under an object with a CarController, since this loop walks up
        // parents until it finds one.
        while (targetT.GetComponent<CarController>() == null)
        {
            targetT = targetT.parent;
        }

        carController = targetT.GetComponent<CarController>();

        if (indicatorType == IndicatorType.Analog)
        {
            analog = indicatorObj.transform;
        }
        else if (indicatorType == IndicatorType.Digital)
        {
            digital = indicatorObj.GetComponent<TextMesh>();
        }
        else if (indicatorType == IndicatorType.Bar)
        {
            bar = indicatorObj.transform;
        }

        // DataController.instance must already exist when Start runs.
        speedUnitKMH = DataController.instance.speedUnitKMH;
    }

    private void Update()
    {
        // currentSpeed is taken as km/h and is multiplied by kmToMilFactor only when miles are
        // selected.
        float speed = carController.currentSpeed * (speedUnitKMH ? 1f : GameConstants.kmToMilFactor);

        if (indicatorType == IndicatorType.Analog)
        {
            if (dashboardType == DashboardType.Speed)
            {
                // Lerp with deltaTime*10 closes a fraction of the remaining gap each frame,
                // smoothing jumps. At 60 fps that is about a sixth of the difference per frame.
                currentValue = Mathf.Lerp(currentValue, speed, Time.deltaTime * 10);
            }
            else if (dashboardType == DashboardType.Rpm)
            {
                currentValue = Mathf.Lerp(currentValue, carController.currentRPM, Time.deltaTime * 10);
            }

            // The needle angle is minAngle plus the value's share of the range. With minAngle 0,
            // maxAngle 180, maxValue 100 and a value of 50, this gives 90 degrees. The share is
            // not clamped, so values above maxValue turn past maxAngle.
            analog.localRotation = Quaternion.Euler(analog.localEulerAngles.x, analog.localEulerAngles.y, minAngle + (currentValue / maxValue) * (maxAngle - minAngle));
        }
        else if (indicatorType == IndicatorType.Digital)
        {
            // The text is rebuilt at most every 0.1 seconds rather than on every frame.
            if (nextUIUpdate < Time.time)
            {
                nextUIUpdate = Time.time + 0.1f;
                if (dashboardType == DashboardType.Speed)
                {
                    // Ceil rounds up, so a speed of 0.2 shows as 1.
                    digital.text = Mathf.Ceil(speed).ToString();
                }
                else if (dashboardType == DashboardType.Rpm)
                {
                    digital.text = Mathf.Ceil(carController.currentRPM).ToString();
                }
                else if (dashboardType == DashboardType.Gear)
                {
                    digital.text = carController.currentGear.ToString();
                }
                else if (dashboardType == DashboardType.Distance)
                {
                    digital.text = string.Format("{0:0.00}", carController.getDistance());
                }
            }
        }
        else if (indicatorType == IndicatorType.Bar)
        {
            float value = 0;

            if (dashboardType == DashboardType.Speed)
            {
                value = speed;
            }
            else if (dashboardType == DashboardType.Rpm)
            {
                value = carController.currentRPM;
            }
            else if (dashboardType == DashboardType.Gear)
            {
                value = carController.currentGear;
            }
            else if (dashboardType == DashboardType.Distance)
            {
                value = carController.getDistance();
            }

            // Mathf.Lerp clamps t to 0–1, so the bar stays between the two positions. For example,
            // a value of 150 with maxValue 100 pins the bar at maxAngle, unlike the analog needle.
            bar.localPosition = new Vector3(Mathf.Lerp(minAngle, maxAngle, value / maxValue), bar.localPosition.y, bar.localPosition.z);
        }
    }

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable means a disabled or destroyed gauge
    /// receives no unit changes.
    /// </summary>
    private void OnEnable()
    {
        DataController.speedUnitChanged += speedUnitChanged;
    }

    private void OnDisable()
    {
        DataController.speedUnitChanged -= speedUnitChanged;
    }

    private void speedUnitChanged(bool newUnit)
    {
        speedUnitKMH = newUnit;
    }
}
