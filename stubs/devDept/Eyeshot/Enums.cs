// Stand-in for Eyeshot (devDept.Eyeshot), a commercial CAD control that no registry serves.
namespace devDept.Eyeshot
{
    public enum actionType { None, SelectVisibleByPick, Pan, Rotate, Zoom }

    /// <summary>
    /// Eyeshot's viewType also has Isometric and other axonometric views, which this stub lacks.
    /// </summary>
    public enum viewType
    {
        Top, Bottom, Front, Rear, Left, Right,
        vcFrontFaceBottom, vcBackFaceLeft, vcBackFaceRight, vcLeftFaceBottom, vcRightFaceBottom, vcBottomFaceTop,
        Back = Rear
    }

    public enum displayType { Wireframe, Shaded, Rendered, Flat, HiddenLines }
    public enum projectionType { Perspective, Orthographic }
    public enum lightType { Directional }
    public enum textureMappingType { Plane, Cubic }
    public enum rotationCenterType { Point, ViewportCenter }
    public enum zoomStyleType { AtCursorLocation, Centered }
}
