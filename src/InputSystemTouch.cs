/*
 * Turns a swipe of the first touch into a direction code. A swipe is measured from the position
 * where that touch began, and it fires at most once per touch. `Reset` cancels a swipe in
 * progress.
 */
using UnityEngine;

public class InputSystemTouch : InputSystem
{
    bool startCheck = false;
    Vector2 startPosition;

	/// <summary>
	/// Scales density-independent units by `dpi/160`: 30 dp at 320 dpi is 60 px.
	/// </summary>
	float ToPX(float dp)
	{
		return dp * (Screen.dpi / 160f);
	}

    protected override Code DoCheckInput()
    {
        if (Input.touchCount > 0) {
            Touch t = Input.GetTouch(0);
            Code inputCode;
            if (t.phase == TouchPhase.Began) {
                // Records where the gesture began; later `Moved` phases measure from here.
                startCheck = true;
                startPosition = t.position;
            }
            if (startCheck && t.phase == TouchPhase.Moved) {
                Vector2 delta = t.position - startPosition;
                inputCode = CheckDelta(delta);
                if (inputCode != Code.None) {
                    // Clearing the flag stops the same touch reporting again until a new touch
                    // begins.
                    startCheck = false;
                    return inputCode;
                }
            }
        }
        return Code.None;
    }

    protected override void DoReset()
    {
        startCheck = false;
    }

    /// <summary>
    /// Ignores moves shorter than `MinDistanceInDp` converted to pixels. Otherwise the dominant
    /// axis decides the direction, and ties go vertical: (-80, 20) past the threshold gives `Left`.
    /// </summary>
    Code CheckDelta(Vector2 delta)
    {
        if (delta.magnitude > ToPX(GameConfig.MinDistanceInDp)) {
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) {
                if (delta.x < 0f) {
                    return Code.Left;
                } else {
                    return Code.Right;
                }
            } else {
                if (delta.y < 0f) {
                    return Code.Down;
                } else {
                    return Code.Up;
                }
            }
        }
        return Code.None;
    }
}
