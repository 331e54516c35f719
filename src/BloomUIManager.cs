/*
 * Binds a settings panel's sliders, dropdown and buttons to a BloomEffect, so moving a control
 * writes its rounded value straight into the effect and shows it on the control's label. Start
 * first records the effect's current values as defaults. It then sets each slider's range,
 * attaches its listener and finally assigns the starting value, so the listener pushes that value
 * through. The UI scale slider also resizes the ProjectileDemoUIManager panel. Hotkeys are read
 * only while UIManager.b_enableHotkeys is set, and EscapeMenu clears that flag while its menu is
 * open.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BloomUIManager : MonoBehaviour
{
    [SerializeField] private BloomEffect bloomEffect;
    
    [SerializeField] private ProjectileDemoUIManager projectileDemoUIManager;

    [Space(10f)]
    [SerializeField] private SettingsController blurIterations;
    [SerializeField] private SettingsController threshold;
    [SerializeField] private SettingsController softThreshold;
    [SerializeField] private SettingsController intensity;

    [Space(10f)]
    [SerializeField] private SettingsController attenuation;
    [SerializeField] private SettingsController attenuationDistanceScale;
    [SerializeField] private SettingsController maxBloomReduction;
    
    [Space(10f)]
    [SerializeField] private SettingsController uiScale;

    [Space(10f)]
    [SerializeField] private TMP_Dropdown viewModeDropdown; 
    
    [Space(10f)]
    [SerializeField] private Button xButton;
    [SerializeField] private Button defaultsButton;
    
    //Private vars
    private int defaultBlurIterations;
    /// <summary>
    /// These hold the effect's values as read in Start, before any slider has written to the
    /// effect; the defaults button assigns them back to the sliders.
    /// </summary>
    private float defaultThreshold;
    private float defaultSoftThreshold;
    private float defaultIntensity;
    private float defaultAttenuation;
    private float defaultAttenuationDistanceScale;
    private float defaultMaxBloomReduction;

    private RectTransform rectTransform;
    private CanvasGroup canvasGroup;

    /// <summary>
    /// Cached in Awake because every scene object's Awake runs before any Start, so
    /// ProjectileDemoUIManager's own rectTransform is already set when the UI scale listener calls
    /// its SetScale during Start.
    /// </summary>
    private void Awake()
	{
        rectTransform = GetComponent<RectTransform>();
        canvasGroup = GetComponent<CanvasGroup>();
    }

	private void Start()
	{
        //Set reference values
        defaultBlurIterations = bloomEffect.iterations;
        // Read before the sliders are set up, because once a listener is attached, assigning the
        // slider writes back into the effect after clamping. For example, a threshold of 3 would
        // be clamped to the slider's maximum of 2 and stored as 2.
        defaultThreshold = bloomEffect.threshold;
        defaultSoftThreshold = bloomEffect.softThreshold;
        defaultIntensity = bloomEffect.intensity;
        defaultAttenuation = bloomEffect.attenuation;
        defaultAttenuationDistanceScale = bloomEffect.attenuationDistanceScale;
        defaultMaxBloomReduction = bloomEffect.maxBloomReduction;

        //Setup Sliders
        blurIterations.slider.wholeNumbers = true;
        // wholeNumbers keeps the slider on integers, so the (int) cast in the listener never drops
        // a fraction.
        blurIterations.slider.minValue = 0f;
        blurIterations.slider.maxValue = 20f;
        blurIterations.slider.onValueChanged.AddListener(delegate (float value)
        {
            bloomEffect.iterations = (int)value;
            blurIterations.valueDisplay.SetText(value.ToString(),true);
        });
        // Assigned after AddListener so that, when this changes the slider's value, the listener
        // runs and fills in the label; the slider clamps the value to 0..20.
        blurIterations.slider.value = bloomEffect.iterations;

        threshold.slider.minValue = 0f;
        threshold.slider.maxValue = 2f;
        threshold.slider.onValueChanged.AddListener(delegate (float value)
        {
            // Rounds to two decimals before storing: 0.456 becomes Mathf.Round(45.6) / 100 = 0.46,
            // so the effect and the label get the same value.
            float t_value = Mathf.Round(value * 100f) / 100f;
            bloomEffect.threshold = t_value;
            threshold.valueDisplay.SetText(t_value.ToString(),true);
        });
        threshold.slider.value = bloomEffect.threshold;

        softThreshold.slider.minValue = 0f;
        softThreshold.slider.maxValue = 1f;
        softThreshold.slider.onValueChanged.AddListener(delegate (float value)
        {
            float t_value = Mathf.Round(value * 100f) / 100f;
            bloomEffect.softThreshold = t_value;
            softThreshold.valueDisplay.SetText(t_value.ToString(),true);
        });
        softThreshold.slider.value = bloomEffect.softThreshold;

        intensity.slider.minValue = 0f;
        intensity.slider.maxValue = 10f;
        intensity.slider.onValueChanged.AddListener(delegate (float value)
        {
            float t_value = Mathf.Round(value * 100f) / 100f;
            bloomEffect.intensity = t_value;
            intensity.valueDisplay.SetText(t_value.ToString(),true);
        });
        intensity.slider.value = bloomEffect.intensity;

        attenuation.slider.minValue = 0f;
        attenuation.slider.maxValue = 1f;
        attenuation.slider.onValueChanged.AddListener(delegate (float value)
        {
            float t_value = Mathf.Round(value * 100f) / 100f;
            bloomEffect.attenuation = t_value;
            attenuation.valueDisplay.SetText(t_value.ToString(),true);
        });
        attenuation.slider.value = bloomEffect.attenuation;

        attenuationDistanceScale.slider.minValue = 0f;
        attenuationDistanceScale.slider.maxValue = 10f;
        attenuationDistanceScale.slider.onValueChanged.AddListener(delegate (float value)
        {
            float t_value = Mathf.Round(value * 100f) / 100f;
            bloomEffect.attenuationDistanceScale = t_value;
            attenuationDistanceScale.valueDisplay.SetText(t_value.ToString(),true);
        });
        attenuationDistanceScale.slider.value = bloomEffect.attenuationDistanceScale;

        maxBloomReduction.slider.minValue = 0f;
        maxBloomReduction.slider.maxValue = 1f;
        maxBloomReduction.slider.onValueChanged.AddListener(delegate (float value)
        {
            float t_value = Mathf.Round(value * 100f) / 100f;
            bloomEffect.maxBloomReduction = t_value;
            maxBloomReduction.valueDisplay.SetText(t_value.ToString(),true);
        });
        maxBloomReduction.slider.value = bloomEffect.maxBloomReduction;

        uiScale.slider.minValue = 0.5f;
        uiScale.slider.maxValue = 1f;
        uiScale.slider.onValueChanged.AddListener(delegate (float value)
        {
            // The UI scale rounds to tenths instead, for example 0.73 becomes 0.7, and scales this
            // panel evenly on all three axes.
            float t_value = Mathf.Round(value * 10f) / 10f;
            rectTransform.localScale = new Vector3(t_value,t_value,t_value);
            // Keeps the projectile demo panel at the same scale as this one.
            projectileDemoUIManager.SetScale(t_value);
            uiScale.valueDisplay.SetText(t_value.ToString(),true);
        });
        // 0.7 is a fixed starting scale rather than a value read from anywhere, and the defaults
        // button returns to the same number.
        uiScale.slider.value = 0.7f;

        //Setup Dropdown
        viewModeDropdown.onValueChanged.AddListener(delegate (int value)
        {
            // The dropdown's option index is passed directly as the view mode, so the order of the
            // options decides which mode each entry selects.
            bloomEffect.ChangeViewMode(value);
        });
        
        //Setup Buttons
        xButton.onClick.AddListener(delegate ()
        {
            UIManager.manager.SetSettingsPanelState(false,canvasGroup);
        });

        defaultsButton.onClick.AddListener(delegate ()
        {
            // The sliders are assigned rather than the effect, so the same listeners update both
            // the effect and the labels.
            blurIterations.slider.value = defaultBlurIterations;
            threshold.slider.value = defaultThreshold;
            softThreshold.slider.value = defaultSoftThreshold;
            intensity.slider.value = defaultIntensity;
            attenuation.slider.value = defaultAttenuation;
            attenuationDistanceScale.slider.value = defaultAttenuationDistanceScale;
            maxBloomReduction.slider.value = defaultMaxBloomReduction;
            uiScale.slider.value = 0.7f;
        });
    }

    private void Update()
	{
        // All hotkeys are ignored while the flag is off; EscapeMenu clears it while its menu is
        // shown.
        if(!UIManager.b_enableHotkeys) return;

        if(Input.GetKeyDown(KeyCode.Q))
		{
            UIManager.manager.ToggleSettingsPanelMode(canvasGroup);
        }

        if(Input.GetKeyDown(KeyCode.Alpha1) || Input.GetKeyDown(KeyCode.Keypad1))
		{
            // Setting the dropdown value fires its listener when the index changes, so keys 1 to 3
            // switch the view mode the same way as picking from the list.
            viewModeDropdown.value = 0;
        }

        if(Input.GetKeyDown(KeyCode.Alpha2) || Input.GetKeyDown(KeyCode.Keypad2))
		{
            viewModeDropdown.value = 1;
        }

        if(Input.GetKeyDown(KeyCode.Alpha3) || Input.GetKeyDown(KeyCode.Keypad3))
		{
            viewModeDropdown.value = 2;
        }
    }
}
