/*
 * Builds a fixed-size board onto which atlas sprites are stamped at given positions. Add only
 * queues a tag and marks the widget changed; UIRefreshChanges later turns queued tags into quads
 * in the inherited geometry, cutting each quad to the board rectangle and trimming its UV to
 * match, then writes the geometry into the mesh. Quad data for each sprite is built once and
 * cached by sprite name, so repeated sprites reuse it. Clear empties the queue, the cache and the
 * geometry together.
 */
using System.Collections.Generic;

using Pixel2D;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("Pixel2D/Dynamic Board")]
public class UIDynamicBoard : UIWidget
{
    [SerializeField] private Vector2 mSize = new Vector2(1f, 1f);

    /// <summary>
    /// Tags wait here until the next UIRefreshChanges, which converts them and then empties the
    /// list.
    /// </summary>
    private List<Tag> tagsToAdd = new List<Tag>();
    /// <summary>
    /// Looked up linearly by name in FindInCache and emptied only by Clear, so a sprite keeps the
    /// quad data from when it was first used.
    /// </summary>
    private List<MeshData> mCache = new List<MeshData>();

    private UIMesh mMesh;

    protected UIMesh mesh
    {
        get
        {
            // The wrapper is rebuilt when it is missing or when its inner mesh has been lost.
            if (mMesh == null || mMesh.mesh == null)
                mMesh = new UIMesh(this);
            return mMesh;
        }
    }

    /// <summary>
    /// 该板子的尺寸大小。
    /// </summary>
    public Vector2 size
    {
        get
        {
            return mSize;
        }
        set
        {
            // Only a real change marks the board dirty; the new size feeds the pivot offset on the
            // next refresh, while clipping uses the size in effect when a tag is converted.
            if (mSize != value)
            {
                mSize = value;
                changed = true;
            }
        }
    }

    #region 添加和清除显示元素
    /// <summary>
    /// 在指定位置添加一个精灵。
    /// </summary>
    /// <param name="position">相对于尺寸左上角的坐标值</param>
    /// <param name="spriteName">精灵名称</param>
    public void Add(Vector2 position, string spriteName)
    {
        // Without an atlas the call is dropped rather than queued, so nothing from it is drawn
        // later.
        if (atlas == null) return;

        tagsToAdd.Add(new Tag(position, spriteName));
        changed = true;
    }

    /// <summary>
    /// 清除里面已经画过的精灵和相关的数据。
    /// </summary>
    public void Clear()
    {
        tagsToAdd.Clear();
        mCache.Clear();
        // The emptied geometry is applied at once so the old quads disappear.
        mGeom.Clear();
        mGeom.Apply();
        changed = true;
    }
    #endregion

    protected override Vector2 GetPivotOffset()
    {
        return CalcStandardPivotOffset(pivot, size);
    }

    public override void UIRefreshChanges()
    {
        // Returning here leaves changed set, since it is cleared only past this check.
        if (atlas == null) return;

        changed = false;

        // True only when new tags were converted during this refresh.
        bool useCacheVerts = false; // 是否会重新计算顶点

        // 收集tag标记并建立模型
        if (tagsToAdd.Count > 0)
        {
            AddTags(atlas, mGeom, tagsToAdd, mCache, color, size);
            tagsToAdd.Clear();
            useCacheVerts = true;
        }

        // The pivot offset is set on every refresh because size or pivot may have changed even
        // when no tags were added.
        mGeom.SetOffset(GetPivotOffset());
        mGeom.Apply(useCacheVerts);

        mGeom.WriteToMesh(mesh.mesh);
    }

    // 在编辑器中修改原始图后再点击编辑器刷新会调用此回调。
    protected override void OnAtlasChanged()
    {
        mesh.UpdateByAtlas(atlas);
    }

    #region 功能函数



    /// <summary>
    /// Builds the unclipped quad for one sprite, top-left corner at the origin with y growing
    /// downward as negative values; returns null when the sprite is missing.
    /// </summary>
    private static MeshData CreateMeshData(UIAtlas atlas, Pixel2D.Sprite s)
    {
        if (s == null) return null;

        Rect outer, uv;

        // Pixel atlases store outer in pixels and others store it as UV, so the other form is
        // derived either way.
        if (atlas.coordinates == Coordinates.Pixels)
        {
            outer = s.outer;
            uv = UITools.ConvertToTexCoords(outer, atlas.width, atlas.height);
        }
        else
        {
            uv = s.outer;
            outer = UITools.ConvertToPixels(uv, atlas.width, atlas.height, true);
        }

        Vector2 offset;
        Vector2 scale = new Vector2(outer.width, outer.height);

        // The result is multiplied by the sprite's pixel size, so it is treated as a fraction of
        // the sprite.
        offset = CalcSpriteOffset(Pivot.TopLeft, s);
        offset.Scale(scale);

        Vector2 v0 = Vector2.zero;
        // For a 16x8 sprite, v1 becomes (16, -8), so the quad spans (0,0) to (16,-8) before the
        // offset.
        Vector2 v1 = new Vector2(1, -1);
        v1.Scale(scale);

        v0 += offset;
        v1 += offset;

        // The last argument is UV per board unit: a sprite 16 pixels wide covering 0.125 of the
        // texture gives 0.0078125 for x.
        return new MeshData(s.name, v0, v1, uv, new Vector2(uv.width/scale.x, uv.height/scale.y));
    }

    /// <summary>
    /// 从缓存中查找对应的精灵
    /// </summary>
    /// <param name="cache"></param>
    /// <param name="name"></param>
    private static MeshData FindInCache(List<MeshData> cache, string name)
    {
        for (int i = 0; i < cache.Count; i++)
        {
            MeshData item = cache[i];
            if (item.name == name) return item;
        }
        return null;
    }

    /// <summary>
    /// 将标记处理成可用的渲染数据放进画板里渲染。以及将标记数据保存在图标记录列表里保证可以更新画板上的渲染内容。
    /// </summary>
    /// <param name="atlas"></param>
    /// <param name="g"></param>
    /// <param name="tags"></param>
    /// <param name="cache"></param>
    private static void AddTags(UIAtlas atlas, Geometry g, List<Tag> tags, List<MeshData> cache, Color c, Vector2 boardSize)
    {
        foreach (Tag tag in tags)
        {
            MeshData mesh = FindInCache(cache, tag.spriteName);

            if (mesh == null)
            {
                mesh = CreateMeshData(atlas, atlas.GetSprite(tag.spriteName));
                // Unknown sprite names are skipped and nothing is cached for them, so they are
                // looked up again on later refreshes.
                if (mesh == null) continue;
                cache.Add(mesh);
            }

            // 整个板子的左上角应该是在0,0
            Vector2 v0 = new Vector2(tag.position.x, -tag.position.y);

            // position.y was negated above, so a positive y moves the sprite down on the board.
            Vector2 vertex0 = mesh.p0 + v0;
            Vector2 vertex1 = mesh.p1 + v0;
            // uv0 pairs with the top-left vertex, hence yMax; uv1 pairs with the bottom-right,
            // hence yMin.
            Vector2 uv0 = new Vector2(mesh.uv.xMin, mesh.uv.yMax);
            Vector2 uv1 = new Vector2(mesh.uv.xMax, mesh.uv.yMin);

            // 削去左部
            if (vertex0.x < 0f)
            {
                // A quad starting at x = -4 with uvCeof.x 0.01 has uv0.x advanced by 0.04 and its
                // left edge moved to 0.
                uv0.x += -vertex0.x * mesh.uvCeof.x;
                vertex0.x = 0f;
            }

            // 削去上部
            if (vertex0.y > 0f)
            {
                // uv0.y starts at the top of the sprite, so cutting the top lowers it.
                uv0.y -= vertex0.y * mesh.uvCeof.y;
                vertex0.y = 0f;
            }

            // 削去右部
            if (vertex1.x > boardSize.x)
            {
                // The part past the right edge is cut, and uv1.x moves back by the same width in
                // UV units.
                uv1.x -= (vertex1.x - boardSize.x) * mesh.uvCeof.x;
                vertex1.x = boardSize.x;
            }

            // 削去下部
            if (vertex1.y < -boardSize.y)
            {
                // The bottom edge is -boardSize.y, so the overhang below it is measured as
                // -vertex1.y - boardSize.y.
                uv1.y += (-vertex1.y - boardSize.y) * mesh.uvCeof.y;
                vertex1.y = -boardSize.y;
            }


            AddRectGeometry(g, vertex0, vertex1, uv0, uv1, c);
        }
    }
    #endregion



    #region 内部类

    /// <summary>
    /// A queued stamp: the sprite's top-left position on the board, with y measured downward, plus
    /// its name.
    /// </summary>
    private class Tag
    {
        public Vector2 position;
        public string spriteName;
        public Tag(Vector2 pos, string spriteName)
        {
            position = pos;
            this.spriteName = spriteName;
        }
    }

    /// <summary>
    /// Cached unclipped quad for one sprite: corners p0 and p1, its UV rect and the UV-per-unit
    /// ratio.
    /// </summary>
    private class MeshData
    {
        public string name;
        public Vector2 p0;
        public Vector2 p1;
        public Rect uv;
        public Vector2 uvCeof; // uv的置换系数，用于削边处理时，准确的计算顶点的位移量。
        public MeshData(string name, Vector2 p0, Vector2 p1, Rect uv, Vector2 uvCeof)
        {
            this.name = name;
            this.p0 = p0;
            this.p1 = p1;
            this.uv = uv;
            this.uvCeof = uvCeof;
        }
    }
    #endregion
}
