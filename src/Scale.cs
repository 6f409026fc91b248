using UnityEngine;

public class Scale : MonoBehaviour
{
    private readonly float ChangeSpeed = 10f;
    private readonly float maximum = 100f;
    private readonly float minimum = 0.1f;
    private void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // The clamp runs after the scroll step, so the size stays within the limits.
            Camera.main.orthographicSize = Camera.main.orthographicSize - Input.GetAxis("Mouse ScrollWheel") * ChangeSpeed ;
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize,minimum,maximum);
        }
    }
}
