/*
 * Runs an input-injection self-test and returns 0 when every check passes or 1 otherwise. Run logs
 * the monitor layout, checks injected cursor moves against expected virtual-desktop points, then
 * shows one borderless topmost form centered on each monitor. It injects clicks and wheel turns
 * into every form, and key strokes and Korean input into the primary monitor's form, the only one
 * with a text box. The forms record what their window procedures receive, and WaitFor and Pump run
 * the message loop on this same thread so those records fill while the test waits. A wrong target
 * window throws AbortException and ends the run, and a finally block releases input, restores
 * cursor and input language, and closes the forms.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.Input;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace RemoteSupport.Agent.SelfTest
{
    /// <summary>
    /// 입력 주입 자가 테스트. 모니터별 테스트 폼(WinForms)을 띄우고 InputController로
    /// 이동·클릭·휠·키·한글 입력을 주입한 뒤, WM_MOUSE*/WM_KEY*/WndProc 이벤트로
    /// 결과를 검증한다. 실행 후 입력 언어와 커서를 복원한다.
    /// </summary>
    internal static class InputSelfTest
    {
        /// <summary>
        /// Upper bound for each WaitFor poll; a condition still false after one second counts as
        /// not received.
        /// </summary>
        private const int WaitMs = 1000;
        /// <summary>
        /// Size of each test form; Run centers a form of this size on its monitor.
        /// </summary>
        private const int FormWidth = 400;
        private const int FormHeight = 300;

        public static int Run(SelfTestLog log)
        {
            IList<MonitorInfo> monitors = MonitorEnumerator.GetMonitors();
            log.Info("monitors: " + monitors.Count);

            // DPI is only logged; a failed query logs "unknown" and does not fail the test.
            foreach (var m in monitors)
            {
                string dpi;
                if (PInvoke.GetDpiForMonitor((Windows.Win32.Graphics.Gdi.HMONITOR)m.Handle, Windows.Win32.UI.HiDpi.MONITOR_DPI_TYPE.MDT_EFFECTIVE_DPI, out var dpiX, out var dpiY).Succeeded)
                {
                    // Scale is effective DPI over 96 with integer division, so 144 logs as 150%
                    // and 120 as 125%.
                    dpi = string.Format(CultureInfo.InvariantCulture, "{0}x{1} ({2}%)", dpiX, dpiY, dpiX * 100 / 96);
                }
                else
                {
                    dpi = "unknown";
                }

                log.Info(string.Format(CultureInfo.InvariantCulture, "monitor {0} {1} at {2},{3} {4}x{5}{6} dpi {7}",
                    m.Id, m.Name, m.X, m.Y, m.Width, m.Height, m.Primary ? " primary" : "", dpi));
            }

            var virt = SystemInformation.VirtualScreen;
            log.Info(string.Format(CultureInfo.InvariantCulture, "virtual desktop {0},{1} {2}x{3}",
                virt.X, virt.Y, virt.Width, virt.Height));

            // With no monitors it returns 1 before saving or injecting anything, so there is
            // nothing to restore.
            if (monitors.Count == 0)
            {
                return 1;
            }

            var controller = new InputController();
            // Saved before the first injected move so the finally block can put the cursor back.
            PInvoke.GetCursorPos(out var savedCursor);

            // Saved because TestKorean switches the input language; the finally block restores it.
            var savedLang = InputLanguage.CurrentInputLanguage;
            log.Info("input language: " + savedLang.Culture.Name + " (" + savedLang.LayoutName + ")");

            var forms = new List<TestForm>();
            bool ok = true;
            try
            {
                // `&=` on bool always evaluates its right side, so every later test still runs
                // after one fails. Positions are checked before any form is shown.
                ok &= TestPositions(log, controller, monitors);

                foreach (var m in monitors)
                {
                    // Only the primary monitor's form gets a text box; the others have a null Box,
                    // which is why key tests use the primary form only.
                    var form = new TestForm(m.Primary);
                    // Centered on the monitor: a 1920x1080 monitor at 1920,0 gives a form at
                    // 2680,390. A monitor narrower than 400 gives a negative offset.
                    form.Bounds = new Rectangle(
                        m.X + (m.Width - FormWidth) / 2,
                        m.Y + (m.Height - FormHeight) / 2,
                        FormWidth, FormHeight);
                    form.Show();
                    forms.Add(form);
                }
                // Lets the new windows be created and shown before their bounds are logged and
                // input is aimed at them.
                Pump(200);

                // forms[i] belongs to monitors[i] because both lists were filled in the same
                // order.
                for (int i = 0; i < monitors.Count; i++)
                {
                    log.Info(string.Format(CultureInfo.InvariantCulture, "form {0} bounds {1},{2} {3}x{4} client {5}x{6}",
                        monitors[i].Id, forms[i].Bounds.X, forms[i].Bounds.Y,
                        forms[i].Bounds.Width, forms[i].Bounds.Height,
                        forms[i].ClientSize.Width, forms[i].ClientSize.Height));
                }

                // The primary monitor sorts with key 1 and the others with 0. OrderBy is stable,
                // so the non-primary monitors keep their order and the primary one is tested last.
                foreach (var i in Enumerable.Range(0, monitors.Count).OrderBy(i => monitors[i].Primary ? 1 : 0))
                {
                    ok &= TestMouse(log, controller, monitors[i], forms[i]);
                }

                // Index of the first monitor flagged primary; -1 when none is, which is logged as
                // a failure rather than thrown.
                int primaryIndex = monitors.ToList().FindIndex(m => m.Primary);
                if (primaryIndex < 0)
                {
                    log.Info("keys FAIL: no primary monitor");
                    ok = false;
                }
                else
                {
                    ok &= TestKeys(log, controller, monitors[primaryIndex], forms[primaryIndex]);
                    ok &= TestKorean(log, controller, monitors[primaryIndex], forms[primaryIndex]);
                }
            }
            catch (AbortException ex)
            {
                log.Info("ABORT: " + ex.Message);
                ok = false;
            }
            finally
            {
                // Held buttons and keys are released before the cursor and language are put back.
                controller.ReleaseAll();
                PInvoke.SetCursorPos(savedCursor.X, savedCursor.Y);
                try
                {
                    // Restoring the language can throw, so it is guarded and only logged, letting
                    // the forms still close.
                    InputLanguage.CurrentInputLanguage = savedLang;
                }
                catch (Exception ex)
                {
                    log.Info("restore input language failed: " + ex.Message);
                }

                // Lets the cursor move and language switch take effect before the restored state
                // is logged.
                Pump(50);
                log.Info("restored: cursor " + savedCursor.X + "," + savedCursor.Y
                    + ", input language " + InputLanguage.CurrentInputLanguage.Culture.Name);

                // Forms stay open until every restore step has finished.
                foreach (var f in forms)
                {
                    f.Close();
                }
                Pump(50);
            }

            return ok ? 0 : 1;
        }

        /// <summary>
        /// 모니터마다 모서리·중앙 등 여러 점으로 커서를 옮기고, 실제 커서 위치가
        /// 가상 데스크톱 좌표로 환산한 기대값과 같은지 확인한다.
        /// </summary>
        private static bool TestPositions(SelfTestLog log, InputController controller, IList<MonitorInfo> monitors)
        {
            bool allOk = true;
            foreach (var m in monitors)
            {
                int w = m.Width;
                int h = m.Height;
                // Corners, center and one inner point; for 1920x1080 these are 0,0 1919,1079
                // 960,540 640,720 1919,0 and 0,1079.
                var points = new[]
                {
                    new Point(0, 0),
                    new Point(w - 1, h - 1),
                    new Point(w / 2, h / 2),
                    new Point(w / 3, 2 * h / 3),
                    new Point(w - 1, 0),
                    new Point(0, h - 1),
                };

                int passed = 0;
                foreach (var p in points)
                {
                    // The expected virtual-desktop point comes from converting the
                    // monitor-relative point, while the Move command carries the relative point
                    // together with the monitor.
                    var (vx, vy) = AbsoluteCoords.ToVirtual(m, p.X, p.Y);
                    var expected = new Point(vx, vy);
                    controller.Execute(new InputCommand { Kind = InputKind.Move, X = p.X, Y = p.Y }, m);
                    // Captured by the lambda, so on timeout it still holds the last polled
                    // position, which the FAIL line logs.
                    var actual = Point.Empty;
                    bool hit = WaitFor(() =>
                    {
                        PInvoke.GetCursorPos(out actual);
                        // Exact equality: a point off by one pixel fails.
                        return actual == expected;
                    });
                    if (hit)
                    {
                        passed++;
                    }

                    log.Info(string.Format(CultureInfo.InvariantCulture, "position {0} ({1},{2}) expected {3},{4} actual {5},{6} {7}",
                        m.Id, p.X, p.Y, expected.X, expected.Y, actual.X, actual.Y, hit ? "PASS" : "FAIL"));
                }

                // A monitor passes only when all six points were reached.
                bool monitorOk = passed == points.Length;
                log.Info(string.Format(CultureInfo.InvariantCulture, "position monitor {0}: {1}/{2} {3}",
                    m.Id, passed, points.Length, monitorOk ? "PASS" : "FAIL"));
                allOk &= monitorOk;
            }

            return allOk;
        }

        /// <summary>
        /// 폼의 한 점에 버튼(왼쪽·오른쪽·가운데) 누름/뗌과 수직·수평 휠을 주입하고,
        /// 폼이 받은 이벤트의 버튼·좌표·델타를 검증한다.
        /// </summary>
        private static bool TestMouse(SelfTestLog log, InputController controller, MonitorInfo m, TestForm form)
        {
            // With a 400x300 client area the point is 300,200. That lies right of the text box,
            // which spans x 10 to 210, so the window under the point is the form rather than the
            // box.
            var client = new Point(form.ClientSize.Width * 3 / 4, form.ClientSize.Height * 2 / 3);
            var screen = form.PointToScreen(client);
            // Converted to monitor-relative because Execute takes the monitor: screen 2980,590 on
            // a monitor at 1920,0 gives 1060,590.
            int relX = screen.X - m.X;
            int relY = screen.Y - m.Y;
            log.Info(string.Format(CultureInfo.InvariantCulture, "mouse {0}: client {1},{2} screen {3},{4} monitor-relative {5},{6}",
                m.Id, client.X, client.Y, screen.X, screen.Y, relX, relY));

            bool ok = true;
            foreach (var button in new[] { MouseButton.Left, MouseButton.Right, MouseButton.Middle })
            {
                MouseButtons expectedButton;
                // The default branch covers Middle, the only remaining value in the array above.
                switch (button)
                {
                    case MouseButton.Left:
                        expectedButton = MouseButtons.Left;
                        break;
                    case MouseButton.Right:
                        expectedButton = MouseButtons.Right;
                        break;
                    default:
                        expectedButton = MouseButtons.Middle;
                        break;
                }

                // Each button is pressed and then released, so no button stays held into the next
                // step.
                foreach (var down in new[] { true, false })
                {
                    string step = string.Format(CultureInfo.InvariantCulture, "mouse {0} {1} {2}", m.Id, button, down ? "down" : "up");
                    // Checked before every press and release; if another window is under the
                    // point, AbortException ends the whole run.
                    EnsureUnderPoint(form, screen, step);
                    // Clearing first makes FirstOrDefault see only events caused by this step.
                    form.Mouse.Clear();
                    controller.Execute(new InputCommand { Kind = InputKind.Button, X = relX, Y = relY, Button = button, Down = down }, m);

                    string kind = down ? "down" : "up";
                    MouseRecord got = null;
                    bool received = WaitFor(() =>
                    {
                        got = form.Mouse.FirstOrDefault(r => r.Kind == kind);
                        return got != null;
                    });
                    // got is read only when received is true, because && stops at a false
                    // received. The client point must match exactly.
                    bool pass = received && got.Button == expectedButton && got.Client == client;
                    log.Info(string.Format(CultureInfo.InvariantCulture, "{0}: expected Mouse{1} {2} at {3},{4} actual {5} {6}",
                        step, down ? "Down" : "Up", expectedButton, client.X, client.Y,
                        received ? got.ToString() : "none (" + Describe(form.Mouse) + ")", pass ? "PASS" : "FAIL"));
                    ok &= pass;
                }
            }

            string wheelStep = "wheel " + m.Id;
            EnsureUnderPoint(form, screen, wheelStep);
            EnsureForeground(form, wheelStep);
            form.Mouse.Clear();
            // One command carries both axes: dy 120 should arrive as a MouseWheel delta of 120,
            // and dx -120 as a WM_MOUSEHWHEEL delta of -120.
            controller.Execute(new InputCommand { Kind = InputKind.Wheel, X = relX, Y = relY, WheelDx = -120, WheelDy = 120 }, m);

            MouseRecord vertical = null;
            MouseRecord horizontal = null;
            // The WaitFor result is not used; each axis is judged by whether its own record
            // arrived, so one missing axis still reports the other.
            WaitFor(() =>
            {
                vertical = form.Mouse.FirstOrDefault(r => r.Kind == "wheel");
                horizontal = form.Mouse.FirstOrDefault(r => r.Kind == "hwheel");
                return vertical != null && horizontal != null;
            });

            bool verticalOk = vertical != null && vertical.Delta == 120 && vertical.Client == client;
            bool horizontalOk = horizontal != null && horizontal.Delta == -120 && horizontal.Client == client;
            log.Info(string.Format(CultureInfo.InvariantCulture, "{0} dy: expected MouseWheel delta 120 at {1},{2} actual {3} {4}",
                wheelStep, client.X, client.Y, vertical != null ? vertical.ToString() : "none", verticalOk ? "PASS" : "FAIL"));
            log.Info(string.Format(CultureInfo.InvariantCulture, "{0} dx: expected WM_MOUSEHWHEEL delta -120 at {1},{2} actual {3} {4}",
                wheelStep, client.X, client.Y, horizontal != null ? horizontal.ToString() : "none", horizontalOk ? "PASS" : "FAIL"));

            // Non-short-circuit & returns false if any button step or either axis failed.
            return ok & verticalOk & horizontalOk;
        }

        /// <summary>
        /// 문자·Shift 조합·확장 키를 주입하고, TextBox가 받은 WM_KEY* 의 스캔 코드와
        /// 확장 비트, 최종 텍스트("a!")를 검증한다.
        /// </summary>
        private static bool TestKeys(SelfTestLog log, InputController controller, MonitorInfo m, TestForm form)
        {
            var box = form.Box;
            // Activating the form and focusing the box directs keystrokes to it; clearing gives
            // the final text check an empty start.
            form.Activate();
            box.Focus();
            box.Clear();
            Pump(50);
            EnsureForeground(form, "keys");

            // The final text is expected to be "a!": KeyA types a, Shift held around Digit1 is
            // expected to type !, ArrowLeft only moves the caret, the text box swallows the Enter
            // character, and ControlRight types nothing.
            var steps = new[]
            {
                Tuple.Create("KeyA", true),
                Tuple.Create("KeyA", false),
                Tuple.Create("ShiftLeft", true),
                Tuple.Create("Digit1", true),
                Tuple.Create("Digit1", false),
                Tuple.Create("ShiftLeft", false),
                Tuple.Create("ArrowLeft", true),
                Tuple.Create("ArrowLeft", false),
                Tuple.Create("NumpadEnter", true),
                Tuple.Create("NumpadEnter", false),
                Tuple.Create("ControlRight", true),
                Tuple.Create("ControlRight", false),
            };

            bool ok = true;
            foreach (var s in steps)
            {
                string code = s.Item1;
                bool down = s.Item2;
                string step = "key " + code + " " + (down ? "down" : "up");
                EnsureForeground(form, step);
                // The mapped stroke supplies the expected scan code and extended bit; the return
                // value is not checked.
                KeyMap.TryMap(code, out var stroke);
                // Records added before this stroke are skipped, so a match must come from this
                // injection.
                int start = box.Keys.Count;
                controller.Execute(new InputCommand { Kind = InputKind.Key, Code = code, Down = down }, m);

                KeyRecord got = null;
                bool received = WaitFor(() =>
                {
                    // Matches on direction, scan code and extended bit only; Vk and the SYSKEY
                    // flag are not compared.
                    got = box.Keys.Skip(start).FirstOrDefault(k => k.Down == down && k.Scan == stroke.Scan && k.Extended == stroke.Extended);
                    return got != null;
                });
                log.Info(string.Format(CultureInfo.InvariantCulture, "{0}: expected {1} scan=0x{2:X2} ext={3} actual {4} {5}",
                    step, down ? "WM_KEYDOWN" : "WM_KEYUP", stroke.Scan, stroke.Extended ? 1 : 0,
                    received ? got.ToString() : "none (" + string.Join(", ", box.Keys.Skip(start)) + ")",
                    received ? "PASS" : "FAIL"));
                ok &= received;
            }

            string text = null;
            // Assigning inside the lambda keeps the last text read, so the log shows it even on
            // timeout.
            bool textOk = WaitFor(() => (text = box.Text) == "a!");
            log.Info("keys text: expected \"a!\" actual " + Quote(text) + " " + (textOk ? "PASS" : "FAIL"));
            return ok & textOk;
        }

        /// <summary>
        /// ko-KR 입력기로 바꾼 뒤 한/영 전환(Lang1)과 자모 키를 주입해, 최종
        /// 텍스트가 "한a"가 되는지 검증한다.
        /// </summary>
        private static bool TestKorean(SelfTestLog log, InputController controller, MonitorInfo m, TestForm form)
        {
            InputLanguage korean = null;
            // The first installed ko-KR language is used. Without one, a SKIP line marked FAIL is
            // logged and false returned, which fails Run.
            foreach (InputLanguage lang in InputLanguage.InstalledInputLanguages)
            {
                if (lang.Culture.Name == "ko-KR")
                {
                    korean = lang;
                    break;
                }
            }

            if (korean == null)
            {
                log.Info("korean: SKIP (ko-KR 입력기 없음) FAIL");
                return false;
            }

            var box = form.Box;
            box.Focus();
            // The box is focused before the switch, and the 100 ms pump lets the new language take
            // effect before keys are injected.
            InputLanguage.CurrentInputLanguage = korean;
            box.Clear();
            Pump(100);
            log.Info("korean: input language " + InputLanguage.CurrentInputLanguage.Culture.Name
                + " (" + InputLanguage.CurrentInputLanguage.LayoutName + ")");

            // Each code is pressed and released. The first Lang1 is expected to switch to Hangul,
            // KeyG, KeyK and KeyS to compose one syllable, and the second Lang1 to switch back so
            // KeyA types a.
            foreach (var code in new[] { "Lang1", "KeyG", "KeyK", "KeyS", "Lang1", "KeyA" })
            {
                foreach (var down in new[] { true, false })
                {
                    string step = "korean " + code + " " + (down ? "down" : "up");
                    EnsureForeground(form, step);
                    KeyMap.TryMap(code, out var stroke);
                    int start = box.Keys.Count;
                    controller.Execute(new InputCommand { Kind = InputKind.Key, Code = code, Down = down }, m);

                    // These waits only give messages time to arrive before logging; their results
                    // are ignored, and only the final text decides pass or fail.
                    if (!stroke.Toggle)
                    {
                        WaitFor(() => box.Keys.Skip(start).Any(k => k.Down == down && k.Scan == stroke.Scan));
                    }
                    else if (down)
                    {
                        // For a toggle stroke the wait runs on the press and looks for a key-up
                        // record with the stroke's virtual key; its release step does not wait.
                        WaitFor(() => box.Keys.Skip(start).Any(k => !k.Down && k.Vk == stroke.VirtualKey));
                    }

                    // Logs the records added by this step and the current text, to show where
                    // composition went wrong.
                    log.Info(step + ": received "
                        + (box.Keys.Count > start ? string.Join(", ", box.Keys.Skip(start)) : "none")
                        + ", text " + Quote(box.Text));
                }
            }

            string text = null;
            bool ok = WaitFor(() => (text = box.Text) == "한a");
            log.Info("korean text: expected \"한a\" actual " + Quote(text) + " " + (ok ? "PASS" : "FAIL"));
            return ok;
        }

        /// <summary>
        /// 되돌릴 수 없는 동작(마우스 버튼·휠) 직전에 호출한다. 점 아래 창이 폼이
        /// 아니면 폼을 포그라운드로 올려 다시 확인하고, 그래도 아니면 실행을 중단한다.
        /// </summary>
        private static void EnsureUnderPoint(TestForm form, Point screen, string step)
        {
            // Handles are compared as nint. If a child control lies under the point, its handle is
            // returned, which counts as a mismatch.
            if ((nint)PInvoke.WindowFromPoint(screen) == form.Handle)
            {
                return;
            }

            // One retry: the form is brought to the foreground, messages are pumped for 100 ms,
            // and the point is checked again. A second mismatch throws instead of injecting.
            PInvoke.SetForegroundWindow((HWND)form.Handle);
            Pump(100);
            nint reached = PInvoke.WindowFromPoint(screen);
            if (reached == form.Handle)
            {
                return;
            }

            throw new AbortException(string.Format(CultureInfo.InvariantCulture,
                "{0}: window under point is 0x{1:X} (form 0x{2:X}), not injecting",
                step, ((IntPtr)reached).ToInt64(), form.Handle.ToInt64()));
        }

        /// <summary>
        /// 키보드는 마우스 좌표와 달리 커서 위치로 대상 창이 결정되지 않으므로
        /// 포그라운드 창이 폼이어야 한다.
        /// </summary>
        private static void EnsureForeground(TestForm form, string step)
        {
            // Same single-retry pattern as EnsureUnderPoint, but it checks the foreground window
            // instead of the window under a point.
            if ((nint)PInvoke.GetForegroundWindow() == form.Handle)
            {
                return;
            }

            PInvoke.SetForegroundWindow((HWND)form.Handle);
            Pump(100);
            nint foreground = PInvoke.GetForegroundWindow();
            if (foreground == form.Handle)
            {
                return;
            }

            throw new AbortException(string.Format(CultureInfo.InvariantCulture,
                "{0}: foreground window is 0x{1:X} (form 0x{2:X}), not injecting",
                step, ((IntPtr)foreground).ToInt64(), form.Handle.ToInt64()));
        }

        /// <summary>
        /// Pumps messages and tests the condition about every 5 ms, returning true at the first
        /// success. It returns false once WaitMs has passed, and the condition is tested at least
        /// once. Pumping is needed because the forms live on this thread, so their records only
        /// fill while messages are dispatched.
        /// </summary>
        private static bool WaitFor(Func<bool> condition)
        {
            var sw = Stopwatch.StartNew();
            while (true)
            {
                Application.DoEvents();
                if (condition())
                {
                    return true;
                }

                if (sw.ElapsedMilliseconds >= WaitMs)
                {
                    return false;
                }

                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// The do-while pumps at least once, even for 0 ms, and keeps pumping until the given time
        /// has passed.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            var sw = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            while (sw.ElapsedMilliseconds < milliseconds);
        }

        /// <summary>
        /// Returns "nothing" for an empty list, so a failed mouse step shows that no event arrived
        /// at all.
        /// </summary>
        private static string Describe(IEnumerable<MouseRecord> records)
        {
            var list = records.Select(r => r.ToString()).ToList();
            return list.Count == 0 ? "nothing" : string.Join(", ", list);
        }

        /// <summary>
        /// Appends each char as a code point for the log: "a!" becomes "a!" [U+0061 U+0021], and
        /// null becomes null.
        /// </summary>
        private static string Quote(string s)
        {
            if (s == null)
            {
                return "null";
            }

            var sb = new StringBuilder("\"" + s + "\" [");
            for (int i = 0; i < s.Length; i++)
            {
                // Works per UTF-16 char, so a surrogate pair shows as two codes.
                sb.Append(i == 0 ? "" : " ").Append("U+").Append(((int)s[i]).ToString("X4", CultureInfo.InvariantCulture));
            }

            return sb.Append(']').ToString();
        }

        /// <summary>목표 창을 검증해 안전하게 중단해야 할 때 던진다(로그의 ABORT).</summary>
        private sealed class AbortException : Exception
        {
            public AbortException(string reason)
                : base(reason)
            {
            }
        }

        /// <summary>
        /// Kind is one of "down", "up", "wheel" or "hwheel", set by TestForm; TestMouse selects
        /// records by it.
        /// </summary>
        private sealed class MouseRecord
        {
            public string Kind;
            public MouseButtons Button;
            public Point Client;
            public int Delta;

            public override string ToString()
            {
                // Any Kind other than down or up is formatted as a wheel record: "wheel" as
                // MouseWheel, anything else as WM_MOUSEHWHEEL.
                if (Kind == "down" || Kind == "up")
                {
                    return string.Format(CultureInfo.InvariantCulture, "Mouse{0} {1} at {2},{3}",
                        Kind == "down" ? "Down" : "Up", Button, Client.X, Client.Y);
                }

                return string.Format(CultureInfo.InvariantCulture, "{0} delta {1} at {2},{3}",
                    Kind == "wheel" ? "MouseWheel" : "WM_MOUSEHWHEEL", Delta, Client.X, Client.Y);
            }
        }

        /// <summary>
        /// Fields are decoded from one WM_KEY* or WM_SYSKEY* message in RecordingTextBox.WndProc.
        /// </summary>
        private sealed class KeyRecord
        {
            public bool Down;
            /// <summary>
            /// True for the SYSKEY messages; shown in ToString but never matched by the tests.
            /// </summary>
            public bool System;
            public int Vk;
            public int Scan;
            public bool Extended;

            public override string ToString()
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}{1} vk=0x{2:X2} scan=0x{3:X2} ext={4}",
                    System ? "WM_SYSKEY" : "WM_KEY", Down ? "DOWN" : "UP", Vk, Scan, Extended ? 1 : 0);
            }
        }

        /// <summary>
        /// 자가 테스트가 마우스 입력을 기록하고 검증하는 WinForms 테스트 폼.
        /// </summary>
        private sealed class TestForm : Form
        {
            /// <summary>
            /// Message id handled in WndProc, because the MouseWheel handler below records only
            /// vertical turns.
            /// </summary>
            private const int WM_MOUSEHWHEEL = 0x020E;
            public readonly RecordingTextBox Box;
            /// <summary>
            /// Filled on the UI thread by the handlers below; TestMouse clears it before each step
            /// and reads it while pumping.
            /// </summary>
            public readonly List<MouseRecord> Mouse = new List<MouseRecord>();

            public TestForm(bool withTextBox)
            {
                FormBorderStyle = FormBorderStyle.None;
                TopMost = true;
                ShowInTaskbar = false;
                // Manual start position lets the Bounds set by Run apply as given. AutoScaleMode
                // None keeps WinForms from scaling the layout, so client points stay as computed.
                StartPosition = FormStartPosition.Manual;
                AutoScaleMode = AutoScaleMode.None;
                BackColor = Color.LightSteelBlue;
                Text = "remote-support input selftest";

                if (withTextBox)
                {
                    // ImeMode.Alpha requests alphanumeric IME mode for the box when it gets focus.
                    Box = new RecordingTextBox
                    {
                        Location = new Point(10, 10),
                        Width = 200,
                        ImeMode = ImeMode.Alpha,
                    };
                    Controls.Add(Box);
                }

                // Each handler stores the event's button, client location and, for the wheel, the
                // signed delta.
                MouseDown += (s, e) => Mouse.Add(new MouseRecord { Kind = "down", Button = e.Button, Client = e.Location });
                MouseUp += (s, e) => Mouse.Add(new MouseRecord { Kind = "up", Button = e.Button, Client = e.Location });
                MouseWheel += (s, e) => Mouse.Add(new MouseRecord { Kind = "wheel", Client = e.Location, Delta = e.Delta });
            }

            protected override void WndProc(ref Message m)
            {
                // Both LPARAM words are read as signed shorts so that negative coordinates
                // survive. On a monitor left of the primary, x -500 arrives as low word 0xFE0C and
                // the cast gives back -500. The delta is the signed high word of WPARAM, -120 in
                // this test. The point is converted to client coordinates so it can be compared
                // with TestMouse's client point.
                if (m.Msg == WM_MOUSEHWHEEL)
                {
                    // WM_MOUSEHWHEEL은 스크린 좌표를 LPARAM으로 보낸다.
                    var screen = new Point(unchecked((short)m.LParam.ToInt64()), unchecked((short)(m.LParam.ToInt64() >> 16)));
                    Mouse.Add(new MouseRecord { Kind = "hwheel", Client = PointToClient(screen), Delta = unchecked((short)(m.WParam.ToInt64() >> 16)) });
                }

                // The record is taken before base processing, so it exists whatever the form does
                // with the message.
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// WndProc으로 WM_KEY*/WM_SYSKEY*를 기록하는 TextBox. Enter 문자는
        /// KeyPress에서 삼킨다.
        /// </summary>
        private sealed class RecordingTextBox : TextBox
        {
            private const int WM_KEYDOWN = 0x0100;
            private const int WM_KEYUP = 0x0101;
            private const int WM_SYSKEYDOWN = 0x0104;
            private const int WM_SYSKEYUP = 0x0105;
            /// <summary>
            /// Appended by WndProc; the tests read only entries past a saved count, so earlier
            /// records are never cleared.
            /// </summary>
            public readonly List<KeyRecord> Keys = new List<KeyRecord>();

            public RecordingTextBox()
            {
                // Marks the carriage return from Enter as handled so the box does not act on it,
                // which keeps the "a!" text that TestKeys compares.
                KeyPress += (s, e) => { if (e.KeyChar == '\r') e.Handled = true; };
            }

            protected override void WndProc(ref Message m)
            {
                // Both plain and SYSKEY messages are recorded before base processing, so every
                // stroke is logged even when the box acts on it.
                if (m.Msg == WM_KEYDOWN || m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYDOWN || m.Msg == WM_SYSKEYUP)
                {
                    // Bits 16 to 23 of LPARAM hold the scan code and bit 24 the extended flag. The
                    // virtual key is the low word of WPARAM.
                    var lp = m.LParam.ToInt64();
                    Keys.Add(new KeyRecord
                    {
                        Down = m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN,
                        System = m.Msg == WM_SYSKEYDOWN || m.Msg == WM_SYSKEYUP,
                        Vk = (int)(m.WParam.ToInt64() & 0xFFFF),
                        Scan = (int)((lp >> 16) & 0xFF),
                        Extended = ((lp >> 24) & 1) != 0,
                    });
                }

                base.WndProc(ref m);
            }
        }
    }
}
