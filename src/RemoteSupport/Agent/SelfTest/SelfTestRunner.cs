/*
 * Parses the --selftest command line, opens a per-test log under artifacts and dispatches to one
 * test, which returns 0 for pass or 1 for fail; an exception escaping a test is logged and becomes
 * a fail. The capture test grabs one frame per monitor through DXGI and GDI and checks its size
 * and contrast. The encode test paces captures into an H.264 encoder and checks the key frames in
 * its output. The net test drops and resumes a server link, and the env test reports registry,
 * assembly and encoder facts. Every test writes through the shared log and into the artifacts
 * folder, which is relative to the working directory.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using RemoteSupport.Agent.Capture;
using RemoteSupport.Agent.Encode;
using RemoteSupport.Agent.Net;
using RemoteSupport.Agent.Session;
using Windows.Win32;

namespace RemoteSupport.Agent.SelfTest
{
    // Headless self tests. Artifacts go to the working directory under artifacts/.
    // Exit code 0 = PASS, 1 = FAIL. The CLI attaches to the parent console first.
    internal static class SelfTestRunner
    {
        /// <summary>
        /// Relative path, so the log, PNGs and out.h264 land under whatever working directory the
        /// process was started from.
        /// </summary>
        private const string ArtifactsDir = "artifacts";

        // .NET Framework 4.8 Release number.
        private const int Net48Release = 528040;

        private const string Usage =
            "usage: RemoteAgent.exe --selftest <capture|encode|net|input|border|env> [--seconds N] [--server ws(s)://host/agent]\n" +
            "       RemoteAgent.exe --selftest handoff\n" +
            "  env: 실행 환경 점검 (.NET 버전, 어셈블리 참조 해석, 서버 주소). 옵션 없음\n" +
            "  input: 실제 마우스·키보드 입력을 주입한다. 실행 중 마우스·키보드를 만지지 마세요\n" +
            "  handoff: 일반 실행과 같은 고객 창. [관리자 권한으로 재실행]이 runas 없이 같은 권한으로 다시 띄운다 (옵션 없음)";

        /// <summary>
        /// Only the encode test reads the seconds value; the other tests accept --seconds but
        /// ignore it.
        /// </summary>
        private const int DefaultSeconds = 5;

        /// <summary>
        /// 15 fps gives a frame slot of about 66.7 ms; 2000 kbps is the starting bitrate, lowered
        /// to 1000 three quarters of the way through the run.
        /// </summary>
        private const int EncodeFps = 15;
        private const int EncodeKbps = 2000;

        /// <summary>
        /// Matches only the exact two-argument form; TryParse rejects handoff, so the caller must
        /// check this before calling Run.
        /// </summary>
        public static bool IsHandoff(string[] args)
        {
            return args.Length == 2 && args[0] == "--selftest" && args[1] == "handoff";
        }

        /// <summary>
        /// Parse errors go to stderr with the usage text and return 1 before any log file is
        /// created.
        /// </summary>
        public static int Run(string[] args)
        {
            // ATTACH_PARENT_PROCESS
            PInvoke.AttachConsole(uint.MaxValue);

            string name;
            int seconds;
            Uri server;
            string parseError;
            if (!TryParse(args, out name, out seconds, out server, out parseError))
            {
                Console.Error.WriteLine(parseError);
                Console.Error.WriteLine(Usage);
                return 1;
            }

            // The input test writes input.log; the others write selftest_<name>.log, for example
            // selftest_encode.log.
            string logName = name == "input" ? "input.log" : "selftest_" + name + ".log";
            using (var log = new SelfTestLog(Path.Combine(ArtifactsDir, logName)))
            {
                log.Info("selftest " + name + " start (agent " + AppInfo.Version + ")");
                int exit;
                try
                {
                    // TryParse has already limited the name to the six tests, so the default
                    // branch is reached only for net, and server is non-null there.
                    switch (name)
                    {
                        case "capture": exit = RunCapture(log); break;
                        case "encode": exit = RunEncode(log, seconds); break;
                        case "input": exit = InputSelfTest.Run(log); break;
                        case "border": exit = BorderSelfTest.Run(log, ArtifactsDir); break;
                        case "env": exit = RunEnv(log); break;
                        default: exit = RunNet(log, server); break;
                    }
                }
                catch (Exception e)
                {
                    // Any exception from a test becomes exit 1, so the end line below is still
                    // written before the log is closed.
                    log.Info("FAILED: " + e);
                    exit = 1;
                }
                log.Info("selftest " + name + " end: " + (exit == 0 ? "PASS" : "FAIL") + " (exit " + exit + ")");
                return exit;
            }
        }

        // Checks the runtime environment without connecting to the server.
        private static int RunEnv(SelfTestLog log)
        {
            log.Info("version: " + AppInfo.Version);
            log.Info("server: " + AppInfo.ServerUrl);
            log.Info("insecure_allowed: " + AppInfo.AllowInsecureServer.ToString());

            string display = ReadHklm(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "DisplayVersion");
            string build = ReadHklm(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild");
            log.Info("os: " + Environment.OSVersion + " (DisplayVersion " + (display ?? "?") + ", build " + (build ?? "?") + ")");

            // Release is parsed as plain digits only; if it is missing or does not parse,
            // releaseNumber stays 0 and the version check fails.
            string release = ReadHklm(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release");
            int releaseNumber = 0;
            if (release != null)
            {
                int.TryParse(release, NumberStyles.None, CultureInfo.InvariantCulture, out releaseNumber);
            }
            log.Info("dotnet_release: " + (release ?? "none"));

            // The executable's folder is listed in case-insensitive order, so the log shows what
            // sits beside the exe when a reference does not resolve.
            string[] files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)
                .Select(Path.GetFileName)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToArray();
            log.Info("exe_dir_files: " + string.Join(", ", files));

            // Assembly.Load is passed as the loader; any names returned here count against the
            // pass result below.
            IList<string> unresolved = DependencyCheck.FindUnresolved(
                System.Reflection.Assembly.GetExecutingAssembly(),
                System.Reflection.Assembly.Load);
            log.Info("unresolved: " + (unresolved.Count == 0 ? "none" : string.Join("; ", unresolved)));

            // H.264 base filters (missing on Windows N/KN until the Media Feature Pack is installed).
            string h264Reason;
            bool h264 = H264Encoder.IsAvailable(out h264Reason);
            log.Info("h264_encoder: " + (h264 ? "yes" : "no (" + h264Reason + ")"));

            // All three must hold: a .NET release of at least 528040, no unresolved references and
            // an H.264 encoder. An unresolved reference is reported only through the unresolved
            // line above.
            bool pass = releaseNumber >= Net48Release && unresolved.Count == 0 && h264;
            if (!h264)
            {
                log.Info("FAIL: H.264 encoder not available (Windows N/KN needs the Media Feature Pack)");
            }
            if (releaseNumber < Net48Release)
            {
                log.Info("FAIL: .NET Framework 4.8 required (Release >= " + Net48Release + ")");
            }
            return pass ? 0 : 1;
        }

        private static string ReadHklm(string subKey, string name)
        {
            // Returns null when the key or value is missing or when opening it throws, so callers
            // need only a null check.
            try
            {
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey))
                {
                    object v = key == null ? null : key.GetValue(name);
                    // The value is converted with the invariant culture, so a numeric value such
                    // as Release comes back as plain digits.
                    return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// For each monitor, tries DXGI first, where a failure to create is only logged. GDI is
        /// then always tested, and the kind the factory picks by default is logged. The test passes
        /// only with at least one monitor, a valid frame from every capturer that was created, and
        /// a passing cursor test.
        /// </summary>
        private static int RunCapture(SelfTestLog log)
        {
            IList<MonitorInfo> monitors = MonitorEnumerator.GetMonitors();
            log.Info("monitors: " + monitors.Count);
            foreach (MonitorInfo m in monitors)
            {
                log.Info(string.Format(CultureInfo.InvariantCulture, "monitor {0} {1} at {2},{3} {4}x{5}{6}",
                    m.Id, m.Name, m.X, m.Y, m.Width, m.Height, m.Primary ? " primary" : ""));
            }
            // With zero monitors, pass starts false and the loop does nothing, so the test fails.
            bool pass = monitors.Count > 0;
            foreach (MonitorInfo monitor in monitors)
            {
                IScreenCapturer dxgi = null;
                try
                {
                    dxgi = CapturerFactory.CreateDxgi(monitor);
                }
                catch (Exception e)
                {
                    log.Info("dxgi unavailable for " + monitor.Id + ": " + e.GetType().Name + ": " + e.Message);
                }
                if (dxgi != null)
                {
                    // The DXGI capturer is disposed before the GDI one is created for the same
                    // monitor.
                    using (dxgi)
                    {
                        pass &= CaptureOne(log, monitor, dxgi);
                    }
                }

                using (IScreenCapturer gdi = CapturerFactory.CreateGdi(monitor))
                {
                    pass &= CaptureOne(log, monitor, gdi);
                    // Runs after CaptureOne has released its frame, so the GDI capturer starts
                    // with no frame held.
                    LogGdiChangeDetection(log, monitor, gdi);
                }

                // Created only to log its Kind and then disposed at once; it captures nothing.
                using (IScreenCapturer selected = CapturerFactory.Create(monitor))
                {
                    log.Info("factory default for " + monitor.Id + ": " + selected.Kind);
                }
            }
            pass &= CursorSelfTest.Run(log, ArtifactsDir);
            return pass ? 0 : 1;
        }

        // Informational only: never a failure condition.
        private static void LogGdiChangeDetection(SelfTestLog log, MonitorInfo m, IScreenCapturer gdi)
        {
            // Five acquires with a 50 ms timeout each. Only NewFrame holds a frame, so only it is
            // paired with Release. Any other result besides NoChange counts as access lost and
            // ends the loop early; for example, NewFrame, NoChange, AccessLost logs NoChange 1,
            // NewFrame 1, AccessLost 1 of 5.
            int noChange = 0, newFrame = 0, accessLost = 0;
            const int attempts = 5;
            for (int i = 0; i < attempts; i++)
            {
                FrameData frame;
                CaptureResult r = gdi.Acquire(50, out frame);
                if (r == CaptureResult.NewFrame)
                {
                    newFrame++;
                    gdi.Release();
                }
                else if (r == CaptureResult.NoChange)
                {
                    noChange++;
                }
                else
                {
                    accessLost++;
                    break;
                }
            }
            log.Info(string.Format(CultureInfo.InvariantCulture,
                "{0} gdi change detection (info): NoChange {1}, NewFrame {2}, AccessLost {3} of {4}",
                m.Id, noChange, newFrame, accessLost, attempts));
        }

        // Pass criteria: a frame arrives (NoChange is retried within 1 s), the PNG exists, the frame
        // size equals the monitor size, and the luma variance is > 10 (not a blank image).
        private static bool CaptureOne(SelfTestLog log, MonitorInfo m, IScreenCapturer capturer)
        {
            // At least one 100 ms acquire runs, and only NoChange is retried, until one second has
            // passed. AccessLost or any other result stops the loop and fails this capturer.
            Stopwatch deadline = Stopwatch.StartNew();
            CaptureResult result;
            FrameData frame;
            do
            {
                result = capturer.Acquire(100, out frame);
            } while (result == CaptureResult.NoChange && deadline.ElapsedMilliseconds < 1000);
            if (result != CaptureResult.NewFrame)
            {
                log.Info(m.Id + " " + capturer.Kind + " FAIL: no frame (" + result + ")");
                return false;
            }

            // Rows are copied one at a time because the source stride can be wider than width*4.
            // For example, 1920 pixels take 7680 bytes per row whatever the stride, which yields a
            // packed buffer.
            int rowBytes = frame.Width * 4;
            var pixels = new byte[rowBytes * frame.Height];
            try
            {
                for (int y = 0; y < frame.Height; y++)
                {
                    Marshal.Copy(frame.Data + y * frame.Stride, pixels, y * rowBytes, rowBytes);
                }
            }
            finally
            {
                // The frame is released as soon as its pixels are copied, even if the copy throws,
                // so the capturer is not left holding it.
                capturer.Release();
            }

            double variance = LumaVariance(pixels);
            log.Info(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}x{3} variance={4:F1}",
                m.Id, capturer.Kind, frame.Width, frame.Height, variance));

            string png = Path.Combine(ArtifactsDir, "capture_" + m.Id + "_" + capturer.Kind + ".png");
            // The PNG is written before the checks, so an artifact exists even for a failing
            // frame.
            SavePng(png, pixels, frame.Width, frame.Height);

            bool ok = true;
            if (!File.Exists(png))
            {
                log.Info(m.Id + " " + capturer.Kind + " FAIL: " + png + " not written");
                ok = false;
            }
            if (frame.Width != m.Width || frame.Height != m.Height)
            {
                log.Info(string.Format(CultureInfo.InvariantCulture, "{0} {1} FAIL: size {2}x{3} != monitor {4}x{5}",
                    m.Id, capturer.Kind, frame.Width, frame.Height, m.Width, m.Height));
                ok = false;
            }
            // Written as !(variance > 10) so that a NaN variance fails as well.
            if (!(variance > 10))
            {
                log.Info(m.Id + " " + capturer.Kind + " FAIL: variance <= 10 (blank image?)");
                ok = false;
            }
            return ok;
        }

        // Luma variance over the BGRA buffer: E[Y^2] - E[Y]^2.
        private static double LumaVariance(byte[] bgra)
        {
            // The weights apply to the B, G and R bytes of each 4-byte pixel; the fourth byte is
            // ignored. Example: half black (Y 0) and half white (Y 255) gives mean 127.5 and
            // variance 32512.5 - 16256.25 = 16256.25.
            double sum = 0, sumSq = 0;
            long count = bgra.Length / 4;
            for (int i = 0; i < bgra.Length; i += 4)
            {
                double y = 0.0722 * bgra[i] + 0.7152 * bgra[i + 1] + 0.2126 * bgra[i + 2];
                sum += y;
                sumSq += y * y;
            }
            // An empty buffer yields 0, which the caller treats as a blank image.
            if (count == 0)
            {
                return 0;
            }
            double mean = sum / count;
            return sumSq / count - mean * mean;
        }

        /// <summary>
        /// Expects a packed buffer of width*height*4 bytes in B, G, R, x order, the same layout
        /// Format32bppRgb uses, so each row copies straight into the bitmap's own stride.
        /// </summary>
        internal static void SavePng(string path, byte[] bgra, int width, int height)
        {
            using (var bitmap = new Bitmap(width, height, PixelFormat.Format32bppRgb))
            {
                BitmapData data = bitmap.LockBits(
                    new Rectangle(0, 0, width, height),
                    ImageLockMode.WriteOnly,
                    PixelFormat.Format32bppRgb);
                try
                {
                    int rowBytes = width * 4;
                    for (int y = 0; y < height; y++)
                    {
                        Marshal.Copy(bgra, y * rowBytes, data.Scan0 + y * data.Stride, rowBytes);
                    }
                }
                finally
                {
                    bitmap.UnlockBits(data);
                }
                // Saved only after UnlockBits, because a locked bitmap cannot be encoded.
                bitmap.Save(path, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Captures the primary monitor, converts each frame to NV12 at the output size and feeds
        /// it to the H.264 encoder at 15 fps for the given number of seconds, writing the raw
        /// stream to artifacts/out.h264. Halfway through it forces a key frame, and at three
        /// quarters it lowers the bitrate to 1000 kbps.
        /// </summary>
        private static int RunEncode(SelfTestLog log, int seconds)
        {
            LogMemory(log, "start");

            // Takes the first monitor listed and switches to the first one marked primary if the
            // first was not.
            MonitorInfo primary = null;
            foreach (MonitorInfo m in MonitorEnumerator.GetMonitors())
            {
                if (primary == null || (m.Primary && !primary.Primary))
                {
                    primary = m;
                }
            }
            if (primary == null)
            {
                log.Info("FAIL: no monitor");
                return 1;
            }

            ValueTuple<int, int> output = FrameGeometry.OutputSize(primary.Width, primary.Height, false);
            log.Info(string.Format(CultureInfo.InvariantCulture, "primary {0} {1}x{2} -> output {3}x{4}, {5} fps, {6} kbps, {7} s",
                primary.Id, primary.Width, primary.Height, output.Item1, output.Item2,
                EncodeFps, EncodeKbps, seconds));

            // NV12 holds a full-size luma plane plus a half-size interleaved chroma plane; for
            // example, 1280x720 needs 1280*720*3/2 = 1382400 bytes. The buffer is reused for every
            // frame.
            var nv12 = new byte[output.Item1 * output.Item2 * 3 / 2];
            string outPath = Path.Combine(ArtifactsDir, "out.h264");

            int encoded = 0, outputs = 0, keyFrames = 0, newFrames = 0, accessLost = 0;
            long encodedBytes = 0;
            double encodeMs = 0;
            EncodedFrame first = null, forced = null;
            // Declared outside the using block because it is replaced on AccessLost; the finally
            // below disposes whichever instance is current.
            IScreenCapturer capturer = CapturerFactory.Create(primary);
            try
            {
                using (var encoder = new H264Encoder(output.Item1, output.Item2, EncodeFps, EncodeKbps))
                using (var file = new FileStream(outPath, FileMode.Create, FileAccess.Write))
                {
                    log.Info("capturer " + capturer.Kind + ", encoder \"" + encoder.EncoderName + "\"");

                    // Capture the "first frame" within 1 s (NoChange retried).
                    var waitFirst = Stopwatch.StartNew();
                    bool haveFirst = false;
                    while (!haveFirst && waitFirst.ElapsedMilliseconds < 1000)
                    {
                        FrameData frame;
                        CaptureResult r = capturer.Acquire(100, out frame);
                        if (r == CaptureResult.NewFrame)
                        {
                            ConvertAndRelease(capturer, frame, nv12, output.Item1, output.Item2);
                            haveFirst = true;
                            newFrames++;
                        }
                        else if (r == CaptureResult.AccessLost)
                        {
                            accessLost++;
                            capturer.Dispose();
                            // Cleared before recreating, so that if Create throws, the finally
                            // does not dispose the old instance a second time.
                            capturer = null;
                            capturer = CapturerFactory.Create(primary);
                        }
                    }
                    if (!haveFirst)
                    {
                        log.Info("FAIL: no first frame within 1 s");
                        return 1;
                    }

                    // Frame n is due at n * 66.7 ms after the run starts; with 5 seconds, total is
                    // 75 frames.
                    double frameMs = 1000.0 / EncodeFps;
                    int total = seconds * EncodeFps;
                    var runWatch = Stopwatch.StartNew();
                    var encodeWatch = new Stopwatch();
                    for (int n = 0; n < total; n++)
                    {
                        double due = n * frameMs;
                        // Frame 0 encodes the first frame captured above; every later frame first
                        // waits for a capture until its due time.
                        if (n > 0)
                        {
                            // The acquire timeout is the time left until this frame is due, at
                            // least 1 ms. For example, frame 3 is due at 200 ms, so at 180 ms
                            // elapsed it waits up to 20 ms.
                            int timeout = Math.Max(1, (int)Math.Ceiling(due - runWatch.Elapsed.TotalMilliseconds));
                            FrameData frame;
                            CaptureResult r = capturer.Acquire(timeout, out frame);
                            // On NoChange, nv12 keeps the last converted image, so the encoder
                            // still gets one input per slot.
                            if (r == CaptureResult.NewFrame)
                            {
                                ConvertAndRelease(capturer, frame, nv12, output.Item1, output.Item2);
                                newFrames++;
                            }
                            else if (r == CaptureResult.AccessLost)
                            {
                                accessLost++;
                                capturer.Dispose();
                                capturer = null;
                                capturer = CapturerFactory.Create(primary);
                            }
                            // Sleeps off the rest of the slot so inputs stay near 15 per second
                            // even when a capture returns early.
                            double remain = due - runWatch.Elapsed.TotalMilliseconds;
                            if (remain >= 1)
                            {
                                Thread.Sleep((int)remain);
                            }
                        }

                        // With 75 frames, the key frame is forced at n = 37 and the bitrate drops
                        // at n = 56 (75*3/4 = 56 in integer math).
                        bool forceKey = n == total / 2;
                        if (forceKey)
                        {
                            encoder.ForceKeyFrame();
                        }
                        if (n == total * 3 / 4)
                        {
                            encoder.SetBitrate(1000);
                        }

                        // This stopwatch times only the Encode call; its total divided by the
                        // input count gives the average encode time logged below.
                        encodeWatch.Start();
                        IList<EncodedFrame> outs = encoder.Encode(nv12, Protocol.NowUnixMicros());
                        encodeWatch.Stop();
                        encoded++;

                        // first records the first output of the whole run; forced is taken only
                        // from outputs returned by the same Encode call that followed
                        // ForceKeyFrame.
                        foreach (EncodedFrame f in outs)
                        {
                            if (first == null)
                            {
                                first = f;
                            }
                            if (forceKey && forced == null)
                            {
                                forced = f;
                            }
                            outputs++;
                            if (f.KeyFrame)
                            {
                                keyFrames++;
                            }
                            encodedBytes += f.Data.Length;
                            file.Write(f.Data, 0, f.Data.Length);
                        }

                        // n = 14 is the fifteenth input, about one second into the run.
                        if (n == EncodeFps - 1)
                        {
                            LogMemory(log, "after 1 s");
                        }
                    }
                    encodeMs = encodeWatch.Elapsed.TotalMilliseconds;
                    log.Info(string.Format(CultureInfo.InvariantCulture, "elapsed {0:F0} ms",
                        runWatch.Elapsed.TotalMilliseconds));
                    LogMemory(log, "end");
                }
            }
            finally
            {
                // Also runs on the early return when no first frame arrives; by then the encoder
                // and the file have already been closed by their using blocks.
                if (capturer != null)
                {
                    capturer.Dispose();
                }
            }

            // Masks of NAL unit types: 7 is SPS, 8 is PPS and 5 is an IDR slice. The first output
            // must be a key frame that carries SPS and PPS; its IDR flag is logged but not
            // required.
            bool firstKey = first != null && first.KeyFrame;
            int firstMask = first == null ? 0 : AnnexB.NalTypeMask(first.Data);
            bool hasSps = AnnexB.Has(firstMask, AnnexB.NalSps), hasPps = AnnexB.Has(firstMask, AnnexB.NalPps);
            log.Info(string.Format(CultureInfo.InvariantCulture, "frames in {0}, out {1}, new captures {2}, keyframes {3}, bytes {4}, avg encode {5:F2} ms, access lost {6}",
                encoded, outputs, newFrames, keyFrames, encodedBytes, encoded > 0 ? encodeMs / encoded : 0.0, accessLost));
            log.Info("first output: keyframe=" + firstKey + " sps=" + hasSps + " pps=" + hasPps +
                     " idr=" + AnnexB.Has(firstMask, AnnexB.NalIdr));

            int forcedMask = forced == null ? 0 : AnnexB.NalTypeMask(forced.Data);
            bool forcedOk = forced != null && forced.KeyFrame &&
                            AnnexB.Has(forcedMask, AnnexB.NalSps) && AnnexB.Has(forcedMask, AnnexB.NalPps) && AnnexB.Has(forcedMask, AnnexB.NalIdr);
            log.Info("forced keyframe: " + (forced == null ? "no output" :
                     "keyframe=" + forced.KeyFrame + " sps=" + AnnexB.Has(forcedMask, AnnexB.NalSps) +
                     " pps=" + AnnexB.Has(forcedMask, AnnexB.NalPps) + " idr=" + AnnexB.Has(forcedMask, AnnexB.NalIdr)));
            log.Info("wrote " + outPath);

            // The forced key frame must carry all three of SPS, PPS and IDR, and at least one
            // output must exist.
            bool pass = outputs >= 1 && firstKey && hasSps && hasPps && forcedOk;
            if (!pass)
            {
                log.Info("FAIL: need >= 1 output frame and first/forced keyframes with SPS+PPS+IDR");
            }
            return pass ? 0 : 1;
        }

        /// <summary>
        /// Converts from the capturer's buffer into nv12 and releases the frame in finally, so each
        /// NewFrame acquire is paired with one Release even if the conversion throws.
        /// </summary>
        private static void ConvertAndRelease(IScreenCapturer capturer, FrameData frame, byte[] nv12, int dstW, int dstH)
        {
            try
            {
                Nv12Converter.Convert(frame.Data, frame.Width, frame.Height, frame.Stride, nv12, dstW, dstH);
            }
            finally
            {
                capturer.Release();
            }
        }

        private static void LogMemory(SelfTestLog log, string label)
        {
            // GetTotalMemory(true) forces a full collection first, so the managed figure leaves
            // out garbage; dividing by 1048576 gives MB.
            long managed = GC.GetTotalMemory(true);
            long priv;
            using (Process process = Process.GetCurrentProcess())
            {
                priv = process.PrivateMemorySize64;
            }
            log.Info(string.Format(CultureInfo.InvariantCulture, "memory {0}: managed {1:F1} MB, private {2:F1} MB",
                label, managed / 1048576.0, priv / 1048576.0));
        }

        /// <summary>
        /// Connects and waits for the welcome and the tech list, then drops the socket without a
        /// bye. It expects the link to resume with the same welcome token within 30 s, then shuts
        /// down and checks that Ended reports the reason "selftest".
        /// </summary>
        private static int RunNet(SelfTestLog log, Uri server)
        {
            log.Info("connecting " + server);
            // Tokens from every Welcomed event queue here in arrival order, so the first and the
            // post-reconnect welcome can be taken separately.
            using (var tokens = new BlockingCollection<string>())
            using (var techsSeen = new ManualResetEventSlim())
            using (var resumed = new ManualResetEventSlim())
            using (var ended = new ManualResetEventSlim())
            using (AgentLink link = new AgentLink(server))
            {
                string endReason = null;
                link.StateChanged += state => log.Info("state " + state);
                link.Welcomed += token =>
                {
                    log.Info("welcome token_len=" + token.Length + (resumed.IsSet ? " (after resume)" : ""));
                    tokens.Add(token);
                };
                link.TechsChanged += list =>
                {
                    log.Info("techs count=" + list.Count);
                    techsSeen.Set();
                };
                link.Resumed += () =>
                {
                    log.Info("resumed");
                    resumed.Set();
                };
                link.Ended += reason =>
                {
                    endReason = reason;
                    log.Info("ended: " + reason);
                    ended.Set();
                };
                link.Start();

                string first;
                // The tech list marks the session as up; the welcome token must already be queued
                // by then, because it is taken with a zero timeout.
                if (!techsSeen.Wait(TimeSpan.FromSeconds(10)) || !tokens.TryTake(out first, 0))
                {
                    log.Info("FAIL: no welcome+techs within 10 s" + (ended.IsSet ? " (ended: " + endReason + ")" : ""));
                    return 1;
                }

                log.Info("dropping connection without bye");
                link.DropConnectionForTest();

                string second;
                // Blocks up to 30 s for the welcome after reconnect; resumed is checked only once
                // this wait ends.
                bool gotSecond = tokens.TryTake(out second, TimeSpan.FromSeconds(30));
                bool pass = true;
                if (!resumed.IsSet)
                {
                    log.Info("FAIL: no resumed after reconnect" + (ended.IsSet ? " (ended: " + endReason + ")" : ""));
                    pass = false;
                }
                if (!gotSecond)
                {
                    log.Info("FAIL: no welcome after reconnect");
                    pass = false;
                }
                else
                {
                    // A different token fails the test, because only the same token counts as a
                    // resume.
                    bool same = second == first;
                    log.Info("resumed same_token=" + same);
                    if (!same)
                    {
                        pass = false;
                    }
                }

                // The reason given here must come back unchanged through the Ended event within 10
                // s.
                link.Shutdown("selftest");
                if (!ended.Wait(TimeSpan.FromSeconds(10)))
                {
                    log.Info("FAIL: not ended within 10 s after shutdown");
                    pass = false;
                }
                else if (endReason != "selftest")
                {
                    log.Info("FAIL: unexpected end reason: " + endReason);
                    pass = false;
                }
                return pass ? 0 : 1;
            }
        }

        /// <summary>
        /// Accepts --selftest &lt;name&gt; followed by option/value pairs; if an option repeats,
        /// the later value overwrites the earlier one. Seconds defaults to 5 and server to null.
        /// </summary>
        private static bool TryParse(string[] args, out string name, out int seconds, out Uri server, out string error)
        {
            name = null;
            seconds = DefaultSeconds;
            server = null;
            error = null;

            if (args.Length < 2 || args[0] != "--selftest")
            {
                error = "missing selftest name";
                return false;
            }
            name = args[1];
            // handoff is never run through this parser; it is reported as taking no options.
            if (name == "handoff")
            {
                error = "handoff takes no options";
                return false;
            }
            if (name != "capture" && name != "encode" && name != "net" && name != "input" && name != "border" && name != "env")
            {
                error = "unknown selftest: " + name;
                return false;
            }

            // Options are read in pairs from index 2, so a trailing option with no value is an
            // error.
            for (int i = 2; i < args.Length; i += 2)
            {
                string option = args[i];
                if (i + 1 >= args.Length)
                {
                    error = "missing value for " + option;
                    return false;
                }
                string value = args[i + 1];
                if (option == "--seconds")
                {
                    // NumberStyles.None accepts plain digits only, so values such as +5, -1 or "
                    // 5" fail; 0 is rejected as well.
                    if (!int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out seconds) || seconds <= 0)
                    {
                        error = "invalid --seconds: " + value;
                        return false;
                    }
                }
                else if (option == "--server")
                {
                    if (name != "net")
                    {
                        error = "--server is only allowed with --selftest net";
                        return false;
                    }
                    if (!Uri.TryCreate(value, UriKind.Absolute, out server) ||
                        (server.Scheme != "ws" && server.Scheme != "wss"))
                    {
                        error = "invalid --server (ws:// or wss:// required): " + value;
                        return false;
                    }
                }
                else
                {
                    error = "unknown option: " + option;
                    return false;
                }
            }

            // net has no default server, so it cannot run without --server.
            if (name == "net" && server == null)
            {
                error = "--selftest net requires --server";
                return false;
            }
            return true;
        }
    }
}
