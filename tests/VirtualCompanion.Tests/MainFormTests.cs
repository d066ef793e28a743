using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using VirtualCompanion.Desktop;
using Xunit;

// Windows Forms wants one UI thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VirtualCompanion.Tests;

public sealed class MainFormTests
{
    private static MainForm Open()
    {
        var form = new MainForm();
        form.Show();
        Application.DoEvents();
        return form;
    }

    // The grip the user would press at this point of the window: the topmost child there.
    private static EdgeGrip GripAt(Form form, int x, int y) => (EdgeGrip)form.GetChildAtPoint(new Point(x, y));

    private static void Raise(object target, string method, EventArgs e) =>
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(target, new object[] { e });

    private static void Drag(EdgeGrip grip, int dx, int dy, bool release = true, MouseButtons button = MouseButtons.Left)
    {
        Raise(grip, "OnMouseDown", new MouseEventArgs(button, 1, 1, 1, 0));
        Raise(grip, "OnMouseMove", new MouseEventArgs(button, 0, 1 + dx, 1 + dy, 0));
        if (release) Raise(grip, "OnMouseUp", new MouseEventArgs(button, 1, 1 + dx, 1 + dy, 0));
    }

    // The middle row of pixels that the bar paints.
    private static string Frame(LoadingBar bar)
    {
        using var bitmap = new Bitmap(bar.Width, bar.Height);
        bar.DrawToBitmap(bitmap, new Rectangle(0, 0, bar.Width, bar.Height));
        return string.Join(",", Enumerable.Range(0, bar.Width).Select(x => bitmap.GetPixel(x, bar.Height / 2).ToArgb()));
    }

    [Fact]
    public void RightEdgeDragWidensTheWindowByTheDrag()
    {
        using var form = Open();
        var start = form.Bounds;
        Drag(GripAt(form, form.ClientSize.Width - 1, form.ClientSize.Height / 2), 50, 20);
        Assert.Equal(new Rectangle(start.X, start.Y, start.Width + 50, start.Height), form.Bounds);
    }

    [Fact]
    public void LeftEdgeDragPastTheMinimumStopsThereWithTheRightEdgeFixed()
    {
        using var form = Open();
        var start = form.Bounds;
        Drag(GripAt(form, 0, form.ClientSize.Height / 2), 1000, 0);
        Assert.Equal(new Rectangle(start.Right - form.MinimumSize.Width, start.Y, form.MinimumSize.Width, start.Height), form.Bounds);
    }

    [Fact]
    public void TopLeftCornerDragMovesBothAxesAndKeepsTheOppositeEdgesFixed()
    {
        using var form = Open();
        var start = form.Bounds;
        Drag(GripAt(form, 0, 0), -20, -30);
        Assert.Equal(Rectangle.FromLTRB(start.X - 20, start.Y - 30, start.Right, start.Bottom), form.Bounds);
    }

    [Fact]
    public void MaximizedWindowIgnoresTheDrag()
    {
        // Without a window manager X11 does not maximize a shown window, so the state is set
        // before the window exists.
        using var form = new MainForm { WindowState = FormWindowState.Maximized };
        var grip = GripAt(form, form.ClientSize.Width - 1, form.ClientSize.Height / 2);
        var start = form.Bounds;
        Drag(grip, -50, 0);
        Assert.Equal(start, form.Bounds);
    }

    [Fact]
    public void ResizeEventsFireOncePerDragAndWhenCaptureIsLost()
    {
        using var form = Open();
        var grip = GripAt(form, form.ClientSize.Width - 1, form.ClientSize.Height / 2);
        int started = 0, completed = 0;
        grip.ResizeStarted += (_, _) => started++;
        grip.ResizeCompleted += (_, _) => completed++;

        Drag(grip, 10, 0, button: MouseButtons.Right);
        Assert.Equal((0, 0), (started, completed));

        Drag(grip, 10, 0);
        Assert.Equal((1, 1), (started, completed));

        Drag(grip, 10, 0, release: false);
        grip.Capture = false;
        Assert.Equal((2, 2), (started, completed));
    }

    [Fact]
    public void LoadingBarSweepsOnceTheWindowIsShownAndStopsWhenNotRunning()
    {
        using var form = Open();
        var bar = form.Controls.OfType<LoadingBar>().Single();
        // A frame after a few ticks of the timer: the block moves on while the bar runs.
        string Later()
        {
            for (var i = 0; i < 10; i++) { Thread.Sleep(30); Application.DoEvents(); }
            return Frame(bar);
        }
        Assert.NotEqual(Later(), Later());
        bar.Running = false;
        Assert.Equal(Later(), Later());

        // A new bar ticked by hand: at 4 px a tick the block passes the right edge of the 400 px
        // bar at tick 101 and comes in again from the left, 26 px in at tick 140, so it covers
        // x 100 while x 300 shows bare track.
        using var fresh = new MainForm();
        var still = fresh.Controls.OfType<LoadingBar>().Single();
        var timer = typeof(LoadingBar).GetField("_timer", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(still)!;
        for (var i = 0; i < 140; i++) Raise(timer, "OnTick", EventArgs.Empty);
        var row = Frame(still).Split(',');
        Assert.NotEqual(row[300], row[100]);
    }

    [Fact]
    public void DarkAppThemeOpensTheWindowInTheDarkSet()
    {
        using var key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
        var saved = key.GetValue("AppsUseLightTheme");
        key.SetValue("AppsUseLightTheme", 0);
        try
        {
            using var form = new MainForm();
            var bar = form.Controls.OfType<LoadingBar>().Single();
            var opened = Frame(bar);
            bar.ApplyDark(false);
            Assert.NotEqual(Frame(bar), opened);
            bar.ApplyDark(true);
            Assert.Equal(Frame(bar), opened);
        }
        finally
        {
            if (saved is null) key.DeleteValue("AppsUseLightTheme");
            else key.SetValue("AppsUseLightTheme", saved);
        }
    }
}
