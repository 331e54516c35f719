/*
 * Pairs a slider with the text label that shows its value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour
{
    public Slider slider;
    public TextMeshProUGUI valueDisplay;
}
