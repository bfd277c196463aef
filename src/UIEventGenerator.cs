/*
 * Declares the contract between UI input sources and receivers. UIEventListener is implemented by
 * elements that accept pointer, drag-and-drop, selection, scroll and key events, each call
 * carrying the UIEventGenerator that raised it, plus flags saying whether dragging, dropping and
 * selection are allowed. UIEventGenerator exposes the source's touch or mouse state and its
 * UICamera.
 */
using UnityEngine;

public interface UIEventListener {
	bool	canDrag { get; }
	bool	canDrop { get; }
	bool	canSelect { get; }
	object	dragData { get; }
	
	void	OnUIMouseEnter(UIEventGenerator gen);
	void	OnUIMouseOver(UIEventGenerator gen);
	void	OnUIMouseExit(UIEventGenerator gen);
	
	void	OnUIDragStart(UIEventGenerator gen);
	void	OnUIDrag(UIEventGenerator gen);
	void	OnUIDragEnd(UIEventGenerator gen);
	/// <summary>
	/// The drag enter, over, exit and drop calls carry a dragData object alongside the generator.
	/// </summary>
	void	OnUIDragEnter(UIEventGenerator gen, object dragData);
	void	OnUIDragOver(UIEventGenerator gen, object dragData);
	void	OnUIDragExit(UIEventGenerator gen, object dragData);
	void	OnUIDragDrop(UIEventGenerator gen, object dragData);
	
	/// <summary>
	/// button is passed as an integer index rather than as a KeyCode.
	/// </summary>
	void	OnUIMouseDown(UIEventGenerator gen, int button);
	void	OnUIMouseUp(UIEventGenerator gen, int button);
	void	OnUIMouseUpAsButton(UIEventGenerator gen, int button);
	void	OnUISelect(UIEventGenerator gen);
	
	void	OnScroll(UIEventGenerator gen, Vector2 delta);
	void	OnUIKeyDown(UIEventGenerator gen, KeyCode keyCode);
	void	OnUIKeyUp(UIEventGenerator gen, KeyCode keyCode);
}

public interface UIEventGenerator {
	bool	isTouch { get; }
	int		touchCount { get; }
	int		currentTouchID { get; }
	Vector2	mousePosition { get; }
	Vector2	mouseDelta { get; }
	UICamera uiCamera { get; }
}
