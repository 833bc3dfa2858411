/*
 * Loads the embedded icon, installs it through reflection as the default icon for Windows Forms
 * forms, and hands a cached copy to individual forms.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RemoteSupport.Agent.UI;

/// <summary>
/// 아이콘은 어셈블리에 임베드돼 단일 실행 파일을 유지합니다.
/// </summary>
internal static class AppIcon
{
    public const string ResourceName = "app.ico";

    public static Icon? Current { get; private set; }
    private static Icon? dialogIcon;

    /// <summary>
    /// 폼 생성 전에 WinForms 기본 아이콘을 바꿉니다.
    /// </summary>
    public static void InstallAsDefault()
    {
        try
        {
            // All failures are swallowed, so a missing or unreadable icon never stops startup.
            if (Assembly.GetEntryAssembly() is { } assembly)
                SetDefault(Load(assembly));
        }
        catch (Exception)
        {
        }
    }

    public static Icon? Load(Assembly assembly)
    {
        using var stream = assembly.GetManifestResourceStream(ResourceName);
        // Returns null when the assembly has no resource of that name.
        return stream is null ? null : new Icon(stream);
    }

    public static bool SetDefault(Icon? icon)
    {
        if (icon is null)
            return false;
        var field = typeof(Form).GetField("defaultIcon", BindingFlags.Static | BindingFlags.NonPublic);
        // Returns false when the private field is absent or has another type; Current is set only
        // after a successful write.
        if (field?.FieldType != typeof(Icon))
            return false;
        field.SetValue(null, icon);
        Current = icon;
        return true;
    }

    public static void ApplyTo(Form form)
    {
        if (DialogIcon() is { } icon)
            form.Icon = icon;
    }

    // 복사본을 한 번 만들어 보관하고 모든 창이 같은 아이콘을 공유합니다.
    private static Icon? DialogIcon()
    {
        // Null until SetDefault has succeeded; in that case ApplyTo leaves the form's icon
        // unchanged.
        if (Current is not { } smallIcon)
            return null;
        if (dialogIcon is null)
        {
            using var stream = new MemoryStream();
            smallIcon.Save(stream);
            stream.Position = 0;
            dialogIcon = new Icon(stream);
        }
        return dialogIcon;
    }
}
