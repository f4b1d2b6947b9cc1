using UnityEngine;

public class Skyrotate_Script : MonoBehaviour
{

    // Update is called once per frame
    void Update()
    {
        // Turns half a degree per second around the world up axis.
        transform.Rotate(Vector3.up * Time.deltaTime / 2);
    }
}
