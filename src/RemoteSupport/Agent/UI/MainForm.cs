/*
 * The customer's window. It creates one AgentLink to the server compiled into the build, shows the
 * link state in a status label, lists the technicians the server offers, asks for confirmation
 * (RequestConfirmForm) before sending a request, and offers cancel while the request waits. Once
 * the session is active it shows the '보는 중' border, opens chat (ChatForm), sends a picked file,
 * reports file and explorer activity, and relaunches itself with --resume (ResumeArgs) and hands the
 * session off: elevated (runas) in a normal run, with the same rights in the handoff self-test. Every AgentLink event arrives on the
 * link's worker thread and is marshalled to the UI thread with BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using RemoteSupport.Agent.Features;
using RemoteSupport.Agent.Session;
using LinkState = RemoteSupport.Agent.Session.LinkState;

namespace RemoteSupport.Agent.UI;

/// <summary>
/// 고객 PC의 원격 지원 창. 상태 표시, 상담원 선택, 요청/취소/종료.
/// </summary>
internal sealed class MainForm : Form
{
    /// <summary>
    /// When true, RelaunchElevated uses the runas verb. When false, it relaunches with the same
    /// rights.
    /// </summary>
    private readonly bool elevateOnRelaunch;
    private readonly AgentLink link;
    private readonly ChatForm chat;
    private readonly Label statusLabel;
    private readonly Label techLabel;
    private readonly ListBox techList;
    private readonly Button requestButton;
    private readonly Button cancelButton;
    private readonly Button chatButton;
    private readonly Button fileButton;
    private readonly Button elevateButton;
    private readonly Button endButton;

    /// <summary>
    /// The last state reported by the link. OnEnded resets it to Idle. UpdateButtons and
    /// RequestSelected read it.
    /// </summary>
    private LinkState state = LinkState.Idle;
    /// <summary>
    /// The latest list from the server. Its count decides the prompt text and whether requestButton
    /// is enabled.
    /// </summary>
    private IList<TechEntry> techs = new List<TechEntry>();
    /// <summary>
    /// Non-null exactly while the border is shown. Only ShowBorder creates or disposes it.
    /// </summary>
    private BorderOverlay? overlay;
    /// <summary>
    /// Never cleared once set. The action buttons stay disabled and the end button only closes the
    /// window.
    /// </summary>
    private bool linkEnded;
    /// <summary>
    /// Set only after the new process has started, so OnFormClosed skips the shutdown.
    /// </summary>
    private bool handedOff;

    public MainForm(bool elevateOnRelaunch, ResumeInfo? resume)
    {
        this.elevateOnRelaunch = elevateOnRelaunch;
        Text = "원격 지원";
        FormBorderStyle = FormBorderStyle.FixedSingle;
        MaximizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96f, 96f);
        ClientSize = new Size(360, 330);
        Font = new Font("Malgun Gothic", 9f);
        AppIcon.ApplyTo(this);

        // With UseMnemonic false, an & in server-supplied names and reasons shows as itself
        // instead of marking an access key.
        statusLabel = new Label { UseMnemonic = false, Left = 12, Top = 12, Width = 336, Height = 48, Text = "서버에 연결하는 중…" };
        techLabel = new Label { UseMnemonic = false, Left = 12, Top = 62, Width = 336, Height = 20 };
        // The items are TechEntry objects shown through Name, so SelectedItem also gives the Id.
        techList = new ListBox { Left = 12, Top = 86, Width = 336, Height = 150, DisplayMember = "Name", AccessibleName = "상담원 목록" };
        requestButton = MakeButton(PickerTexts.RequestButton, 12, 244);
        cancelButton = MakeButton(PickerTexts.CancelButton, 124, 244);
        endButton = MakeButton("연결 종료", 236, 244);
        chatButton = MakeButton("채팅", 12, 284);
        fileButton = MakeButton("파일 보내기", 124, 284);
        elevateButton = MakeButton("관리자로 재실행", 236, 284);

        requestButton.Click += delegate { RequestSelected(); };
        techList.DoubleClick += delegate { RequestSelected(); };
        // The ! only silences the nullable warning. link is assigned later in this constructor,
        // before any click can happen.
        cancelButton.Click += delegate { link!.CancelRequest(); };
        // Closing the window is the whole end action; OnFormClosed does the link shutdown.
        endButton.Click += delegate { Close(); };
        chatButton.Click += delegate { OpenChat(); };
        fileButton.Click += delegate { PickAndSendFile(); };
        elevateButton.Click += delegate { RelaunchElevated(); };
        Controls.AddRange(new Control[] { statusLabel, techLabel, techList, requestButton, cancelButton, endButton, chatButton, fileButton, elevateButton });

        chat = new ChatForm(text => link!.SendChat(text));

        // resume may be null for a normal launch; the ! only silences the nullable warning.
        link = new AgentLink(new Uri(AppInfo.ServerUrl), resume!);
        // The link raises events on its worker thread, so every handler goes through Ui.
        link.StateChanged += s => Ui(() => OnState(s));
        link.TechsChanged += list => Ui(() => OnTechs(list));
        link.RequestEnded += reason => Ui(() => OnRequestEnded(reason));
        link.TechnicianChanged += (name, org) => Ui(() => techLabel.Text = PickerTexts.TechLabel(name));
        link.Ended += reason => Ui(() => OnEnded(reason));
        link.ChatReceived += text => Ui(() => chat.AddTechMessage(text));
        link.FileReceived += (name, path) => Ui(() => statusLabel.Text = "파일을 받았습니다: " + name + "\n" + path);
        link.FileSent += name => Ui(() => statusLabel.Text = "파일을 보냈습니다: " + name);
        link.FileProgress += (outgoing, name, p) => Ui(() => statusLabel.Text = (outgoing ? "보내는 중: " : "받는 중: ") + name + " (" + p + "%)");
        link.FileFailed += (outgoing, name, reason) => Ui(() => statusLabel.Text = (outgoing ? "파일을 보내지 못했습니다: " : "파일을 받지 못했습니다: ") + name + " (" + reason + ")");
        link.FilesViewing += open => Ui(() => statusLabel.Text = open ? "상담원이 이 PC의 파일 목록을 보고 있습니다" : "상담원이 이 PC를 보고 있습니다");
        // A null name leaves the current status text unchanged.
        link.FilePulling += name => Ui(() => { if (name != null) statusLabel.Text = "상담원이 파일을 가져가는 중: " + name; });
        UpdateButtons();
    }

    private Button MakeButton(string text, int left, int top)
    {
        return new Button { Text = text, AccessibleName = text, AccessibleRole = AccessibleRole.PushButton, Left = left, Top = top, Width = 104, Height = 30 };
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // The link starts here and not in the constructor, so the handle exists and Ui lets events
        // through.
        link.Start();
    }

    /// <summary>링크 작업 스레드에서 온 이벤트를 UI 스레드로 넘깁니다. 닫힌 뒤에는 버립니다.</summary>
    private void Ui(Action action)
    {
        // Events that arrive before the handle exists or after disposal are dropped, as is a
        // BeginInvoke that fails during teardown.
        if (IsDisposed || !IsHandleCreated) return;
        try { BeginInvoke(action); }
        catch (InvalidOperationException) { }
    }

    private void OnState(LinkState s)
    {
        // The state is stored before the switch so ShowPrompt and UpdateButtons see it. Idle and
        // any unlisted state only refresh the buttons.
        state = s;
        switch (s)
        {
            case LinkState.Connecting:
                statusLabel.Text = "서버에 연결하는 중…";
                break;
            case LinkState.ChoosingTech:
                ShowPrompt();
                break;
            case LinkState.RequestPending:
                // The waiting text uses the selected entry, and an empty name if nothing is
                // selected.
                statusLabel.Text = PickerTexts.Waiting(techList.SelectedItem is TechEntry t ? t.Name : "");
                break;
            case LinkState.Active:
                statusLabel.Text = "상담원이 이 PC를 보고 있습니다";
                // Because ShowBorder checks for an existing overlay, entering Active again does
                // not create a second one.
                ShowBorder(true);
                break;
            case LinkState.Reconnecting:
                statusLabel.Text = "연결이 끊겨 다시 연결하는 중…";
                ShowBorder(false);
                break;
            case LinkState.PeerLost:
                statusLabel.Text = "상담원 연결이 잠시 끊겼습니다. 다시 연결되기를 기다리는 중…";
                ShowBorder(false);
                break;
        }
        UpdateButtons();
    }

    private void ShowPrompt()
    {
        statusLabel.Text = techs.Count == 0 ? PickerTexts.Empty : PickerTexts.Prompt;
    }

    private void OnTechs(IList<TechEntry> list)
    {
        // Items.Clear also clears the selection, so the user picks again after each update.
        techs = list;
        techList.BeginUpdate();
        techList.Items.Clear();
        foreach (var t in list) techList.Items.Add(t);
        techList.EndUpdate();
        // The prompt is rewritten only while choosing, so other states keep their status text.
        if (state == LinkState.ChoosingTech) ShowPrompt();
        UpdateButtons();
    }

    private void OnRequestEnded(string reason)
    {
        // 알 수 없는 사유는 기본 안내로 돌아갑니다.
        var text = PickerTexts.RequestEndText(reason);
        if (text != null) statusLabel.Text = text;
        else ShowPrompt();
        UpdateButtons();
    }

    private void RequestSelected()
    {
        // Returns unless the state is ChoosingTech and an entry is selected; the pattern also
        // binds that entry.
        if (state != LinkState.ChoosingTech || techList.SelectedItem is not TechEntry tech) return;
        using (var confirm = new RequestConfirmForm(tech.Name))
        {
            // Any result other than OK, including closing the dialog, sends nothing.
            if (confirm.ShowDialog(this) != DialogResult.OK) return;
        }
        link.RequestTech(tech.Id, tech.Name);
    }

    private void OnEnded(string reason)
    {
        linkEnded = true;
        state = LinkState.Idle;
        ShowBorder(false);
        chat.DisableInput();
        statusLabel.Text = EndText(reason);
        // The techs field is kept, but linkEnded keeps requestButton disabled.
        techList.Items.Clear();
        UpdateButtons();
    }

    /// <summary>연결 종료 사유에 대한 문구.</summary>
    private static string EndText(string reason)
    {
        switch (reason)
        {
            case "customer": return "연결을 종료했습니다.";
            case "connect_failed": return "서버에 연결할 수 없습니다. 네트워크를 확인한 뒤 다시 실행해 주세요.";
            case "server_policy": return "허용되지 않은 서버 주소입니다. 프로그램을 다시 받아 주세요.";
            case "link_lost": return "연결이 끊겼습니다. 다시 실행해 주세요.";
            case "no_monitor": return "화면을 캡처할 수 없어 연결을 종료했습니다.";
            // Any reason not listed, including null, gets this general text.
            default: return "상담원과의 연결이 종료되었습니다.";
        }
    }

    private void UpdateButtons()
    {
        // linkEnded overrides any state, so a late state event cannot re-enable buttons after the
        // end.
        bool choosing = !linkEnded && state == LinkState.ChoosingTech;
        bool active = !linkEnded && state == LinkState.Active;
        techList.Enabled = choosing;
        requestButton.Enabled = choosing && techs.Count > 0;
        cancelButton.Enabled = !linkEnded && state == LinkState.RequestPending;
        chatButton.Enabled = active;
        fileButton.Enabled = active;
        elevateButton.Enabled = active;
        endButton.Text = linkEnded ? "닫기" : "연결 종료";
    }

    private void ShowBorder(bool show)
    {
        // The overlay is created only when none exists. A failed creation leaves overlay null.
        if (show && overlay == null)
        {
            // 테두리가 없으면 원격 조작을 알 수 없으므로, 만들지 못하면 연결을 끝냅니다.
            try { overlay = BorderOverlay.ShowAll(); }
            catch (Exception) { link.Shutdown("agent_error"); }
        }
        else if (!show && overlay != null)
        {
            overlay.Dispose();
            overlay = null;
        }
    }

    private void OpenChat()
    {
        // The window's current bounds are passed each time, so chat follows where the window is
        // now.
        chat.PlaceAbove = Bounds;
        chat.ShowAndActivate();
    }

    private void PickAndSendFile()
    {
        using var dialog = new OpenFileDialog { Title = "상담원에게 보낼 파일" };
        if (dialog.ShowDialog(this) == DialogResult.OK)
            link.SendFile(dialog.FileName);
    }

    /// <summary>
    /// 관리자 권한으로(핸드오프 점검에서는 같은 권한으로) 다시 실행하고 세션을 넘깁니다. 새 인스턴스는 --resume으로 같은 세션에 복귀합니다.
    /// 사용자가 권한 상승을 거절하면 이 인스턴스가 그대로 계속합니다.
    /// </summary>
    private void RelaunchElevated()
    {
        var info = link.GetResumeInfo();
        // Without resume info there is nothing to hand off, so no process is started.
        if (info == null) return;
        try
        {
            // UseShellExecute is required for the runas verb. An empty verb runs the default
            // action.
            Process.Start(new ProcessStartInfo(Application.ExecutablePath, "--resume " + ResumeArgs.Encode(info))
            {
                UseShellExecute = true,
                Verb = elevateOnRelaunch ? "runas" : "",
            });
        }
        catch (Win32Exception)
        {
            // Returning here leaves handedOff false and the link running as before.
            return;
        }
        handedOff = true;
        // The link is handed off before Close, so it is already released when OnFormClosed runs.
        link.HandOff();
        Close();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
        // 넘겨준 경우에는 Bye 없이 끝내서 서버가 세션을 붙잡아 두게 합니다.
        if (!handedOff) link.Shutdown("customer");
        link.Dispose();
        // The border is removed even if OnEnded never ran.
        ShowBorder(false);
        chat.CloseForExit();
        base.OnFormClosed(e);
    }
}
