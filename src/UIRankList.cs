/*
 * A scrolling rank list that creates at most displayCount row views and reuses them for any number
 * of entries. The views form a linked list from head at the top to tail at the bottom. Dragging
 * moves every row, and when a row leaves the visible area it is moved to the other end and rebound
 * to the next entry. AdjustDelta keeps the first and last entries from moving past the ends of the
 * area.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIRankList : UIElement
{
    public class Entry {
        public int rank;
        /// <summary>
        /// Rank can be changed after construction; the other values are read-only.
        /// </summary>
        public readonly string roleName;
        public readonly int score;
        public readonly string comment;

        public Entry(int rank, string roleName, int score, string comment) {
            this.rank = rank;
            this.roleName = roleName;
            this.score = score;
            this.comment = comment;
        }
    }

    public Vector2 size;
    public UIRankEntry entryPrefab;
    public Vector2 entrySize;
    public float space = 1;
    /// <summary>
    /// The number of row views created, and so the most rows on screen at once.
    /// </summary>
    public int displayCount = 1;

    private List<Entry> entries = new List<Entry>();
    
    class EntryNode
    {
        /// <summary>
        /// Index into entries of the data this row shows right now; it changes whenever the row is
        /// recycled.
        /// </summary>
        public int entryIdx;
        public UIRankEntry entry;
        public EntryNode next;
        public EntryNode previous;

        public EntryNode(int entryIdx, UIRankEntry entry, EntryNode previous, EntryNode next)
        {
            this.entryIdx = entryIdx;
            this.entry = entry;
            this.next = next;
            this.previous = previous;
        }

        public EntryNode(int entryIdx, UIRankEntry entry): this(entryIdx, entry, null, null)
        {
        }
    }

    private EntryNode head;
    private EntryNode tail;
    private bool isPressed;
    private Vector2 lastMousePosition;
    /// <summary>
    /// The 1-based rank to highlight and centre, found at index lastRank - 1; -1 means none.
    /// </summary>
    private int lastRank = -1;

    public int Count
    {
        get { return entries.Count; }
    }

    public Entry this[int idx]
    {
        get { return entries[idx]; }
    }

    public void Init(List<Entry> entries, int lastRank)
    {
        this.entries.AddRange(entries);
        this.lastRank = lastRank;
        InitDisplay();
    }

    private void InitDisplay()
    {
        var batchDraw = GetComponent<UIBatchDraw>();

        EntryNode node;
        int count = Min(entries.Count, displayCount);
        // The first row is centred at the top edge less half a row. With size.y 400 and entry
        // height 50 it starts at 175, and each later row is entrySize.y + space lower.
        float pos = size.y / 2 - entrySize.y / 2;
        for (int i = 0; i < count; i++)
        {
            node = AddEntryNode(batchDraw, i);
            node.entry.isVisable = true;
            node.entry.Set(entries[i], i == lastRank - 1);
            node.entry.position = pos;
            pos -= (entrySize.y + space);
        }

        // Centring happens only when every view is in use; a shorter list already fits.
        if (lastRank != -1 && count == displayCount)
        {
            AudoCenterLastRank();
        }
    }

    private void AudoCenterLastRank()
    {
        // Scrolls by whole rows to bring the highlighted entry into the middle slot. With lastRank
        // 20 and displayCount 7 it scrolls (19 - 3) = 16 rows, so index 19 sits in slot 3.
        // Clamping stops the scroll early near the end of the list.
        Scroll((lastRank - 1 - (displayCount - 1) / 2) * (entrySize.y + space));
    }

    private void Scroll(float delta)
    {
        // An empty list has no nodes to move.
        if (delta == 0 || head == null)
        {
            return;
        }

        // The delta is used in steps of at most one row height, because each step recycles at most
        // one row. A step of 0 means a limit was reached.
        while (delta != 0)
        {
            var step = ScrollStep(delta);
            if (step == 0.0f)
            {
                break;
            }
            delta -= step;
        }
    }

    private UIRankEntry CreateDisplayEntry(UIBatchDraw batchDraw)
    {
        UIRankEntry entry = Utility.Instantiate(entryPrefab, transform);
        entry.Init(batchDraw);
        return entry;
    }

    private EntryNode AddEntryNode(UIBatchDraw batchDraw, int entryIdx)
    {
        EntryNode node = new EntryNode(entryIdx, CreateDisplayEntry(batchDraw));
        // The first node becomes both head and tail; later nodes are added after the tail.
        if (head == null && tail == null)
        {
            head = node;
            tail = node;
        }
        else
        {
            tail.next = node;
            node.previous = tail;
            tail = node;
        }
        return node;
    }

    private int Min(int a, int b)
    {
        return a < b ? a : b;
    }

    public override void OnUIMouseDown (UIEventGenerator gen, int button)
    {
        isPressed = true;
        lastMousePosition = gen.mousePosition;
    }

    public override void OnUIMouseOver (UIEventGenerator gen)
    {
        if (!isPressed)
        {
            return;
        }

        Vector2 newMousePosition = gen.mousePosition;
        // A positive change in y moves the rows upward, which pulls later entries into view.
        float yDelta = newMousePosition.y - lastMousePosition.y;
        lastMousePosition = newMousePosition;

        Scroll(yDelta);
    }

    public override void OnUIMouseUp(UIEventGenerator gen, int button)
    {
        isPressed = false;
    }
    
    private float ScrollStep(float delta)
    {
        delta = AdjustDelta(delta);
        if (delta == 0)
        {
            return 0f;
        }
        
        for (var node = head; node != null; node = node.next)
        {
            node.entry.position += delta;
        }
        
        // When moving up, a head row that has left the top is moved to the bottom, unless the tail
        // already shows the last entry.
        if (delta > 0)
        {
            if (IsEntryNotVisable(head.entry))
            {
                if (tail.entryIdx == entries.Count - 1)
                {
                    // Returning 0 ends the loop in Scroll, even though the rows have already moved
                    // by this step.
                    return 0.0f;
                }
                Shift();
            }
        }
        else if(delta < 0)
        {
            // When moving down, a tail row that has left the bottom is moved to the top, unless
            // the head already shows the first entry.
            if (IsEntryNotVisable(tail.entry))
            {
                if (head.entryIdx == 0)
                {
                    return 0.0f;
                }
                Unshift();
            }
        }

        return delta;
    }

    private void Shift()
    {

        EntryNode node = head;
        head = head.next;
        head.previous = null;
        
        // The recycled row shows the entry after the tail and is placed one row plus space below
        // it.
        node.entryIdx = tail.entryIdx + 1;
        node.entry.Set(entries[node.entryIdx], node.entryIdx == lastRank - 1);
        node.entry.position = tail.entry.position - entrySize.y - space;
        
        node.next = null;
        node.previous = tail;
        tail.next = node;
        tail = node;
    }

    private void Unshift()
    {
        EntryNode node = tail;
        tail = tail.previous;
        tail.next = null;
        
        // The recycled row shows the entry before the head and is placed one row plus space above
        // it.
        node.entryIdx = head.entryIdx - 1;
        node.entry.Set(entries[node.entryIdx], node.entryIdx == lastRank - 1);
        node.entry.position = head.entry.position + entrySize.y + space;
        
        node.previous = null;
        node.next = head;
        head.previous = node;
        head = node;
    }
    
    private bool IsEntryNotVisable(UIRankEntry entry)
    {
        // A row counts as hidden only when its centre is more than half a row past an edge, which
        // means it is fully outside the area.
        float maxPos = size.y / 2f + entrySize.y / 2;
        float pos = entry.position;
        return pos < -maxPos || pos > maxPos;
    }

    private float AdjustDelta(float delta) {

        if (delta == 0)
        {
            return 0.0f;
        }

        float d;

        // At the start of the list the head may not go below its starting position. With the head
        // at 175 and minPos 175, d is 0, so any downward delta becomes 0.
        if(delta < 0 && head.entryIdx == 0) {
            float minPos = size.y / 2f - entrySize.y / 2;
            d = minPos - head.entry.position;
            if (d > 0)
            {
                d = 0;
            }
            if (delta < d)
            {
                return d;
            }
        }

        // At the end of the list the tail may not rise above the bottom slot position, -size.y / 2
        // + entrySize.y / 2.
        if (delta > 0 && tail.entryIdx == entries.Count - 1) {
            float maxPos = -size.y / 2f + entrySize.y / 2;
            d = maxPos - tail.entry.position;
            if (d < 0)
            {
                d = 0;
            }
            if (delta > d)
            {
                return d;
            }
        }

        // Each step is capped at one row height.
        if (delta < 0)
        {
            return Mathf.Max(delta, -entrySize.y);
        }
        return Mathf.Min(delta, entrySize.y);
    }

}
