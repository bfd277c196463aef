/*
 * Turns raw input into calls on UIEventListener objects: hover enter, over and exit, press,
 * release and click, selection, drag with its over, enter, exit, end and drop, and key presses
 * sent to the selected listener. UIUpdate reads the pointer each frame and raycasts through the UI
 * camera to find the listener under it. In mouse mode, buttons and keys arrive separately through
 * OnGUI and act on the hover state that UIUpdate stored. Touch mode keeps hover and press per
 * finger, while one shared drag state serves every pointer and only finger 0 starts or ends a
 * drag.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIStandardEventGenerator : UIComponent, UIEventGenerator
{
	#region fields & properties

	const string scrollAxisName = "Mouse ScrollWheel";

	bool isTouch_;
	public bool isTouch { 
		get { return isTouch_; }
		private set { isTouch_ = value; }
	}

	int touchCount_;
	public int touchCount { 
		get { return touchCount_; }
		private set { touchCount_ = value; }
	}

	/// <summary>
	/// Index of the touch being processed in Input's touch list, not its fingerId.
	/// </summary>
	int currentTouchID_;
	public int currentTouchID { 
		get { return currentTouchID_; }
		private set { currentTouchID_ = value; }
	}

	Vector2 mousePosition_;
	public Vector2 mousePosition { 
		get { return mousePosition_; }
		private set { mousePosition_ = value; }
	}

	Vector2 mouseDelta_;
	public Vector2 mouseDelta { 
		get { return mouseDelta_; }
		private set { mouseDelta_ = value; }
	}

	UICamera uiCamera_;
	public UICamera uiCamera {
		get { return uiCamera_; } 
		private set { uiCamera_ = value; }
	}

	List<TouchData> touches = new List<TouchData>();
	/// <summary>
	/// Set only by a button-0 press on a listener whose canSelect is true. It then receives every
	/// key event, and pressing empty space does not clear it.
	/// </summary>
	UIEventListener selectedListener;
	UIEventListener hoveredListener;
	/// <summary>
	/// In mouse mode, each of these holds the listener its button was pressed on, until that button
	/// is released.
	/// </summary>
	UIEventListener button0Listener;
	UIEventListener button1Listener;
	UIEventListener button2Listener;
	bool isDrag;
	UIEventListener draggedListener;
	/// <summary>
	/// Finger 0 only: set on touch start so that its first Moved phase may begin a drag.
	/// </summary>
	bool touchJustStart;
	Vector2 beganTouchPosition;

	#endregion fields & properties

	#region Initialize

	protected override void OnInit()
	{
        uiCamera = GetComponent<UICamera>();
		hasUpdate = true;
		// Touches on the device, the mouse elsewhere (as Main picks the input system).
		isTouch = Application.platform == RuntimePlatform.Android;
    }

	#endregion Initialize

	#region Update

    public override void UIUpdate()
	{
		if (isTouch)
		{
			ProcessTouch();
		}
		else
		{
			ProcessMouse();
		}
	}

	/// <summary>
	/// mousePosition is shared by all fingers and is overwritten before the raycast, so
	/// GetListenerOnMouse sees this finger's position.
	/// </summary>
	void ProcessTouchData(int idx, Touch touch, TouchData td)
	{
		mousePosition = uiCamera.ScreenToUIPoint(touch.position);
		mouseDelta =  mousePosition - td.lastPosition;

		UIEventListener listenerOnMouse = GetListenerOnMouse();

		int fingerId = touch.fingerId;
		switch(touch.phase)
		{
		case TouchPhase.Began:
			// The finger's last position is stale from an earlier touch, so the first frame
			// reports no movement.
			mouseDelta = Vector2.zero;
			if (fingerId == 0)
			{
				beganTouchPosition = mousePosition;
				touchJustStart = true;
			}
			// Hover is updated first because the press goes to whatever td.hoveredListener now
			// holds.
			ProcessMouseMove(ref td.hoveredListener, listenerOnMouse);
			ProcessMouseDown(ref td.buttonListener, td.hoveredListener, 0);
			break;
		case TouchPhase.Moved:
			if (fingerId == 0 && isDrag)
			{
				ProcessDragMove(ref td.hoveredListener, listenerOnMouse);
			}
			else if (fingerId == 0 && touchJustStart)
			{
				// Any movement at all starts the drag, and touchJustStart is cleared either way,
				// so only the first Moved phase can begin one.
				Vector2 dist = mousePosition - beganTouchPosition;
				if (dist.magnitude != 0)
				{
					ProcessDragStart(ref td.hoveredListener, 0);
				}
				touchJustStart = false;
			}
			else
			{
				ProcessMouseMove(ref td.hoveredListener, listenerOnMouse);
			}
			break;
		case TouchPhase.Ended:
			// Release comes before ProcessDragEnd, which nulls td.hoveredListener, so after a drag
			// the exit below is skipped.
			ProcessMouseUp(ref td.buttonListener, td.hoveredListener, 0);
			if (fingerId == 0)
			{
				ProcessDragEnd(ref td.hoveredListener, 0);
			}
			if (td.hoveredListener != null)
			{
				td.hoveredListener.OnUIMouseExit(this);
				td.hoveredListener = null;
			}
		    break;
		case TouchPhase.Stationary:
			if (fingerId == 0 && isDrag)
			{
				ProcessDragMove(ref td.hoveredListener, listenerOnMouse);
			}
			else
			{
				ProcessMouseMove(ref td.hoveredListener, listenerOnMouse);
			}
		    break;
		case TouchPhase.Canceled:
			// A cancelled touch releases its press without a click and ends its drag without a drop.
			ProcessMouseUp(ref td.buttonListener, null, 0);
			if (td.hoveredListener != null)
			{
				td.hoveredListener.OnUIMouseExit(this);
				td.hoveredListener = null;
			}
			// Because the hover was cleared just above, the drop test in ProcessDragEnd fails.
			if (fingerId == 0)
			{
				ProcessDragEnd(ref td.hoveredListener, 0);
			}
		    break;
		}
		td.lastPosition = mousePosition;
	}

	void ProcessTouch()
	{
		touchCount = Input.touchCount;
		for (int n = 0; n < touchCount; n++)
		{
			// Per-finger state is indexed by fingerId, so a finger keeps its own state when an
			// earlier finger lifts, and the list only grows.
			Touch touch = Input.GetTouch(n);
			while (touches.Count <= touch.fingerId)
			{
				touches.Add(new TouchData());
			}
			currentTouchID = n;
			ProcessTouchData(n, touch, touches[touch.fingerId]);
		}
	}

	void ProcessMouse()
	{
		// mouseDelta is measured from the position read on the previous UIUpdate.
		Vector2 lastMousePosition = mousePosition;
		mousePosition = uiCamera.ScreenToUIPoint(Input.mousePosition);
		mouseDelta = mousePosition - lastMousePosition;

		UIEventListener listenerOnMouse = GetListenerOnMouse();
		if (isDrag)
		{
			ProcessDragMove(ref hoveredListener, listenerOnMouse);
		}
		else
		{
			ProcessMouseMove(ref hoveredListener, listenerOnMouse);
		}
	}

	/// <summary>
	/// Unity may call OnGUI several times a frame, once per event. Only buttons 0 to 2 are tracked.
	/// Releasing any button reaches ProcessDragEnd, but it acts only for button 0.
	/// </summary>
	void OnGUI()
	{
		Event e = Event.current;

		switch(e.type)
		{
		case EventType.MouseDown:
			if (e.button == 0)
			{
				ProcessMouseDown(ref button0Listener, hoveredListener, e.button);
			}
			else if (e.button == 1)
			{
				ProcessMouseDown(ref button1Listener, hoveredListener, e.button);	
			}
			else if (e.button == 2)
			{
				ProcessMouseDown(ref button2Listener, hoveredListener, e.button);	
			}
		    break;
		case EventType.MouseUp:
			if (e.button == 0)
			{
				ProcessMouseUp(ref button0Listener, hoveredListener, e.button);
			}
			else if (e.button == 1)
			{
				ProcessMouseUp(ref button1Listener, hoveredListener, e.button);	
			}
			else if (e.button == 2)
			{
				ProcessMouseUp(ref button2Listener, hoveredListener, e.button);	
			}
			ProcessDragEnd(ref hoveredListener, e.button);
            break;
		case EventType.MouseDrag:
			ProcessDragStart(ref hoveredListener, e.button);
			break;
		case EventType.KeyDown:
			if (selectedListener != null)
			{
				selectedListener.OnUIKeyDown(this, e.keyCode);
			}
			break;
		case EventType.KeyUp:
			if (selectedListener != null)
			{
				selectedListener.OnUIKeyUp(this, e.keyCode);
			}
            break;
		}
	}

	/// <summary>
	/// The parameter shadows the field, so callers pass either the mouse slot or a finger's slot.
	/// Every caller checks isDrag first, so draggedListener is set. The dragged listener gets
	/// OnUIDrag each frame but never drag over, enter or exit itself.
	/// </summary>
	void ProcessDragMove(ref UIEventListener hoveredListener, UIEventListener listener)
	{
		draggedListener.OnUIDrag(this);
		if (hoveredListener == listener)
		{
			if (hoveredListener != null && hoveredListener != draggedListener)
			{
				hoveredListener.OnUIDragOver(this, draggedListener.dragData);
			}
        }
		else
		{
			if (hoveredListener != null && hoveredListener != draggedListener)
			{
				hoveredListener.OnUIDragExit(this, draggedListener.dragData);
			}
			hoveredListener = listener;
			if (hoveredListener != null && hoveredListener != draggedListener)
			{
				hoveredListener.OnUIDragEnter(this, draggedListener.dragData);
			}
		}
	}

	void ProcessMouseMove(ref UIEventListener hoveredListener, UIEventListener listener)
	{
		// An unchanged target gets OnUIMouseOver every frame. For a new target, the old one gets
		// exit and the new one gets enter before the slot is updated.
		if (hoveredListener == listener)
		{
			if (hoveredListener != null)
			{
				hoveredListener.OnUIMouseOver(this);
			}
		}
		else
		{
			if (hoveredListener != null)
			{
				hoveredListener.OnUIMouseExit(this);
			}
			if (listener != null)
			{
				listener.OnUIMouseEnter(this);
			}
			hoveredListener = listener;
		}
	}

	void ProcessDragStart(ref UIEventListener hoveredListener, int button)
	{
		if (!isDrag && button == 0)
		{
			if(hoveredListener != null && hoveredListener.canDrag)
			{
				// The dragged listener leaves hover first, because drag moves send it no hover
				// events.
				hoveredListener.OnUIMouseExit(this);
				draggedListener = hoveredListener;
				draggedListener.OnUIDragStart(this);
				isDrag = true;
			}
		}
	}

	void ProcessDragEnd(ref UIEventListener hoveredListener, int button)
	{
		// A drop needs a different listener under the pointer with canDrop set. Clearing the hover
		// slot makes the next move send a fresh enter.
		if (isDrag && button == 0)
		{
			draggedListener.OnUIDragEnd(this);
			if (hoveredListener != null && hoveredListener != draggedListener && hoveredListener.canDrop)
			{
				hoveredListener.OnUIDragDrop(this, draggedListener.dragData);
			}
			draggedListener = null;
			hoveredListener = null;
			isDrag = false;
        }
	}

	void ProcessMouseDown(ref UIEventListener buttonListener, UIEventListener hoveredListener, int button)
	{
		// With nothing under the pointer the press is ignored, and no release will follow it.
		if (hoveredListener != null)
		{
			buttonListener = hoveredListener;
			buttonListener.OnUIMouseDown(this, button);
			if (button == 0 && buttonListener.canSelect)
			{
				selectedListener = buttonListener;
				selectedListener.OnUISelect(this);
			}
		}
	}

	void ProcessMouseUp(ref UIEventListener buttonListener, UIEventListener hoveredListener, int button)
	{
		if (buttonListener != null)
		{
			buttonListener.OnUIMouseUp(this, button);
			// A click needs button 0 released over the listener that was pressed: press on A and
			// release over B, and A gets only OnUIMouseUp.
			if (button == 0 && buttonListener == hoveredListener)
			{
				buttonListener.OnUIMouseUpAsButton(this, button);
			}
			buttonListener = null;
		}
    }

	UIEventListener GetListenerOnMouse()
	{
		// 从当前鼠标位置投射一条射线
		Camera cam = uiCamera.cam;
		// The stored UI point is converted back to screen space. The ray hits only colliders on
		// layers in the camera's culling mask, and root.FindListener maps the nearest hit's
		// collider to a listener.
		Ray ray = cam.ScreenPointToRay(uiCamera.UIToScreenPoint(mousePosition));
		RaycastHit info;
		if (Physics.Raycast(ray, out info, float.PositiveInfinity, cam.cullingMask))
		{
			return root.FindListener(info.collider);
		}
		return null;
	}
		
	#endregion Update

	class TouchData
	{
		public Vector2 lastPosition;
		public UIEventListener hoveredListener;
		public UIEventListener buttonListener;
	}
}
