/*
 * Binds the projectile demo panel's toggle, sliders and buttons to a ProjectileShooter, writing
 * rounded slider values into it and showing them on each SettingsController label. Start captures
 * the shooter's fire delay, speed and spread as defaults before wiring the listeners. It then sets
 * each slider so that slider's listener pushes the value in. BloomUIManager drives this panel's
 * scale through SetScale, and E toggles the panel through UIManager while hotkeys are enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProjectileDemoUIManager : MonoBehaviour
{
    private const float panelFadeSpeed = 0.1f;

    [SerializeField] private ProjectileShooter projectileShooter;

    [Space(10f)]
    [SerializeField] private Button xButton;
    [SerializeField] private Toggle shootToggle;
    [SerializeField] private SettingsController fireDelay;
    [SerializeField] private SettingsController speed;
    [SerializeField] private SettingsController spread;
    [SerializeField] private SettingsController angle;
    [SerializeField] private Button defaultsButton;

    //Private vars
    private RectTransform rectTransform;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Captured in Start before any slider writes to the shooter; the angle has no stored default
    /// and uses the fixed value 5.
    /// </summary>
    private float defaultFireDelay;
    private float defaultSpeed;
    private float defaultSpread;

    private void Awake()
	{
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

	private void Start()
	{
        //Set reference values
        defaultFireDelay = projectileShooter.fireDelay;
        defaultSpeed = projectileShooter.speed;
        defaultSpread = projectileShooter.spread;

        //Setup Button events
        xButton.onClick.AddListener(delegate ()
        {
            UIManager.manager.SetSettingsPanelState(false,canvasGroup);
        });

        shootToggle.onValueChanged.AddListener(delegate (bool state)
        {
            projectileShooter.SetShootState(state);
        });

        //Setup Sliders
        fireDelay.slider.minValue = 0.01f;
        // The minimum of 0.01 keeps the delay above zero; values round to hundredths, so 0.257
        // becomes 0.26.
        fireDelay.slider.maxValue = 1f;
        fireDelay.slider.onValueChanged.AddListener(delegate (float value)
        {
            float t_value = Mathf.Round(value * 100f) / 100f;
            projectileShooter.fireDelay = t_value;
            fireDelay.valueDisplay.SetText(t_value.ToString(),true);
        });
        fireDelay.slider.value = projectileShooter.fireDelay;

        speed.slider.minValue = 0f;
        speed.slider.maxValue = 100f;
        speed.slider.onValueChanged.AddListener(delegate (float value)
        {
            // Speed, spread and angle round to tenths instead, so a speed of 42.36 becomes 42.4.
            float t_value = Mathf.Round(value * 10f) / 10f;
            projectileShooter.speed = t_value;
            speed.valueDisplay.SetText(t_value.ToString(),true);
        });
        speed.slider.value = projectileShooter.speed;

        spread.slider.minValue = 0f;
        spread.slider.maxValue = 1f;
        spread.slider.onValueChanged.AddListener(delegate (float value)
        {
            float t_value = Mathf.Round(value * 10f) / 10f;
            projectileShooter.spread = t_value;
            spread.valueDisplay.SetText(t_value.ToString(),true);
        });
        spread.slider.value = projectileShooter.spread;

        angle.slider.minValue = -60f;
        angle.slider.maxValue = 60f;
        angle.slider.onValueChanged.AddListener(delegate (float value)
        {
            float t_value = Mathf.Round(value * 10f) / 10f;
            // The angle is not kept as a field; SetAngle turns the shooter's parent directly.
            projectileShooter.SetAngle(t_value);
            angle.valueDisplay.SetText(t_value.ToString(),true);
        });
        // Starts at 5 degrees whatever the scene's current rotation is, and the defaults button
        // restores the same value.
        angle.slider.value = 5f;

        defaultsButton.onClick.AddListener(delegate ()
        {
            // Setting isOn fires the toggle's listener when the state changes, so firing resumes
            // through SetShootState.
            shootToggle.isOn = true;
            fireDelay.slider.value = defaultFireDelay;
            speed.slider.value = defaultSpeed;
            spread.slider.value = defaultSpread;
            angle.slider.value = 5f;
        });
	}

    /// <summary>
    /// Called from BloomUIManager's UI scale listener, so both panels share that slider's scale.
    /// </summary>
    public void SetScale(float scale)
	{
        rectTransform.localScale = new Vector3(scale,scale,scale);
	}
    
    private void Update()
    {
        if(!UIManager.b_enableHotkeys) return;

        if(Input.GetKeyDown(KeyCode.E))
		{
            UIManager.manager.ToggleSettingsPanelMode(canvasGroup);
        }
    }
}
