// Stand-in for Ookii.Dialogs CredentialDialog (the Windows credential prompt): a small WinForms
// dialog with the instruction and content text, user name, password, a "save" check box and
// OK/Cancel.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Ookii.Dialogs
{
    public class CredentialDialog : Component
    {
        public string WindowTitle { get; set; }
        public string MainInstruction { get; set; }
        public string Content { get; set; }
        public string Target { get; set; }
        public bool ShowSaveCheckBox { get; set; }
        public bool ShowUIForSavedCredentials { get; set; }
        public bool IsSaveChecked { get; set; }
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";

        /// <summary>
        /// Shows the prompt; on OK, UserName, Password and IsSaveChecked hold what was entered.
        /// </summary>
        public DialogResult ShowDialog()
        {
            using (var form = new Form())
            {
                form.Text = WindowTitle;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
                form.ClientSize = new Size(380, 10);

                var y = 12;
                AddLabel(form, MainInstruction, new Font(form.Font.FontFamily, form.Font.Size * 1.2f, FontStyle.Bold), ref y);
                AddLabel(form, Content, form.Font, ref y);

                var userName = AddTextBox(form, "User name:", UserName, ref y);
                var password = AddTextBox(form, "Password:", Password, ref y);
                password.UseSystemPasswordChar = true;

                var save = new CheckBox { Text = "Remember my credentials", Checked = IsSaveChecked, AutoSize = true, Location = new Point(12, y), Visible = ShowSaveCheckBox };
                form.Controls.Add(save);
                if (ShowSaveCheckBox)
                    y += 28;

                var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(212, y + 4), Size = new Size(75, 25) };
                var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(293, y + 4), Size = new Size(75, 25) };
                form.Controls.Add(ok);
                form.Controls.Add(cancel);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                form.ClientSize = new Size(380, y + 41);
                form.Shown += (s, e) => userName.Focus();

                var result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    UserName = userName.Text;
                    Password = password.Text;
                    IsSaveChecked = save.Checked;
                }
                return result;
            }
        }

        private static void AddLabel(Form form, string text, Font font, ref int y)
        {
            if (string.IsNullOrEmpty(text))
                return;

            var height = TextRenderer.MeasureText(text, font, new Size(356, 0), TextFormatFlags.WordBreak).Height;
            form.Controls.Add(new Label { Text = text, Font = font, Location = new Point(12, y), Size = new Size(356, height) });
            y += height + 10;
        }

        private static TextBox AddTextBox(Form form, string caption, string text, ref int y)
        {
            form.Controls.Add(new Label { Text = caption, AutoSize = true, Location = new Point(12, y + 3) });
            var textBox = new TextBox { Text = text, Location = new Point(100, y), Width = 268 };
            form.Controls.Add(textBox);
            y += 30;
            return textBox;
        }
    }
}
