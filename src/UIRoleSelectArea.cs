/*
 * Shows role previews as a carousel that the user drags sideways to bring a role to the center.
 * Previews are built once from GameConfig.RoleNames into a linked list. The visible window of five
 * is tracked by head, center and tail RoleNode cursors, which wrap around the ends of the list.
 * Move slides all positions and shifts the window one role each time center passes ±boundary. On
 * release, AdjustFocus picks the nearest role, onFocus reports its name, and StartRestore eases it
 * back to position 0.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIRoleSelectArea : UIElement
{
	public event EventHandler<FocusArgs> onFocus;
	public class FocusArgs : EventArgs
	{
		public readonly string name;

		public FocusArgs(string name)
		{
			this.name = name;
		}
	}
	/// <summary>
	/// The center plus two previews on each side, since length / 2 is 2.
	/// </summary>
	private const int length = 5;
	/// <summary>
	/// The spacing between neighbouring previews; dragging center this far past 0 shifts the window
	/// by one role.
	/// </summary>
	private const float boundary = 0.5f;
	private string selected_ = string.Empty;
	private string focus_ = string.Empty;
	LinkedList<RolePreview> previews = new LinkedList<RolePreview>();
	public RolePreviewTransformCalculater calculater;
	RoleNode center;
	RoleNode head;
	RoleNode tail;
	private bool isInited;
	private bool isPressed;
	private Vector2 lastMousePosition;
	public AnimationCurve restoreCurve;
	public float restoreTime = 0.2f;
	
	public string selected
	{
		get {
			return selected_;
		}
		set {
			if (selected_ != value) {
				SetSelected(value);
			}
		}
	}

	public string focus
	{
		get {
			return focus_;
		}
		set {
			if (focus_ != value) {
				SetFocus(value);
			}
		}
	}

	protected override void OnInitElement()
	{
		Init();
	}

	public void Init()
	{
		// Runs only once; later calls leave the previews as they are.
		if (!isInited) {
			isInited = true;
			CreatePreivews();
			SetupPreviews();
		}
	}

	public override void OnUIMouseDown(UIEventGenerator gen, int button)
	{
		isPressed = true;
		lastMousePosition = gen.mousePosition;

		// Stops any restore animation, so the drag takes over from the current position.
		StopAllCoroutines();
	}

	public override void OnUIMouseOver(UIEventGenerator gen)
	{
		if (!isPressed) return;

		var curMousePosition = gen.mousePosition;
		var delta = calculater.ToNormalizedDelta(curMousePosition.x - lastMousePosition.x);
		lastMousePosition = curMousePosition;
		
		float actualDelta;
		// Move can use only part of f when it reaches a boundary and shifts, so the loop applies
		// the rest; e.g. 0.7 from 0 moves 0.5, unshifts, then moves 0.2.
		for (float f = delta; f != 0;) {
			if (CanNotMove(f)) {
				break;
			} else {
				actualDelta = Move(f);
				f -= actualDelta;
			}
		}
	}

	public override void OnUIMouseUp(UIEventGenerator gen, int button)
	{
		isPressed = false;

		// Only an off-center release needs snapping; AdjustFocus may first shift the window so
		// that the nearest role becomes center.
		if (center.Value.position != 0) {
			AdjustFocus();
			StartCoroutine(StartRestore());
		}

		// The field is written directly, so no JumpTo runs.
		focus_ = center.Value.name;
		if (onFocus != null) {
			onFocus(this, new FocusArgs(center.Value.name));
		}
	}

	private bool JumpTo(string name)
	{
		if (previews == null) return false;

		var node = previews.First;
		while (node != null && node.Value.name != name) {
			node = node.Next;
		}

		if (node == null) {
			return false;
		} else {
			JumpTo(node);
			return true;
		}
	}

	private void JumpTo(LinkedListNode<RolePreview> node)
	{
		ForEach(x => x.isVisable = false);

		center = new RoleNode(node);
		// Head and tail sit two steps from center and wrap past the list ends.
		const int m = length / 2;
		
		head = center;
		for (int i = 0; i < m; ++i) {
			head = head.Previous;
		}
		
		tail = center;
		for (int i = 0; i < m; ++i) {
			tail = tail.Next;
		}
		
		ForEach(x => x.isVisable = true);
		SetCenterPosition(0);
	}

	private void SetSelected(string value)
	{
		// An unknown name is ignored and leaves selected_ unchanged.
		if (HasRole(value)) {
			foreach (var r in previews) {
				if (r.name == value) {
					r.isSelected = true;
				} else {
					r.isSelected = false;
				}
			}
			
			selected_ = value;
		}
	}

	private void SetFocus(string value)
	{
		if (JumpTo(value)) {
			focus_ = value;
		}
	}

	private void CreatePreivews()
	{
		previews = new LinkedList<RolePreview>();
		foreach (var r in GetRoleNames()) {
			previews.AddLast(CreatePreview(r, calculater));
		}
	}

	private RolePreview CreatePreview(string name, RolePreviewTransformCalculater calculater)
	{
		var roleObj = RolePreviewFactory.Create(name, transform, calculater);
		return roleObj.GetComponent<RolePreview>();
	}

	private void SetupPreviews()
	{
		// Throws unless there are more roles than the five-slot window, so the preview entering on
		// one side is never one already shown.
		if (this.previews.Count <= length) {
			throw new InvalidOperationException("Role Count small than length!");
		}
            
		SetFocus(previews.First.Value.name);
		SetSelected(previews.First.Value.name);
	}
        
	private bool HasRole(string name)
	{
		foreach (var r in previews) {
			if (r.name == name) {
				return true;
			}
		}
		return false;
	}

	bool CanNotMove(float delta)
	{
		return false;
	}

	float Move(float delta)
	{
		if (delta < 0) {
			return MoveLeft(delta);
		} else if (delta > 0) {
			return MoveRight(delta);
		} else {
			return delta;
		}
	}

	float MoveLeft(float delta)
	{
		var p = center.Value;
		
		// A drag to the left from rest first shows the preview beyond tail at position 1.
		if (p.position == 0) {
			var tailNext = tail.Next;
			if (tailNext.Value != null) {
				tailNext.Value.isVisable = true;
				tailNext.Value.position = 1;
			}
		}

		// Right of 0, the move is clamped to stop at 0 (e.g. 0.3 with -0.5 moves only -0.3);
		// otherwise it is clamped at -boundary, and reaching that point shifts the window.
		if (p.position > 0) {
			delta = Mathf.Max(delta, -p.position);
			SetCenterPosition(p.position + delta);
				
			if (p.position <= 0) {
				var headPrevious = head.Previous;
				if (headPrevious.Value != null) {
					headPrevious.Value.isVisable = false;
				}
			}
		} else {
			delta = Mathf.Max(delta, -boundary - p.position);
			SetCenterPosition(p.position + delta);
			if (p.position <= -boundary) {
				Shift();
			}
		}

		return delta;
	}

	float MoveRight(float delta)
	{
		var p = center.Value;
		
		if (p.position == 0) {
			var headPrevious = head.Previous;
			if (headPrevious.Value != null) {
				headPrevious.Value.isVisable = true;
				headPrevious.Value.position = -1;
			}
		}
		
		if (p.position < 0) {
			delta = Mathf.Min(delta, -p.position);
			SetCenterPosition(p.position + delta);
			if (p.position >= 0) {
				var tailNext = tail.Next;
				if (tailNext.Value != null) {
					tailNext.Value.isVisable = false;
				}
			}
		} else {
			delta = Mathf.Min(delta, boundary - p.position);
			SetCenterPosition(p.position + delta);
			if (p.position >= boundary) {
				Unshift();
			}
		}

		return delta;
	}

	string[] GetRoleNames()
	{
		return GameConfig.RoleNames;
	}

	/// <summary>
	/// The incoming center already sits at 0 when center reaches -boundary, so laying out again
	/// from 0 causes no visible jump.
	/// </summary>
	void Shift()
	{
		if (head.Value != null) {
			head.Value.isVisable = false;
		}

		center = center.Next;
		head = head.Next;
		tail = tail.Next;
		SetCenterPosition(0);
	}
	
	void Unshift()
	{
		if (tail.Value != null) {
			tail.Value.isVisable = false;
		}

		center = center.Previous;
		head = head.Previous;
		tail = tail.Previous;
		SetCenterPosition(0f);
	}
	
	/// <summary>
	/// Neighbours sit at multiples of boundary from pos; e.g. pos 0.1 gives -0.9, -0.4, 0.1, 0.6,
	/// 1.1 from head to tail.
	/// </summary>
	void SetCenterPosition(float pos)
	{
		center.Value.position = pos;

		float delta = boundary;
		var j = center.Previous;
		for (int i = 1; j != head.Previous; ++i) {
			if (j.Value != null) {
				j.Value.position = -delta*i + pos;
			}
			j = j.Previous;
		}
		j = center.Next;
		for (int i = 1; j != tail.Next; ++i) {
			if (j.Value != null) {
				j.Value.position = delta*i + pos;
			}
			j = j.Next;
		}
	}

	void ForEach(Action<RolePreview> action)
	{
		// Walks from head to tail inclusive, comparing RoleNodes by the node they wrap.
		for (var i = head; i != null && i != tail.Next; i = i.Next) {
			if (i.Value != null) {
				action(i.Value);
			}
		}
	}

	void AdjustFocus()
	{
		var p = center.Value;
		// Snaps once center is more than a quarter slot off; e.g. -0.3 shifts and places the new
		// center at 0.2, the same spot on screen.
		var bound = boundary / 2;
		if (p.position < -bound) {
			var delta = boundary + p.position;
			Shift();
			SetCenterPosition(delta);
		} else if (p.position > bound) {
			var delta = -boundary + p.position;
			Unshift();
			SetCenterPosition(delta);
		}
	}

	IEnumerator StartRestore()
	{
		var data = center.Value;
		var fromValue = data.position;
		var toValue = 0f;
		var t = 0f;
		
		while (true) {
			// Each frame moves by the gap to the curve's target; after about restoreTime seconds t
			// reaches 1 and the loop ends.
			t += Time.deltaTime / restoreTime;

			var targetValue = Mathf.Lerp(fromValue, toValue, restoreCurve.Evaluate(t));
			var delta = targetValue - center.Value.position;
			Move(delta);
			if (t >= 1) {
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// A cursor over a preview list node whose Previous and Next wrap from one end to the other. An
	/// empty cursor gives null Value and stays empty when stepped. Equality compares the wrapped
	/// nodes, so fresh cursors for the same node are equal; the loop checks in SetCenterPosition
	/// and ForEach rely on this.
	/// </summary>
	class RoleNode
	{
		private LinkedListNode<RolePreview> node;

		private static RoleNode emptyNode = new RoleNode(null);

		public RoleNode(LinkedListNode<RolePreview> node)
		{
			this.node = node;
		}

		public bool IsValid
		{
			get {
				return node != null;
			}
		}

		public RoleNode Previous {
			get {
				if (node == null) {
					return new RoleNode(null);
				} else if (node.Previous != null) {
					return new RoleNode(node.Previous);
				} else {
					return new RoleNode(node.List.Last);
				}
			}
		}

		public RoleNode Next {
			get {
				if (node == null) {
					return new RoleNode(null);
				} else if (node.Next != null) {
					return new RoleNode(node.Next);
				} else {
					return new RoleNode(node.List.First);
				}
			}
		}
		
		public RolePreview Value
		{
			get {
				if (node == null) {
					return null;
				} else {
					return node.Value;
				}
			}
		}

		public override bool Equals (object obj)
		{
			return obj != null && obj is RoleNode && object.Equals(node, ((RoleNode)obj).node);
		}

		public override int GetHashCode ()
		{
			if (node == null) {
				return emptyNode.GetHashCode();
			} else {
				return node.GetHashCode();
			}
		}

		public static bool operator==(RoleNode a, RoleNode b)
		{
			return object.Equals(a, b);
		}

		public static bool operator!=(RoleNode a, RoleNode b)
		{
			return !(a == b);
		}
	}
}
