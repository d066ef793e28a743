/*
 * Two custom controls for a borderless window. EdgeGrip turns a left-button drag into a resize of
 * its parent form: the press records the screen point and form bounds, each move recomputes bounds
 * from that snapshot, and mouse release or loss of capture ends the drag and raises the completion
 * event. LoadingBar runs a WinForms timer that advances a horizontal offset and repaints. Each
 * paint draws a pill-shaped track and then a gradient block at that offset.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace VirtualCompanion.Desktop;

/// <summary>
/// Edge strip that relays press-drag-release to the form as a resize and shows a resize
/// cursor for its edge or corner.
/// </summary>
internal sealed class EdgeGrip : Control
{
    /// <summary>
    /// Chooses which edges of the form move; corner values set both a horizontal and a vertical
    /// edge flag below.
    /// </summary>
    private readonly HitTest _hitTest;
    private bool _resizing;
    private Point _startScreen;
    /// <summary>
    /// Bounds are always recomputed from this press-time snapshot rather than adjusted step by
    /// step, so small per-move deltas cannot accumulate drift.
    /// </summary>
    private Rectangle _startBounds;

    public event EventHandler? ResizeStarted;
    public event EventHandler? ResizeCompleted;

    public EdgeGrip(HitTest hitTest, Cursor cursor)
    {
        _hitTest = hitTest;
        Cursor = cursor;
        // Not selectable, so clicking a grip does not pull focus from the form's content.
        SetStyle(ControlStyles.Selectable, false);
    }

    protected override void OnPaintBackground(PaintEventArgs e)
    {
        e.Graphics.Clear(BackColor);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        base.OnMouseDown(e);
        if (e.Button != MouseButtons.Left) return;
        var form = FindForm();
        // Maximized or minimized windows are not resized; the press is ignored.
        if (form is null || form.WindowState != FormWindowState.Normal) return;

        _resizing = true;
        _startScreen = PointToScreen(e.Location);
        _startBounds = form.Bounds;
        // Capturing keeps move and release events arriving after the pointer leaves the thin
        // strip.
        Capture = true;
        ResizeStarted?.Invoke(this, EventArgs.Empty);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (!_resizing) return;
        var form = FindForm();
        if (form is null) return;

        // Screen coordinates are used because the grip itself moves when the form's left or top
        // edge moves.
        var current = PointToScreen(e.Location);
        var dx = current.X - _startScreen.X;
        var dy = current.Y - _startScreen.Y;
        form.Bounds = ComputeBounds(_startBounds, dx, dy, form.MinimumSize);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        EndResize();
    }

    protected override void OnMouseCaptureChanged(EventArgs e)
    {
        base.OnMouseCaptureChanged(e);
        // Losing capture without a release, for example to another window, still ends the drag, so
        // _resizing cannot stay set.
        if (!Capture) EndResize();
    }

    private void EndResize()
    {
        if (!_resizing) return;
        // Clearing the flag before releasing capture makes the capture-changed callback return
        // early, so ResizeCompleted fires once per drag.
        _resizing = false;
        if (Capture) Capture = false;
        ResizeCompleted?.Invoke(this, EventArgs.Empty);
    }

    private bool LeftEdge => _hitTest is HitTest.Left or HitTest.TopLeft or HitTest.BottomLeft;
    private bool RightEdge => _hitTest is HitTest.Right or HitTest.TopRight or HitTest.BottomRight;
    private bool TopEdge => _hitTest is HitTest.TopLeft or HitTest.Top or HitTest.TopRight;
    private bool BottomEdge => _hitTest is HitTest.BottomLeft or HitTest.Bottom or HitTest.BottomRight;

    private Rectangle ComputeBounds(Rectangle start, int dx, int dy, Size minimumSize)
    {
        var result = start;
        // A non-positive minimum size is treated as zero.
        var minWidth = minimumSize.Width > 0 ? minimumSize.Width : 0;
        var minHeight = minimumSize.Height > 0 ? minimumSize.Height : 0;

        if (LeftEdge)
        {
            // The opposite edge stays fixed: with X=100, Width=300 (Right=400), min width 200 and
            // dx=150, X=min(250,200)=200 and Width=200.
            result.X = Math.Min(start.X + dx, start.Right - minWidth);
            result.Width = start.Right - result.X;
        }
        else if (RightEdge)
        {
            // Dragging the right edge only changes width, which is floored at the minimum width.
            result.Width = Math.Max(start.Width + dx, minWidth);
        }

        if (TopEdge)
        {
            // Same clamp as the left edge, keeping Bottom fixed.
            result.Y = Math.Min(start.Y + dy, start.Bottom - minHeight);
            result.Height = start.Bottom - result.Y;
        }
        else if (BottomEdge)
        {
            result.Height = Math.Max(start.Height + dy, minHeight);
        }

        return result;
    }
}

/// <summary>
/// Indeterminate loading bar: a fixed-width gradient block sweeping across a rounded track
/// for as long as it runs, with light and dark color sets.
/// </summary>
internal sealed class LoadingBar : Control
{
    private static readonly Color TrackLight = Color.FromArgb(46, 124, 140, 255);
    private static readonly Color TrackDark = Color.FromArgb(46, 143, 157, 255);
    private static readonly Color GradientFromLight = Color.FromArgb(124, 140, 255);
    private static readonly Color GradientToLight = Color.FromArgb(255, 127, 163);
    private static readonly Color GradientFromDark = Color.FromArgb(143, 157, 255);
    private static readonly Color GradientToDark = Color.FromArgb(255, 143, 176);
    private const float BlockWidth = 130f;

    private readonly System.Windows.Forms.Timer _timer;
    private float _offset;
    private Color _trackColor = TrackLight;
    private Color _gradientFrom = GradientFromLight;
    private Color _gradientTo = GradientToLight;

    public LoadingBar()
    {
        SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        // 30 ms ticks at 4 px each move the block about 133 px per second.
        _timer = new System.Windows.Forms.Timer { Interval = 30 };
        _timer.Tick += (_, _) =>
        {
            _offset += 4f;
            // After the block passes the right end it restarts at -BlockWidth, fully hidden, so it
            // slides in from the left.
            if (_offset > Width) _offset = -BlockWidth;
            Invalidate();
        };
    }

    public void ApplyDark(bool dark)
    {
        _trackColor = dark ? TrackDark : TrackLight;
        _gradientFrom = dark ? GradientFromDark : GradientFromLight;
        _gradientTo = dark ? GradientToDark : GradientToLight;
        Invalidate();
    }

    public bool Running
    {
        get => _timer.Enabled;
        set
        {
            _timer.Enabled = value;
            // Stopping repaints once; the block stays drawn at its last offset.
            if (!value) Invalidate();
        }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics;
        g.Clear(BackColor);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        // A radius of half the height rounds the track ends into semicircles.
        using (var trackPath = RoundedRect(new RectangleF(0, 0, Width, Height), Height / 2f))
        using (var trackBrush = new SolidBrush(_trackColor))
        {
            g.FillPath(trackBrush, trackPath);
        }

        // The block is inset 1 px top and bottom, and its height never drops below 1.
        var block = new RectangleF(_offset, 1, BlockWidth, Math.Max(Height - 2f, 1f));
        using var brush = new LinearGradientBrush(block, _gradientFrom, _gradientTo, LinearGradientMode.Horizontal);
        using var path = RoundedRect(block, Math.Max(block.Height / 2f, 1f));
        g.FillPath(brush, path);
    }

    protected override void Dispose(bool disposing)
    {
        // The timer is owned here and disposed with the control.
        if (disposing) _timer.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds a closed outline from four quarter arcs, clockwise from the top-left corner; a
    /// non-positive radius yields a plain rectangle.
    /// </summary>
    private static GraphicsPath RoundedRect(RectangleF bounds, float radius)
    {
        var path = new GraphicsPath();
        if (radius <= 0)
        {
            path.AddRectangle(bounds);
            return path;
        }
        // corner is the arc diameter, twice the radius.
        float corner = radius * 2, x = bounds.X, y = bounds.Y, w = bounds.Width, h = bounds.Height;
        path.AddArc(x, y, corner, corner, 180, 90);
        path.AddArc(x + w - corner, y, corner, corner, 270, 90);
        path.AddArc(x + w - corner, y + h - corner, corner, corner, 0, 90);
        path.AddArc(x, y + h - corner, corner, corner, 90, 90);
        path.CloseFigure();
        return path;
    }
}
