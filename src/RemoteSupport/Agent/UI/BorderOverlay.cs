/*
 * Draws a red frame on each monitor while the screen is viewed. ShowAll creates one topmost,
 * click-through, non-activating window per monitor. Each window is shaped with a region so only a
 * Thickness-wide edge remains, and it is excluded from screen capture. Windows whose capture
 * exclusion fails stay hidden, and AffinityResults reports per monitor which ones were shown;
 * disposing the overlay closes all windows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RemoteSupport.Agent.Capture;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace RemoteSupport.Agent.UI;

/// <summary>
/// '보는 중' 테두리. 화면 캡처에서 제외되므로 원격 화면에는 보이지 않고 이 PC의 사용자에게만 보입니다.
/// 클릭은 통과하고 창은 활성화되지 않습니다.
/// </summary>
internal sealed class BorderOverlay : IDisposable
{
    /// <summary>
    /// Frame width in physical pixels; AutoScaleMode.None and the ignored DPI message keep it from
    /// being scaled.
    /// </summary>
    public const int Thickness = 4;

    private readonly List<BorderWindow> windows = new();

    private BorderOverlay()
    {
    }

    public IDictionary<int, bool> AffinityResults
    {
        get
        {
            // Builds a fresh snapshot on each read. A monitor whose window stayed hidden maps to
            // false, and a repeated Id keeps the last window's value.
            var results = new Dictionary<int, bool>();
            foreach (var window in windows)
                results[window.MonitorId] = window.IsDisplayed;
            return results;
        }
    }

    public static BorderOverlay ShowAll()
    {
        var overlay = new BorderOverlay();
        try
        {
            foreach (var monitor in MonitorEnumerator.GetMonitors())
            {
                var window = new BorderWindow(monitor);
                // Added before Display, so a throw inside Display still leaves the window in the
                // list for Dispose.
                overlay.windows.Add(window);
                window.Display();
            }
        }
        catch (Exception)
        {
            // 부분 생성된 창은 정리 후 전파합니다. 화면 여러 개 중
            // 일부만 표시되면 '보는 중' 테두리가 잘못된 신뢰 상태로 남습니다.
            overlay.Dispose();
            throw;
        }
        return overlay;
    }

    public void Dispose()
    {
        foreach (var window in windows)
        {
            if (!window.IsDisposed)
                window.Dispose();
        }
        // Clearing the list makes a second Dispose do nothing and leaves AffinityResults empty.
        windows.Clear();
    }

    private sealed class BorderWindow : Form
    {
        private const int WM_DPICHANGED = 0x02E0;
        /// <summary>HWND_TOPMOST의 (HWND)-1 센티널.</summary>
        private static readonly HWND TopMostHwnd = new((nint)(-1));
        private readonly MonitorInfo monitor;
        private bool affinityOk;

        public BorderWindow(MonitorInfo monitor)
        {
            this.monitor = monitor;
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.FromArgb(255, 0, 0);
        }

        public int MonitorId
        {
            get { return monitor.Id; }
        }

        public bool IsDisplayed { get; private set; }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                var createParams = base.CreateParams;
                // WS_EX_NOACTIVATE | WS_EX_LAYERED | WS_EX_TOOLWINDOW | WS_EX_TRANSPARENT | WS_EX_TOPMOST
                createParams.ExStyle |= 0x080800A8;
                return createParams;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            var handle = (HWND)Handle;
            // A layered window is not drawn until its attributes are set; alpha 255 makes it fully
            // opaque.
            PInvoke.SetLayeredWindowAttributes(
                handle,
                new COLORREF(0u),
                255,
                LAYERED_WINDOW_ATTRIBUTES_FLAGS.LWA_ALPHA);
            // Stays false when the call fails, which keeps Display from showing this window.
            affinityOk = PInvoke.SetWindowDisplayAffinity(
                handle,
                WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
        }

        /// <summary>
        /// 모니터 전체를 덮는 창을 맨 위에 놓고, 가장자리 Thickness만 남긴 Region으로 테두리만 보이게 합니다.
        /// 캡처 제외에 실패한 창은 표시하지 않습니다.
        /// </summary>
        public void Display()
        {
            // Reading Handle creates the window handle if needed, which runs OnHandleCreated and
            // sets affinityOk before it is checked here.
            var handle = (HWND)Handle;
            if (!affinityOk)
                return;

            PInvoke.SetWindowPos(
                handle,
                TopMostHwnd,
                monitor.X,
                monitor.Y,
                monitor.Width,
                monitor.Height,
                SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE);

            // For a 1920x1080 monitor this removes the inner 1912x1072 rectangle at (4,4), leaving
            // a 4-pixel frame. A monitor of 8 pixels or less in one dimension gets an empty inner
            // rectangle and is filled entirely.
            var region = new Region(new Rectangle(0, 0, monitor.Width, monitor.Height));
            region.Exclude(new Rectangle(
                Thickness, Thickness,
                Math.Max(0, monitor.Width - Thickness * 2), Math.Max(0, monitor.Height - Thickness * 2)));
            Region = region;

            Show();
            // After Show, the window is put back at the top of the topmost band, keeping the
            // position and size set above.
            PInvoke.SetWindowPos(
                handle,
                TopMostHwnd,
                0,
                0,
                0,
                0,
                SET_WINDOW_POS_FLAGS.SWP_NOACTIVATE
                    | SET_WINDOW_POS_FLAGS.SWP_NOMOVE
                    | SET_WINDOW_POS_FLAGS.SWP_NOSIZE);

            IsDisplayed = true;
        }

        protected override void WndProc(ref Message message)
        {
            // DPI 변경에 따른 창 크기 조정을 막습니다.
            if (message.Msg == WM_DPICHANGED)
                return;

            base.WndProc(ref message);
        }
    }
}
