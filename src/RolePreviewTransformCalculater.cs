/*
 * Maps a card position in -1..1 onto the lower arc of an ellipse with semi-axes A and B. It uses
 * |position| as depth and shrinks the scale as horizontal distance grows.
 */
using UnityEngine;

public class RolePreviewTransformCalculater : MonoBehaviour
{
	public float width;
	public float A;
	public float B;
	public float scaleMul;

	float CalcEllipseY(float x)
	{
        return B * ( 1.0f - Mathf.Sin(Mathf.Acos(x / A)) );
    }

	float CalcEllipseX(float y)
	{
        return A * Mathf.Cos(Mathf.Asin((B - y) / B));
    }

	public float ToNormalizedDelta(float delta)
	{
        return delta / width * 2.0f;
    }

	public void Calc(Transform trans, float position)
	{
        // Example: width 400, A 200, B 50 and position 1 give x 200, y 50, z 1, while position 0
        // gives x 0, y 0. A must be at least width/2, or Acos gets a ratio above 1 and returns
        // NaN.
        float x = width / 2.0f * position;
        float y = CalcEllipseY(x);
        float z = Mathf.Abs(position);
        trans.localPosition = new Vector3(x, y, z);

		// With x 200 and scaleMul 1000, the scale is 0.8.
		trans.localScale = Vector3.one * (1 - Mathf.Abs(x) / scaleMul);
	}
}
