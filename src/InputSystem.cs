/*
 * Routes input polling through one static `InputSystem` chosen with `SetInstance`. Subclasses turn
 * raw input into a direction code. `SetInstance` must run before `CheckInput` or `Reset`, which
 * dereference it.
 */
using UnityEngine;

public abstract class InputSystem
{
    public enum Code
    {
        None,
        Left,
        Right,
        Up,
        Down,
    }
    
    static InputSystem instance;

    protected InputSystem() {}

    protected abstract Code DoCheckInput();

    static public void SetInstance(InputSystem input)
    {
        instance = input;
    }
    
    static public Code CheckInput()
    {
        return instance.DoCheckInput();
    }
    
    static public void Reset()
    {
        instance.DoReset();
    }

    /// <summary>
    /// No-op by default; implementations with gesture state override it.
    /// </summary>
    protected virtual void DoReset() {}
}
