/*
 * Runs a flashing alarm as a singleton that survives scene loads. rollForAlarm starts an alarm
 * with a chance that grows on each activation. While the alarm runs, Update keeps the alarm text
 * and player light on and alternates the animator between "turnOn" and "turnOff" on two timers.
 * activateAlarm doubles LevelInfo's light-barrel chance and deactivateAlarm halves it back, so the
 * two must stay paired.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using URandom = UnityEngine.Random;

public class LightManager : MonoBehaviour
{
    public static LightManager LightInstance;

    // References
    private bool alarmActive;
    /// <summary>
    /// Counts down in scaled seconds; Update switches the light phase when it reaches 0.
    /// </summary>
    private float timeUntilAlarmSwitch;

    // flashing lights
    [SerializeField] public float alarmInactiveTime;
    [SerializeField] public float alarmActiveTime;

    // Component references
    private Animator animator;
    private Light2D lightComponent;

    // alarm stuff
    [field: SerializeField] public bool AlarmStateActive { get; private set; }
    [field: SerializeField] public Color AlarmColor { get; private set; }
    [field: SerializeField] public Color DefaultColor { get; private set; }
    [field: SerializeField] public Color AlarmGlobalColor { get; private set; }
    [SerializeField] private float alarmActivationChanceIncrement;
    [SerializeField] private bool CanRollAlarmOnStart;

    [field: SerializeField] public float AlarmActivationChance { get; private set; }
    /// <summary>
    /// Starts from CanRollAlarmOnStart and becomes true on every activation.
    /// </summary>
    public bool CanAlarmBeRolled { get; set; }
    private void Awake()
    {
        // this is a singleton object
        if (LightInstance == null) {
            LightInstance = this;
            DontDestroyOnLoad(this);
        }
        else if (LightInstance != this) {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        lightComponent = GetComponent<Light2D>();
        CanAlarmBeRolled = CanRollAlarmOnStart;
    }

    // Update is called once per frame
    void Update()
    {
        // The alarm text and player light are looked up by name and re-enabled every frame while
        // the alarm runs.
        if (AlarmStateActive) {
            GameObject.Find("Canvas").transform.Find("Alarm Text").gameObject.SetActive(true);
            GameObject.Find("hero1").transform.Find("PlayerLight").gameObject.SetActive(true);
            // With inactive 1 and active 0.5, the light stays dark 1 s after activation, then
            // turns on with a sound for 0.5 s, and repeats.
            if (timeUntilAlarmSwitch <= 0f) {
                if (alarmActive) {
                    animator.Play("turnOff");
                    timeUntilAlarmSwitch = alarmInactiveTime;
                }
                else {
                    SoundManager.Instance.playSound(SoundManager.Sound.alarm,GameObject.Find("hero1").transform.position);
                    animator.Play("turnOn");
                    timeUntilAlarmSwitch = alarmActiveTime;
                }
                alarmActive = !alarmActive;
            }
            timeUntilAlarmSwitch -= Time.deltaTime;
        }
    }

    public void activateAlarm() {
        SoundManager.Instance.playSound(SoundManager.Sound.activateAlarm,GameObject.Find("hero1").transform.position);
        AlarmStateActive = true;
        alarmActive = false;
        timeUntilAlarmSwitch = alarmInactiveTime;
        lightComponent.color = AlarmColor;
        animator.Play("turnOff");
        // Doubles the light-barrel chance; deactivateAlarm halves it back.
        LevelInfo.Instance.lightBarrelSpawnFactor *= 2;
        CanAlarmBeRolled = true;
        // Each alarm raises the next chance, clamped to 1, e.g. 0.2 plus 0.1 gives 0.3.
        AlarmActivationChance = Mathf.Clamp01(AlarmActivationChance + alarmActivationChanceIncrement);
    }

    /// <summary>
    /// Also called on every regular and final floor change, even with no alarm running; the barrel
    /// factor is halved only when an alarm ends.
    /// </summary>
    public void deactivateAlarm() {
        if (AlarmStateActive) {
            LevelInfo.Instance.lightBarrelSpawnFactor /= 2;
        }
        AlarmStateActive = false;
        lightComponent.color = new Color(1f, 1f, 1f);
        animator.Play("idle");
        GameObject.Find("Canvas").transform.Find("Alarm Text").gameObject.SetActive(false);
        GameObject.Find("hero1").transform.Find("PlayerLight").gameObject.SetActive(false);

    }

    public bool rollForAlarm() {
        // No roll while an alarm runs, so the barrel doubling cannot stack.
        if (!CanAlarmBeRolled || AlarmStateActive) {
            return false;
        }

        float roll = URandom.value;
        // Strict comparison, so a chance of 0 never starts an alarm.
        if (AlarmActivationChance > roll) {
            activateAlarm();
            return true;
        }
        return false;
    }

}
