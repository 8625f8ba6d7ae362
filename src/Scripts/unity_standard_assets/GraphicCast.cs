/*
 * An invisible UI Graphic: its mesh is always cleared, so nothing draws.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI{
public class GraphicCast : Graphic
{

    protected override void OnPopulateMesh(VertexHelper v)
    {
        base.OnPopulateMesh(v);
        v.Clear();
    }
}
}
