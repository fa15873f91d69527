using UnityEngine;

/// <summary>
/// The local player's motor and movement state. LadderPlayer hands the player over with OnLadder while it moves
/// him along a ladder and back with OffLadder, passing the last ladder movement so it carries on.
/// </summary>
public class FPScontroller : MonoBehaviour
{
    [System.NonSerialized]
    public bool onLadder;
    [System.NonSerialized]
    public Vector3 velocity;

    private CharacterController controller;
    private Transform playerCamera;
    private bool crouching;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        playerCamera = GetComponentInChildren<Camera>(true).transform;
        // Online, another client's player is moved by that client.
        PhotonView view = GetComponent<PhotonView>();
        enabled = view == null || view.isMine;
    }

    /// <summary>
    /// Turns the player by the look input and tilts the camera (within 80 degrees up or down). Off a ladder it
    /// walks him in his facing at 6 units a second (9 running, both doubled by the room's double speed), jumps
    /// at 8 units a second upward when grounded (16 with double jump force), falls by a gravity of 20 and carries
    /// velocity (the ladder's last movement) until he lands; crouching halves the controller's height, feet kept.
    /// </summary>
    void Update()
    {
        transform.rotation = transform.rotation * Quaternion.Euler(0, GameInput.GetRotateAxisX(), 0);
        float pitch = playerCamera.localRotation.eulerAngles.x;
        playerCamera.localRotation = Quaternion.Euler(Mathf.Clamp((pitch > 180 ? pitch - 360 : pitch) - GameInput.GetRotateAxisY(), -80, 80), 0, 0);
        if (onLadder)
            return;

        if (crouching ? GameInput.GetStandupDown() : GameInput.GetCrouchDown())
        {
            crouching = !crouching;
            float height = controller.height;
            controller.height = crouching ? height / 2 : height * 2;
            transform.position += Vector3.up * (controller.height - height) / 2;
            GameInput.SetCrouchStandButtons(true, crouching);
        }

        if (controller.isGrounded)
            velocity = Vector3.up * (GameInput.GetButtonJump() ? (GameUtils.GetDoubleJumpForce() ? 16 : 8) : 0);
        velocity.y -= 20 * Time.deltaTime;
        float speed = (GameInput.GetRunInput() ? 9 : 6) * (GameUtils.GetDoubleSpeed() ? 2 : 1);
        Vector3 walk = transform.TransformDirection(new Vector3(GameInput.GetMoveAxisHorizontal(), 0, GameInput.GetMoveAxisVertical()));
        controller.Move((walk * speed + velocity) * Time.deltaTime);
    }

    void OnLadder()
    {
        onLadder = true;
        velocity = Vector3.zero;
    }

    void OffLadder(Vector3 ladderMovement)
    {
        onLadder = false;
        velocity = ladderMovement;
    }
}
