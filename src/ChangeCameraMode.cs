using UnityEngine;

/// <summary>
/// Camera control: while this is enabled the player's CameraGroundMovement runs; menus and dialogs
/// disable it.
/// </summary>
public class ChangeCameraMode : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<CameraGroundMovement>().enabled = true;
    }

    private void OnDisable()
    {
        GetComponent<CameraGroundMovement>().enabled = false;
    }
}
