/*
 * Escape opens and closes a menu, turning the player controller and hotkeys off while it is open;
 * Resume reverses both and Quit exits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class EscapeMenu : MonoBehaviour
{
    [SerializeField] private FPSController playerController;

    [SerializeField] private GameObject escapeMenuParent;
    
    [SerializeField] private Button resumeButton;
    [SerializeField] private Button quitButton;

    private void Start()
	{
        //Setup Buttons
        resumeButton.onClick.AddListener(delegate ()
        {
            escapeMenuParent.SetActive(false);
            playerController.SetFPSController(true);
            UIManager.b_enableHotkeys = true;
        });

        quitButton.onClick.AddListener(delegate ()
        {
            Application.Quit();
        });
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // When the menu is closed and another panel is open, Escape only closes those panels,
            // so one press closes a panel and the next opens the menu.
            if(!escapeMenuParent.activeSelf && UIManager.manager.CheckForOpenMenus())
            {
                UIManager.manager.TurnOffAllMenus();
                return;
            }

            // Reads activeSelf before toggling, so closing an open menu re-enables the controller
            // and opening a closed one disables it.
            playerController.SetFPSController(escapeMenuParent.activeSelf);
            escapeMenuParent.SetActive(!escapeMenuParent.activeSelf);
            UIManager.b_enableHotkeys = !escapeMenuParent.activeSelf;
        }
    }
}
