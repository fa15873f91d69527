/*
 * Each GUI pass projects the point nameOffset above the object through the main camera and draws
 * the object's name centred there.
 */
using UnityEngine;

/// <summary>
/// Shows its object's name above it while enabled.
/// </summary>
public class DrawPlayerName : MonoBehaviour
{
    public Vector3 nameOffset = new Vector3(0, 2.2f, 0);

    void OnGUI()
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;

        Vector3 screenPos = cam.WorldToScreenPoint(transform.position + nameOffset);
        // A depth of zero or less means the point is behind the camera.
        if (screenPos.z <= 0)
            return;

        // GUI y runs downward and screen y upward, so y is flipped.
        GUI.Label(new Rect(screenPos.x - 50, Screen.height - screenPos.y - 10, 100, 20), gameObject.name);
    }
}
