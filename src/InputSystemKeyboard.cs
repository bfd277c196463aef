/*
 * Maps arrow keys pressed this frame to direction codes. When several arrows go down in the same
 * frame, the first in the order Left, Right, Up, Down wins.
 */
using UnityEngine;

public class InputSystemKeyboard : InputSystem
{
    protected override Code DoCheckInput()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            return Code.Left;
        }
        if (Input.GetKeyDown(KeyCode.RightArrow)) {
            return Code.Right;
        }
        if (Input.GetKeyDown(KeyCode.UpArrow)) {
            return Code.Up;
        }
        if (Input.GetKeyDown(KeyCode.DownArrow)) {
            return Code.Down;
        }
        return Code.None;
    }
}
