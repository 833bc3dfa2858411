/*
 * Shows a small always-on-top chat window that is excluded from screen capture. Typed text goes
 * through the send delegate given to the constructor, and the string it returns, not the typed
 * text, is added to the history. Incoming messages arrive through AddTechMessage. A user close
 * only hides the window, so the same instance keeps its history until CloseForExit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RemoteSupport.Agent.Net;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;
namespace RemoteSupport.Agent.UI;

/// <summary>
/// 상담원과의 간단한 채팅 창.
///
/// 화면 캡처에서 제외되므로 원격 화면에는 보이지 않습니다.
/// 사용자가 닫으면 숨기기만 하고, 종료할 때만 실제로 닫습니다.
/// </summary>
internal sealed class ChatForm : Form
{
    private readonly TextBox historyBox;
    private readonly TextBox inputBox;
    private readonly Button sendButton;
    /// <summary>
    /// Returns the text as it was sent, or null when it could not be sent.
    /// </summary>
    private readonly Func<string, string?> send;
    private bool allowClose;

    public ChatForm(Func<string, string?> send)
    {
        this.send = send;
        Text = "원격 지원 채팅";
        FormBorderStyle = FormBorderStyle.Sizable;
        MaximizeBox = false;
        MinimizeBox = false;
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        AutoScaleMode = AutoScaleMode.Dpi;
        AutoScaleDimensions = new SizeF(96F, 96F);
        ClientSize = new Size(320, 300);
        MinimumSize = new Size(240, 200);
        Font = new Font("Malgun Gothic", 9F);

        historyBox = new TextBox
        {
            Dock = DockStyle.Fill,
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Vertical,
            WordWrap = true,
            BackColor = SystemColors.Window,
            TabStop = false,
            AccessibleName = "채팅 기록",
            MaxLength = 0
        };
        inputBox = new TextBox
        {
            Dock = DockStyle.Fill,
            MaxLength = Protocol.MaxChatChars,
            AccessibleName = "채팅 입력"
        };
        sendButton = new Button
        {
            AutoSize = true,
            Text = "보내기",
            AccessibleName = "보내기",
            AccessibleRole = AccessibleRole.PushButton
        };
        sendButton.Click += delegate { SendInput(); };
        // Pressing Enter in the single-line input clicks the send button.
        AcceptButton = sendButton;

        var inputRow = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            AutoSize = true,
            ColumnCount = 2,
            RowCount = 1,
            Margin = new Padding(0, 6, 0, 0)
        };
        inputRow.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
        inputRow.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        inputRow.Controls.Add(inputBox, 0, 0);
        inputRow.Controls.Add(sendButton, 1, 0);

        var root = new TableLayoutPanel
        {
            Dock = DockStyle.Fill,
            ColumnCount = 1,
            RowCount = 2,
            Padding = new Padding(8)
        };
        root.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
        root.RowStyles.Add(new RowStyle(SizeType.AutoSize));
        root.Controls.Add(historyBox, 0, 0);
        root.Controls.Add(inputRow, 0, 1);
        Controls.Add(root);
    }

    /// <summary>
    /// Read once in OnLoad, so it has to be set before the form is first shown.
    /// </summary>
    public Rectangle PlaceAbove { get; set; }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        var main = PlaceAbove;
        var workArea = Screen.FromRectangle(main).WorkingArea;
        // Right-aligns the form with the main window and places it 8 pixels above it, clamped to
        // the work area. For example, with work area 0,0 to 1920,1040, a main window with top 900
        // and right edge 1900, and a 336x339 form, left = max(0, min(1564, 1584)) = 1564 and top =
        // max(0, 553) = 553.
        var left = Math.Max(workArea.Left, Math.Min(main.Right - Width, workArea.Right - Width));
        var top = Math.Max(workArea.Top, main.Top - Height - 8);
        Location = new Point(left, top);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        PInvoke.SetWindowDisplayAffinity((HWND)Handle, WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
    }

    protected override bool ShowWithoutActivation
    {
        get { return true; }
    }

    protected override CreateParams CreateParams
    {
        get
        {
            var createParams = base.CreateParams;
            // WS_EX_TOPMOST
            createParams.ExStyle |= 0x00000008;
            return createParams;
        }
    }

    public void ShowAndActivate()
    {
        if (!Visible)
            Show();
        // Unlike AddTechMessage, this activates the window and moves focus to the input.
        Activate();
        inputBox.Focus();
    }

    public void AddTechMessage(string text)
    {
        Append("상담원", text);
        if (!Visible)
            Show();
    }

    public void DisableInput()
    {
        inputBox.Enabled = false;
        sendButton.Enabled = false;
    }

    public void CloseForExit()
    {
        allowClose = true;
        Close();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Only user closes are turned into a hide; closes from shutdown or Application.Exit, and
        // any close after CloseForExit, go through.
        if (!allowClose && e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            Hide();
            return;
        }
        base.OnFormClosing(e);
    }

    private void SendInput()
    {
        if (!inputBox.Enabled)
            return;
        var text = inputBox.Text;
        // Whitespace-only input is ignored, but non-empty text is passed on untrimmed.
        if (text.Trim().Length == 0)
            return;
        var sent = send(text);
        if (sent is null)
        {
            // The typed text stays in the input box so it can be sent again.
            AppendLine("(보내지 못했습니다 — 상담원과 연결되어 있지 않습니다)");
            return;
        }
        Append("나", sent);
        inputBox.Clear();
    }

    private void Append(string who, string text)
    {
        // Uses local time; for example, a message at 14:05 becomes "[14:05] 상담원: text".
        AppendLine($"[{DateTime.Now:HH:mm}] {who}: {NormalizeNewlines(text)}");
    }

    private void AppendLine(string line)
    {
        // A separator goes before every line except the first, so the history never ends in a
        // blank line.
        if (historyBox.TextLength > 0)
            historyBox.AppendText(Environment.NewLine);
        historyBox.AppendText(line);
    }

    private static string NormalizeNewlines(string text)
    {
        // CRLF is collapsed first so it does not turn into two breaks; for example, a, CR, b,
        // CRLF, c ends up as a, b and c on separate lines.
        return text.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", Environment.NewLine);
    }
}
