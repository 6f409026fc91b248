using UnityEngine;

public class Scale : MonoBehaviour
{
    private readonly float ChangeSpeed = 10f;
    private readonly float maximum = 100f;
    private readonly float minmum = 0.1f;
    private void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") != 0)
        {
            // The clamp runs before the scroll step, so one step can take the size past the limits
            // until the next scroll.
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize,minmum,maximum);
            Camera.main.orthographicSize = Camera.main.orthographicSize - Input.GetAxis("Mouse ScrollWheel") * ChangeSpeed ;
        }
    }
}
