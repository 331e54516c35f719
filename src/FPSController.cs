/*
 * Moves a CharacterController from the keyboard axes with walk or run speed, jumping and built-up
 * gravity, and turns the body for yaw and the camera for pitch from the mouse. canMove, set
 * through SetFPSController together with the cursor lock, gates all input; gravity and Move still
 * run while it is off. When the controller hits a non-kinematic rigidbody, it pushes that body
 * horizontally.
 */
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class FPSController : MonoBehaviour
{
    public float walkingSpeed = 7.5f;
    public float runningSpeed = 11.5f;
    public float jumpSpeed = 8.0f;
    public float gravity = 20.0f;
    public float lookSpeed = 2.0f;
    public float lookXLimit = 45.0f;
    public float pushPower = 2.0f;

    Vector3 moveDirection = Vector3.zero;

    [HideInInspector]
    public bool canMove = true;

    public Camera playerCamera;
    private CharacterController characterController;
    /// <summary>
    /// Camera pitch in degrees, built up across frames and kept within ±lookXLimit.
    /// </summary>
    private float rotationX = 0;

    private Transform transform;
    private Transform playerCameraTransform;

    void Start()
    {
        characterController = GetComponent<CharacterController>();
        transform = GetComponent<Transform>();
        playerCameraTransform = playerCamera.GetComponent<Transform>();

        // Lock cursor
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        if (body == null || body.isKinematic)
        {
            return;
        }

        // Skips hits while the controller moves downward more steeply than -0.3, such as landing
        // on a body, so only side contacts push it.
        if (hit.moveDirection.y < -0.3)
        {
            return;
        }

        // Drops the vertical part so pushes stay horizontal; the body's velocity is replaced, not
        // added to.
        Vector3 pushDirection = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

        body.velocity = pushDirection * pushPower;
    }

    public void SetFPSController(bool state)
    {
        if (state)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }

        // Enabled means a locked, hidden cursor; disabled frees the cursor and shows it for the
        // UI.
        Cursor.visible = !state;
        canMove = state;
    }

    public void ResetRotation(bool isControllerEnabled)
    {
        // With the controller enabled, only the body's tilt is removed and its yaw is kept;
        // otherwise only the camera pitch and the stored pitch angle are reset to zero.
        if (isControllerEnabled)
        {
            transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0);
            return;
        }

        playerCameraTransform.localRotation = Quaternion.identity;
        rotationX = 0;
    }

    void Update()
    {
        // Recalculate move direction based on axes
        Vector3 forward = transform.TransformDirection(Vector3.forward);
        Vector3 right = transform.TransformDirection(Vector3.right);
        // Press Left Shift to run
        bool isRunning = Input.GetKey(KeyCode.LeftShift);
        float curSpeedX = canMove ? (isRunning ? runningSpeed : walkingSpeed) * Input.GetAxis("Vertical") : 0;
        float curSpeedY = canMove ? (isRunning ? runningSpeed : walkingSpeed) * Input.GetAxis("Horizontal") : 0;
        // The vertical speed is saved because the next line rebuilds moveDirection from input
        // alone, while gravity and jumps build up in y across frames.
        float movementDirectionY = moveDirection.y;
        moveDirection = (forward * curSpeedX) + (right * curSpeedY);

        // A jump sets the vertical speed only on the frame Space is pressed while grounded, so
        // holding Space does not repeat it.
        if (Input.GetKeyDown(KeyCode.Space) && canMove && characterController.isGrounded)
        {
            moveDirection.y = jumpSpeed;
        }
        else
        {
            moveDirection.y = movementDirectionY;
        }

        // Apply gravity. Gravity is multiplied by deltaTime twice (once here, and once below
        // when the moveDirection is multiplied by deltaTime). This is because gravity should be applied
        // as an acceleration (ms^-2)
        if (!characterController.isGrounded)
        {
            moveDirection.y -= gravity * Time.deltaTime;
        }

        // Move the controller
        characterController.Move(moveDirection * Time.deltaTime);

        // Player and Camera rotation
        if (canMove)
        {
            rotationX += -Input.GetAxis("Mouse Y") * lookSpeed;
            // With lookSpeed 2 and Mouse Y at 1, rotationX drops by 2 each frame until it stops at
            // -45.
            rotationX = Mathf.Clamp(rotationX, -lookXLimit, lookXLimit);
            playerCameraTransform.localRotation = Quaternion.Euler(rotationX, 0, 0);
            transform.rotation *= Quaternion.Euler(0, Input.GetAxis("Mouse X") * lookSpeed, 0);
        }
    }
}
