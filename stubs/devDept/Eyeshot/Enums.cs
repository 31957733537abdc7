// Stand-in for Eyeshot (devDept.Eyeshot), a commercial CAD control that no registry serves.
namespace devDept.Eyeshot
{
    public enum actionType { None, SelectByPick, SelectVisibleByPick, SelectByBox, SelectVisibleByBox, SelectByPolygon, Pan, Rotate, Zoom, ZoomWindow }

    public enum viewType
    {
        Top, Bottom, Front, Rear, Left, Right, Isometric, Dimetric, Trimetric, Other,
        vcFrontFaceTop, vcFrontFaceBottom, vcFrontFaceLeft, vcFrontFaceRight,
        vcBackFaceTop, vcBackFaceBottom, vcBackFaceLeft, vcBackFaceRight,
        vcLeftFaceTop, vcLeftFaceBottom, vcRightFaceTop, vcRightFaceBottom,
        vcTopFaceFront, vcTopFaceBack, vcBottomFaceFront, vcBottomFaceBack, vcBottomFaceTop,
        Back = Rear
    }

    public enum displayType { Wireframe, Shaded, Rendered, Flat, HiddenLines }
    public enum projectionType { Perspective, Orthographic }
    public enum lightType { Directional, Point, Spot }
    public enum textureMappingType { Plane, Cubic, Spherical, Cylindrical }
    public enum rotationCenterType { CursorLocation, Point, ViewportCenter }
    public enum zoomStyleType { AtCursorLocation, Centered }
}
