using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Invisible Graphic that still receives UI raycasts; the empty dirty overrides skip mesh and
/// material rebuilds.
/// </summary>
public class NonDrawingGraphic : Graphic
{
    public override void SetMaterialDirty() { }
    public override void SetVerticesDirty() { }

    /// Probably not necessary since the graphic is never rendered, but is still good
    /// for cleanliness and in case you deal with this object in some way and want
    /// to make sure it is empty.
    protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
}
