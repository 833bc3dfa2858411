/*
 * Supplies the Korean strings for the technician picker and builds the dialog that asks the
 * customer to confirm a connection request. PickerTexts holds constants and small formatters that
 * splice a technician name into fixed text. RequestConfirmForm lays out a fixed-size dialog from
 * those texts, and its buttons close it with OK or Cancel. Once its window handle exists, the
 * dialog asks Windows to leave it out of screen capture.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Windows.Win32;
using Windows.Win32.UI.WindowsAndMessaging;

namespace RemoteSupport.Agent.UI
{
    /// <summary>
    /// 상담원 선택 대기창의 사용자 문구.
    /// </summary>
    internal static class PickerTexts
    {
        public const string Prompt = "연결할 상담원을 선택해 주세요";
        /// <summary>
        /// The embedded newline makes a label show this message as two lines.
        /// </summary>
        public const string Empty = "지금 연결할 수 있는 상담원이 없습니다.\n상담원이 접속하면 여기에 표시됩니다.";
        public const string RequestButton = "연결 요청";
        public const string CancelButton = "요청 취소";

        public const string ConfirmTitle = "원격 지원 연결 요청";
        public const string ConfirmOk = "요청";
        public const string ConfirmCancel = "취소";

        public static string ConfirmText(string name)
        {
            // The name is joined unchanged, so for "A" the text starts "A 상담원에게…"; a null name
            // adds nothing, so the text starts with the space.
            return name + " 상담원에게 연결을 요청합니다.\n\n" +
                   "상담원이 수락하면 이 PC의 화면을 보고 원격으로 제어할 수 있습니다.\n" +
                   "언제든 [연결 종료]로 끊을 수 있습니다.";
        }

        public static string Waiting(string name)
        {
            return name + " 상담원의 수락을 기다리는 중…";
        }

        /// <summary>요청 종료 사유 "declined|timeout|unavailable|rate_limited|link_lost"에 대한 문구.
        /// 알 수 없는 사유면 null(표시할 문구 없음).</summary>
        public static string RequestEndText(string reason)
        {
            // Matching is exact and case-sensitive; null, empty or unknown reasons reach default,
            // so callers must treat null as nothing to show.
            switch (reason)
            {
                case "declined": return "상담원이 요청을 거절했습니다. 다른 상담원을 선택해 주세요";
                case "timeout": return "상담원이 응답하지 않았습니다. 다시 요청하거나 다른 상담원을 선택해 주세요";
                case "unavailable": return "상담원이 지금 연결을 받을 수 없습니다. 다른 상담원을 선택해 주세요";
                case "rate_limited": return "요청이 너무 많습니다. 잠시 후 다시 시도해 주세요";
                case "link_lost": return "연결이 잠시 끊겨 요청이 취소되었습니다. 다시 요청해 주세요";
                default: return null;
            }
        }

        public static string TechLabel(string name)
        {
            return "상담원: " + name;
        }
    }

    /// <summary>연결 요청 확인창(2-click). 캡처 제외.</summary>
    internal sealed class RequestConfirmForm : Form
    {
        public RequestConfirmForm(string techName)
        {
            Text = PickerTexts.ConfirmTitle;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.CenterScreen;
            AutoScaleMode = AutoScaleMode.Dpi;
            // Dpi scaling from a 96 DPI base means the pixel sizes below are scaled; at 144 DPI
            // the 380x190 client area becomes 570x285.
            AutoScaleDimensions = new SizeF(96f, 96f);
            ClientSize = new Size(380, 190);
            Font = new Font("Malgun Gothic", 9f);

            // UseMnemonic is off so an '&' in a technician name shows literally instead of marking
            // an access key.
            var lblMsg = new Label
            {
                UseMnemonic = false,
                Left = 16, Top = 16, Width = 348, Height = 114,
                Text = PickerTexts.ConfirmText(techName),
            };
            var btnOk = new Button
            {
                Text = PickerTexts.ConfirmOk,
                AccessibleName = PickerTexts.ConfirmOk,
                AccessibleRole = AccessibleRole.PushButton,
                DialogResult = DialogResult.OK, Size = new Size(88, 30), Location = new Point(188, 146),
            };
            var btnCancel = new Button
            {
                Text = PickerTexts.ConfirmCancel,
                AccessibleName = PickerTexts.ConfirmCancel,
                AccessibleRole = AccessibleRole.PushButton,
                DialogResult = DialogResult.Cancel, Size = new Size(88, 30), Location = new Point(284, 146),
            };
            Controls.Add(lblMsg);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            // Enter picks OK and Esc picks Cancel; with each button's DialogResult set, either one
            // closes the dialog when it is shown with ShowDialog.
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The display affinity needs a real HWND, so it is set only after the base handler has
            // run, and it is set again whenever the handle is recreated.
            PInvoke.SetWindowDisplayAffinity((Windows.Win32.Foundation.HWND)Handle, WINDOW_DISPLAY_AFFINITY.WDA_EXCLUDEFROMCAPTURE);
        }
    }
}
