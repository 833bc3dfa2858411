/*
 * Reads the server URL, the insecure-server switch and the version once, from attributes compiled
 * into the assembly, and exposes them as static properties.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace RemoteSupport.Agent;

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
