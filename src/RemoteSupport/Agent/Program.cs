/*
 * Starts the agent by sending command-line arguments to a self-test, a handoff run, or a normal or
 * resumed run. It then holds a per-session single-instance mutex for the life of the Windows Forms
 * message loop. Crash handlers are installed before any window exists, and the H.264 encoder is
 * checked before the main form is created. The mutex is released in a finally block once the loop
 * ends or the encoder check fails.
 *
 * Reads the server URL, the insecure-server switch and the version once, from attributes compiled
 * into the assembly, and exposes them as static properties.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using RemoteSupport.Agent.Encode;
using RemoteSupport.Agent.Features;
using RemoteSupport.Agent.SelfTest;
using RemoteSupport.Agent.UI;

namespace RemoteSupport.Agent;

internal static class Program
{
    /// <summary>
    /// The Local\ prefix scopes the mutex to the current logon session, so copies in other sessions
    /// do not block this one.
    /// </summary>
    private const string MutexName = @"Local\RemoteSupportAgent";
    // 처리되지 않은 예외는 종료 코드 1로 끝냅니다.
    private const int CrashExitCode = 1;

    /// <summary>제자리 재시작에서 이전 인스턴스를 기다리는 최대 시간.</summary>
    private const int ResumeMutexWaitMs = 25_000;
    private const int MutexRetryMs = 200;

    [STAThread]
    private static int Main(string[] args)
    {
        AppIcon.InstallAsDefault();

        // A handoff run is checked before any other argument and never elevates on relaunch or
        // resumes.
        if (SelfTestRunner.IsHandoff(args))
            return RunApp(elevateOnRelaunch: false, resume: null);

        // List pattern that matches when the first argument is --selftest, with any number of
        // arguments after it.
        if (args is ["--selftest", ..])
            return SelfTestRunner.Run(args);

        ResumeInfo? resume = null;
        // A lone --resume, or one whose payload does not decode, exits with 0; arguments that
        // match none of these checks start a normal run.
        if (args.Length > 0 && args[0] == "--resume")
        {
            // 닮은꼴만 붙인 실행 파일이 복귀를 사칭하지 못하도록 정확한 인자와 형식으로만 받습니다.
            if (args.Length != 2 || !ResumeArgs.TryDecode(args[1], out resume))
                return 0;
        }

        return RunApp(elevateOnRelaunch: true, resume);
    }

    private static int RunApp(bool elevateOnRelaunch, ResumeInfo? resume)
    {
        InstallCrashHandlers();

        // Only a resumed run waits; a plain start gives up at once when another copy holds the
        // mutex.
        using var mutex = AcquireInstanceMutex(waitForPrevious: resume is not null);
        if (mutex is null)
            return 0; // 다른 인스턴스가 이미 실행 중입니다.

        try
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            // The check runs before the main form is created, so a PC without the encoder only
            // sees the warning and exits with 0.
            if (!H264Encoder.IsAvailable(out _))
            {
                System.Windows.Forms.MessageBox.Show(
                    "이 PC에서는 화면 전송에 필요한 Windows 미디어 기능을 사용할 수 없습니다.\n\nWindows N 또는 KN 에디션이면 '미디어 기능 팩'을 설치한 뒤 다시 실행해 주세요.",
                    "원격 지원",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return 0;
            }
            System.Windows.Forms.Application.Run(new MainForm(elevateOnRelaunch, resume));
            return 0;
        }
        finally
        {
            // Reached only after the mutex was acquired, so this thread owns it; the using
            // declaration disposes it afterwards.
            mutex.ReleaseMutex();
        }
    }

    /// <summary>
    /// 단일 인스턴스 보장. 제자리 재시작이면 이전 인스턴스가 정리될 때까지 기다립니다.
    /// 기다렸는데도 못 잡으면 null입니다 — 창이 두 개 뜨는 쪽이 더 나쁩니다.
    /// </summary>
    private static Mutex? AcquireInstanceMutex(bool waitForPrevious)
    {
        var deadline = Stopwatch.StartNew();

        while (true)
        {
            // Milliseconds left of the 25,000 ms budget, clamped at 0; for example, after 24,900
            // ms it is 100, and after 26,000 ms it is 0.
            var remaining = (int)Math.Max(0, ResumeMutexWaitMs - deadline.ElapsedMilliseconds);
            Mutex mutex;
            bool acquired;
            try
            {
                mutex = new Mutex(initiallyOwned: true, MutexName, out acquired);
            }
            catch (UnauthorizedAccessException)
            {
                // 다른 보안 세션의 에이전트가 붙잡고 있을 수 있습니다 — 드문 경우입니다.
                if (!waitForPrevious || remaining == 0)
                    return null;
                Thread.Sleep(Math.Min(MutexRetryMs, remaining));
                continue;
            }

            // 이전 에이전트가 종료할 시간을 벌어 줍니다.
            if (!acquired && waitForPrevious)
            {
                try
                {
                    // With remaining at 0 this only tests the mutex and returns at once.
                    acquired = mutex.WaitOne(remaining);
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex still passes ownership to this thread, so it counts as
                    // acquired.
                    acquired = true;
                }
            }
            if (acquired)
                return mutex;

            // The mutex was opened but not owned, so only the handle is released.
            mutex.Dispose();
            return null;
        }
    }

    /// <summary>
    /// 처리되지 않은 예외는 같은 메시지를 반복해 띄우지 않고 종료 코드로 프로세스를 끝냅니다.
    /// </summary>
    private static void InstallCrashHandlers()
    {
        // CatchException sends UI-thread exceptions to ThreadException instead of the default
        // error dialog. The mode has to be set before any window is created, which is why RunApp
        // calls this first.
        System.Windows.Forms.Application.SetUnhandledExceptionMode(
            System.Windows.Forms.UnhandledExceptionMode.CatchException);
        System.Windows.Forms.Application.ThreadException += (_, e) => Environment.Exit(CrashExitCode);
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
            Environment.Exit(CrashExitCode);
    }
}

/// <summary>
/// 연결 서버 주소·TLS 완화 여부는 소스가 아니라 빌드가 공급하는 AssemblyMetadata에서 읽습니다.
/// 실행에는 인자도 환경 변수도 없습니다 — 그 어느 쪽도 바꿔 실행할 수 없습니다.
/// 주소가 없는 빌드는 시작되지 않습니다.
/// </summary>
internal static class AppInfo
{
    /// <summary>
    /// Declared before the properties because static initializers run in textual order, and
    /// ReadMetadata needs Self when ServerUrl is initialized.
    /// </summary>
    private static readonly Assembly Self = typeof(AppInfo).Assembly;

    private static string ReadMetadata(string key)
    {
        var value = Self.GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == key)?.Value;
        if (string.IsNullOrEmpty(value))
            throw new InvalidOperationException($"AssemblyMetadata '{key}' is missing.");
        return value;
    }

    private static bool ReadBool(string key)
    {
        var value = Self.GetCustomAttributes<AssemblyMetadataAttribute>()
            .FirstOrDefault(a => a.Key == key)?.Value;
        // Missing or unparsable values read as false; bool.TryParse ignores case, so "True" gives
        // true but "1" gives false.
        return bool.TryParse(value, out var parsed) && parsed;
    }

    // 메타데이터가 없으면 파일 버전으로라도 진행합니다.
    private static string ReadVersion()
    {
        var informational = Self.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
        if (!string.IsNullOrEmpty(informational?.InformationalVersion))
            return informational.InformationalVersion;
        return FileVersionInfo.GetVersionInfo(Self.Location).FileVersion ?? "0.0.0";
    }

    /// <summary>
    /// A missing value throws inside the static initializer, so the first use of AppInfo fails with
    /// a TypeInitializationException.
    /// </summary>
    public static string ServerUrl { get; } = ReadMetadata("ServerUrl");

    public static bool AllowInsecureServer { get; } = ReadBool("AllowInsecureServer");

    public static string Version { get; } = ReadVersion();
}
