/*
 * Fades out a full-screen mask when the scene starts, then turns on the hotkeys and, two seconds
 * later, fades the tutorial text. Two settings panels fade in or out through coroutines that step
 * their alpha once per fixed update. Opening a panel takes FPS control from the player, and
 * closing one gives it back only when neither panel is still interactable. The P key swaps the
 * player between the FPS controller and the animator, and Backspace reloads scene 0.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class UIManager : MonoBehaviour
{
  private const float panelFadeSpeed = 0.1f;
  [SerializeField]
  private FPSController playerController = null;
  [SerializeField]
  private Animator playerAnimator = null;
  [Space(10.0f)]
  [SerializeField]
  private Image fadeMask = null;
  [SerializeField]
  private TextMeshProUGUI tutorialText = null;
  [Space(10.0f)]
  [SerializeField]
  private CanvasGroup bloomUICanvasGroup;
  [SerializeField]
  private CanvasGroup projectileDemoCanvasGroup;
  public static bool b_enableHotkeys = false;
  public static UIManager manager = null;
  /// <summary>
  /// Only the first instance to wake is stored, so later copies never replace it.
  /// </summary>
  private void Awake()
  {
    if (manager == null)
    {
      manager = this;
    }
  }
  private void Start()
  {
    StartCoroutine(GameStartCoroutine());
  }
  public bool CheckForOpenMenus()
  {
    return bloomUICanvasGroup.interactable ||
           projectileDemoCanvasGroup.interactable;
  }
  public void TrySetFPSControl(bool state)
  {
    // Closing one panel while the other is still open leaves FPS control off.
    if (state && CheckForOpenMenus() == false)
    {
      playerController.SetFPSController(true);
    }
    else if (!state)
    {
      playerController.SetFPSController(false);
    }
  }
  public void TurnOffAllMenus()
  {
    SetSettingsPanelState(false, bloomUICanvasGroup);
    SetSettingsPanelState(false, projectileDemoCanvasGroup);
  }
  public void SetSettingsPanelState(bool state, CanvasGroup canvasGroup)
  {
    StartCoroutine(SetSettingsPanelStateCoroutine(state, canvasGroup));
  }
  public void ToggleSettingsPanelMode(CanvasGroup canvasGroup)
  {
    SetSettingsPanelState(!canvasGroup.interactable, canvasGroup);
  }
  private IEnumerator SetSettingsPanelStateCoroutine(bool state, CanvasGroup canvasGroup)
  {
    YieldInstruction waitForFixedUpdate = new WaitForFixedUpdate();
    // Interactable is set before fading, so CheckForOpenMenus and the loop's exit check see the
    // new state at once.
    canvasGroup.interactable = state;
    canvasGroup.blocksRaycasts = state;
    TrySetFPSControl(!state);
    float i;
    if (state == true)
    {
      // From alpha 0 in steps of 0.1, this takes about ten fixed updates. Alpha is then set to
      // exactly 1 because float sums can stop just short.
      for (i = canvasGroup.alpha; i < 1.0f; i += panelFadeSpeed)
      {
        canvasGroup.alpha = i;
        yield return waitForFixedUpdate;
        // A later call for this panel takes over the fade.
        if (canvasGroup.interactable != state)
        {
          yield break;
        }
      }
      canvasGroup.alpha = 1.0f;
    }
    else
    {
      for (i = canvasGroup.alpha; i > 0.0f; i -= panelFadeSpeed)
      {
        canvasGroup.alpha = i;
        yield return waitForFixedUpdate;
        // A later call for this panel takes over the fade.
        if (canvasGroup.interactable != state)
        {
          yield break;
        }
      }
      canvasGroup.alpha = 0.0f;
    }
  }
  private IEnumerator GameStartCoroutine()
  {
    YieldInstruction waitForFixedUpdate = new WaitForFixedUpdate();
    float i;
    // Steps of 0.6/18 ≈ 0.033 take about thirty fixed updates to clear the mask.
    for (i = 1.0f; i > 0.0f; i -= 0.6f / 18.0f)
    {
      Color col = fadeMask.color;
      col.a = i;
      fadeMask.color = col;
      yield return waitForFixedUpdate;
    }
    fadeMask.gameObject.SetActive(false);
    b_enableHotkeys = true;
    yield return new WaitForSeconds(2.0f);
    // Steps of 0.5/20 = 0.025 give about forty fixed updates of fading.
    for (i = 1.0f; i > 0.0f; i -= 0.5f / 20.0f)
    {
      Color col = tutorialText.color;
      col.a = i;
      tutorialText.color = col;
      yield return waitForFixedUpdate;
    }
  }
  private void Update()
  {
    if (b_enableHotkeys == false)
    {
      return;
    }
    if (Input.GetKeyDown(KeyCode.P))
    {
      // These lines read the controller's state before it is flipped, so the animator ends up on
      // exactly when the controller turns off.
      playerAnimator.enabled = playerController.enabled;
      playerController.ResetRotation(!playerController.enabled);
      playerController.SetFPSController(!playerController.enabled);
      playerController.enabled = !playerController.enabled;
    }
    // One reload a press; the reloaded scene turns the hotkeys on after its own fade.
    if (Input.GetKeyDown(KeyCode.Backspace))
    {
      b_enableHotkeys = false;
      UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }
  }
}
