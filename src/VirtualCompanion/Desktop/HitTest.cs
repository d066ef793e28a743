namespace VirtualCompanion.Desktop;

/// <summary>The edge or corner of the form that an <see cref="EdgeGrip"/> resizes.</summary>
internal enum HitTest
{
    Left,
    Right,
    Top,
    Bottom,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight,
}
