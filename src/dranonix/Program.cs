/*
 * Shows a main window with a bottom bar whose button asks the API for a QQ group link and opens it
 * in the default browser, and holds shared theme colors, embedded-image loaders and a custom
 * information dialog. Main builds the form with the icon from LoadAppIcon, adds the bar from
 * CreateBottomBar and then starts the message loop. The click handler disables the button while
 * awaiting ApiService, then passes the link to OpenBrowser or shows a message box, and re-enables
 * the button in finally. The image loaders return null instead of throwing when a resource is
 * missing or cannot be decoded.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Net.Http;
using System.Windows.Forms;

namespace dranonix
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for dialogs, the clipboard and other
        /// COM-based features.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // LoadAppIcon can return null when the embedded image is missing or unreadable.
            Form form = new Form
            {
                Icon = UiHelper.LoadAppIcon(),
                BackColor = UiHelper.BgPage
            };
            form.Controls.Add(UiHelper.CreateBottomBar());
            Application.Run(form);
        }
    }

    public static class UiHelper
    {
        // 统一蓝系配色
        public static readonly Color ThemeBlue = Color.FromArgb(37, 99, 235);
        public static readonly Color ThemeBlueLight = Color.FromArgb(59, 130, 246);
        public static readonly Color TextPrimary = Color.FromArgb(30, 41, 59);
        public static readonly Color TextSecondary = Color.FromArgb(100, 116, 139);
        /// <summary>
        /// Used for the one-pixel line along the top of the bottom bar.
        /// </summary>
        public static readonly Color BorderColor = Color.FromArgb(203, 213, 225);
        public static readonly Color BgPage = Color.FromArgb(240, 244, 250);
        public static readonly Color BgCard = Color.White;
        public static readonly Color HoverBg = Color.FromArgb(239, 246, 255);

        /// <summary>
        /// Returns a new 32x32 bitmap that the caller owns; a non-square source is stretched to
        /// fit, not letterboxed, and null means the resource was not found or could not be decoded.
        /// </summary>
        public static Bitmap LoadAppBitmap()
        {
            try
            {
                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                using (var stream = asm.GetManifestResourceStream("dranonix.wy.png"))
                {
                    if (stream == null) return null;
                    // A bitmap built from a stream needs that stream for its whole life, so the
                    // pixels are redrawn into a separate bitmap before both are disposed.
                    using (var src = new Bitmap(stream))
                    {
                        var bmp = new Bitmap(32, 32);
                        using (var g = Graphics.FromImage(bmp))
                        {
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.DrawImage(src, 0, 0, 32, 32);
                        }
                        return bmp;
                    }
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Keeps the image at its original size; resourceName must be the full manifest name, and
        /// the copy made by new Bitmap(src) stays valid after the stream is closed.
        /// </summary>
        public static Bitmap LoadEmbeddedBitmap(string resourceName)
        {
            try
            {
                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                using (var stream = asm.GetManifestResourceStream(resourceName))
                {
                    if (stream == null) return null;
                    using (var src = new Bitmap(stream))
                    {
                        return new Bitmap(src);
                    }
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Scales the embedded image to 32x32 the same way as LoadAppBitmap, then wraps a GDI icon
        /// handle made from that bitmap in an Icon.
        /// </summary>
        public static Icon LoadAppIcon()
        {
            try
            {
                var asm = System.Reflection.Assembly.GetExecutingAssembly();
                using (var stream = asm.GetManifestResourceStream("dranonix.wy.png"))
                {
                    if (stream == null) return null;
                    using (var src = new Bitmap(stream))
                    {
                        Bitmap bmp = new Bitmap(32, 32);
                        using (Graphics g = Graphics.FromImage(bmp))
                        {
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.DrawImage(src, 0, 0, 32, 32);
                        }
                        IntPtr hIcon = bmp.GetHicon();
                        return Icon.FromHandle(hIcon);
                    }
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// The 44-pixel bar docks to the bottom of its parent, with a right-aligned hint label
        /// filling the left and the button pinned to the right.
        /// </summary>
        public static Panel CreateBottomBar()
        {
            Panel bar = new Panel
            {
                Dock = DockStyle.Bottom,
                Height = 44,
                BackColor = Color.White
            };
            // Reads bar.Width at paint time, so the top border line spans the bar's current width
            // after resizes.
            bar.Paint += delegate(object s, PaintEventArgs e) {
                using (Pen pen = new Pen(BorderColor, 1))
                {
                    e.Graphics.DrawLine(pen, 0, 0, bar.Width, 0);
                }
            };

            Button btnQq = new Button
            {
                Text = "官方QQ群",
                Size = new Size(110, 30),
                FlatStyle = FlatStyle.Flat,
                BackColor = ThemeBlue,
                ForeColor = Color.White,
                Font = new Font("Microsoft YaHei UI", 10f),
                Cursor = Cursors.Hand
            };
            btnQq.FlatAppearance.BorderSize = 0;
            // bar.Width is still the default Panel width of 200 here, so x = 80 leaves a 10-pixel
            // right gap that the Right anchor keeps after docking; y = 7 centers the 30-pixel
            // button in the 44-pixel bar.
            btnQq.Location = new Point(bar.Width - 120, 7);
            btnQq.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnQq.Click += BtnQq_Click;

            Label lblHint = new Label
            {
                Text = "若题库下载失败，请加QQ群下载题库安装包",
                Font = new Font("Microsoft YaHei UI", 10.5f),
                ForeColor = TextPrimary,
                TextAlign = ContentAlignment.MiddleRight
            };
            lblHint.Location = new Point(0, 0);
            // At creation this is 200 - 130 = 70 wide, so its right edge sits 10 pixels left of
            // the button, and the Left/Right anchors keep that gap as the bar widens.
            lblHint.Size = new Size(bar.Width - 130, bar.Height);
            lblHint.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

            bar.Controls.Add(lblHint);
            bar.Controls.Add(btnQq);
            return bar;
        }

        /// <summary>
        /// async void is required for an event handler, so every exception from the await is caught
        /// here; disabling the button keeps repeated clicks from starting parallel requests.
        /// </summary>
        private static async void BtnQq_Click(object sender, EventArgs e)
        {
            Button button = sender as Button;
            if (button != null) button.Enabled = false;
            try
            {
                string link = await ApiService.GetQqGroupLinkAsync();
                // A null or empty link, meaning the key was missing, gets the same network-failure
                // message as a thrown exception.
                if (!string.IsNullOrEmpty(link))
                    OpenBrowser(link);
                else if (button != null)
                    MessageBox.Show("获取QQ群链接失败，请检查网络后重试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch
            {
                // Catches network errors, non-success statuses and malformed JSON alike.
                if (button != null)
                    MessageBox.Show("获取QQ群链接失败，请检查网络后重试。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                // The window may have been closed while the request was pending, so a disposed
                // button is left alone.
                if (button != null && !button.IsDisposed)
                    button.Enabled = true;
            }
        }

        /// <summary>
        /// Returns OK from the OK button or Enter and Cancel from the close button or Esc; with a
        /// null owner there is no parent for CenterParent to center on.
        /// </summary>
        public static DialogResult ShowInfo(IWin32Window owner, string text, string title = "提示")
        {
            using (var frm = new InfoDialog(text, title))
            {
                return owner != null ? frm.ShowDialog(owner) : frm.ShowDialog();
            }
        }

        /// <summary>
        /// A borderless modal dialog whose 318-pixel-wide content is laid out by hand, top to
        /// bottom, with its height computed from the wrapped message text.
        /// </summary>
        private class InfoDialog : Form
        {
            private const int CS_DROPSHADOW = 0x20000;
            /// <summary>
            /// Adds the class style that asks Windows to draw a drop shadow, since a borderless
            /// form has no frame of its own.
            /// </summary>
            protected override CreateParams CreateParams
            {
                get
                {
                    CreateParams cp = base.CreateParams;
                    cp.ClassStyle |= CS_DROPSHADOW;
                    return cp;
                }
            }
            private static readonly Color DialogBorder = Color.FromArgb(172, 180, 199);
            private static readonly Color SeparatorColor = Color.FromArgb(230, 233, 239);

            public InfoDialog(string text, string title)
            {
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.CenterParent;
                ShowInTaskbar = false;
                // The 1-pixel padding lets this gray background show around the white fill panel
                // as a thin border.
                BackColor = DialogBorder;
                Padding = new Padding(1);
                Font = new Font("Microsoft YaHei UI", 10.5f);

                Panel panel = new Panel
                {
                    Dock = DockStyle.Fill,
                    BackColor = Color.White
                };
                Controls.Add(panel);

                int formW = 318;

                // Title bar
                Panel titleBar = new Panel { Location = new Point(0, 0), Size = new Size(formW, 40), BackColor = Color.White };
                panel.Controls.Add(titleBar);

                Label titleLabel = new Label
                {
                    Text = title,
                    Location = new Point(16, 0),
                    Size = new Size(formW - 70, 40),
                    ForeColor = TextPrimary,
                    Font = new Font("Microsoft YaHei UI", 10.5f),
                    TextAlign = ContentAlignment.MiddleLeft
                };
                titleBar.Controls.Add(titleLabel);

                // Setting DialogResult makes a click close the modal dialog with Cancel and no
                // handler.
                Button btnClose = new Button
                {
                    Text = "\u2715",
                    Location = new Point(formW - 46, 5),
                    Size = new Size(40, 30),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Color.White,
                    ForeColor = Color.FromArgb(75, 85, 99),
                    Font = new Font("Segoe UI", 10f),
                    Cursor = Cursors.Hand,
                    TabStop = false,
                    DialogResult = DialogResult.Cancel
                };
                btnClose.FlatAppearance.BorderSize = 0;
                btnClose.FlatAppearance.MouseOverBackColor = Color.FromArgb(240, 241, 243);
                btnClose.FlatAppearance.MouseDownBackColor = Color.FromArgb(226, 229, 233);
                titleBar.Controls.Add(btnClose);

                // Header separator
                Panel headerSep = new Panel
                {
                    Location = new Point(0, 40),
                    Size = new Size(formW, 1),
                    BackColor = SeparatorColor
                };
                panel.Controls.Add(headerSep);

                // Icon
                int contentY = 40 + 1; // after header separator
                PictureBox pb = new PictureBox
                {
                    Location = new Point(20, contentY + 20),
                    Size = new Size(32, 32),
                    Image = SystemIcons.Information.ToBitmap()
                };
                panel.Controls.Add(pb);

                // Text
                Label lbl = new Label
                {
                    Text = text,
                    Location = new Point(64, contentY + 20),
                    Size = new Size(formW - 64 - 20, 0),
                    ForeColor = TextPrimary
                };
                // Measures the text wrapped to the label width (318 - 84 = 234) with a height
                // limit of 999, so the label grows to fit however many lines the message needs.
                Size sz = TextRenderer.MeasureText(text, Font, new Size(lbl.Width, 999), TextFormatFlags.WordBreak);
                lbl.Height = sz.Height;
                panel.Controls.Add(lbl);

                // The content row is whichever is taller, icon or text, plus 20-pixel margins: for
                // one line about 20 pixels high, 41 + 20 + 32 + 20 = 113.
                int contentBottom = contentY + 20 + Math.Max(pb.Height, lbl.Height) + 20;

                // Footer separator
                Panel footerSep = new Panel
                {
                    Location = new Point(0, contentBottom),
                    Size = new Size(formW, 1),
                    BackColor = SeparatorColor
                };
                panel.Controls.Add(footerSep);

                // OK button
                Button btnOk = new Button
                {
                    Text = "确定",
                    Size = new Size(92, 32),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = Color.FromArgb(247, 248, 250),
                    ForeColor = TextPrimary,
                    Cursor = Cursors.Hand,
                    DialogResult = DialogResult.OK
                };
                btnOk.FlatAppearance.BorderColor = Color.FromArgb(192, 200, 212);
                btnOk.FlatAppearance.BorderSize = 1;
                btnOk.FlatAppearance.MouseOverBackColor = Color.FromArgb(238, 244, 252);
                btnOk.FlatAppearance.MouseDownBackColor = Color.FromArgb(220, 235, 251);
                int buttonRowTop = contentBottom + 1;
                // Centers the button in a 55-pixel row below the footer line: with contentBottom
                // 113, x = (318 - 92) / 2 = 113 and y = 114 + 11 = 125.
                btnOk.Location = new Point((formW - btnOk.Width) / 2, buttonRowTop + (55 - btnOk.Height) / 2);
                panel.Controls.Add(btnOk);

                // Enter triggers OK and Esc triggers the close button.
                AcceptButton = btnOk;
                CancelButton = btnClose;

                // Adds 1 for the footer line, 55 for the button row and 2 for the border:
                // contentBottom 113 gives a 320x171 form.
                Size = new Size(formW + 2, contentBottom + 56 + 2);
            }
        }

        /// <summary>
        /// UseShellExecute makes the shell open the URL with its default handler; a failure shows a
        /// warning with the exception message instead of propagating.
        /// </summary>
        public static void OpenBrowser(string url)
        {
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("打开链接失败：" + ex.Message, "提示",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
