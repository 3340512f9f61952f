/*
 * Keeps an orthographic camera fitted to the screen shape, recomputing its size and vertical
 * position each frame, but only when the height-to-width ratio has changed.
 */
using UnityEngine;

public class CameraScaler : MonoBehaviour
{
	private float screenWidth = 2600;

	private Camera camera;

	private float ratio;

	private void Awake()
	{
		camera = GetComponent<Camera>();
		UpdateSize();
	}

	private void Update()
	{
		UpdateSize();
	}

	private void UpdateSize()
    {
		float dScreenRatio = (float)Screen.height / (float)Screen.width;

		if (ratio == dScreenRatio)
			return;

		ratio = dScreenRatio;

		// When taller than 16:9, the size is 13 times the ratio and y is 0 (a ratio of 2.0 gives
		// 26). Otherwise a straight line is used: 4:3 gives size 27.73 and y 5.28. Both branches
		// meet near size 23.11 and y 0 at 16:9.
		if (ratio > 16f / 9f)
		{
			float x = screenWidth * ratio;
			camera.orthographicSize = x / 200.0f;

			Vector3 position = camera.transform.localPosition;
			position.y = 0;
			camera.transform.localPosition = position;
		}
		else
		{
			camera.orthographicSize = -10.392f * ratio + 41.589f;
			Vector3 position = camera.transform.localPosition;
			position.y = -11.88f * ratio + 21.12f;
			camera.transform.localPosition = position;
		}
	}

}
