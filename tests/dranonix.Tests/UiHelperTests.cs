/*
 * Tests UiHelper's bottom bar, its embedded image loading and its info dialog, using real WinForms
 * controls. Test parallelization is off for the whole assembly. That keeps other tests' forms out
 * of the process-wide Application.OpenForms list while the dialog test searches it.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dranonix.Tests
{
    public class UiHelperTests
    {
        [Fact]
        public void BottomBarHoldsQqButtonAndNotice()
        {
            using (Panel bar = UiHelper.CreateBottomBar())
            {
                Assert.Contains(bar.Controls.OfType<Button>(), b => b.Text == "官方QQ群");
                Assert.Contains(bar.Controls.OfType<Label>(), l => l.Text == "若题库下载失败，请加QQ群下载题库安装包");
            }
        }

        [Fact]
        public void AppImagesAreReadFromTheEmbeddedResource()
        {
            using (Icon icon = UiHelper.LoadAppIcon())
            using (Bitmap bmp = UiHelper.LoadAppBitmap())
            using (Bitmap embedded = UiHelper.LoadEmbeddedBitmap("dranonix.wy.png"))
            {
                // The icon and the bitmap are both expected to be 32 by 32 pixels.
                Assert.Equal(new Size(32, 32), icon.Size);
                Assert.Equal(new Size(32, 32), bmp.Size);
                Assert.NotNull(embedded);
            }
            // A resource name that is not embedded must give null rather than an exception.
            Assert.Null(UiHelper.LoadEmbeddedBitmap("dranonix.missing.png"));
        }

        [Fact]
        public void ShowInfoReturnsOkWhenConfirmed()
        {
            // ShowInfo blocks until its dialog closes. A timer ticking every 200 ms is pumped by
            // the modal loop, so it can press the button from inside that loop.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    // The most recently opened form is taken as the dialog. Until it exists and
                    // shows its button, the tick does nothing and polling continues.
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault();
                    Button ok = dialog == null ? null : FindButton(dialog, "确定");
                    if (ok != null)
                    {
                        // Stopping before the click keeps a later tick from clicking again.
                        timer.Stop();
                        ok.PerformClick();
                    }
                };
                timer.Start();
                Assert.Equal(DialogResult.OK, UiHelper.ShowInfo(null, "题库已下载", "提示"));
            }
        }

        /// <summary>
        /// Searches child controls depth first and returns the first button whose text matches, or
        /// null if none does.
        /// </summary>
        private static Button FindButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                Button found = c is Button && c.Text == text ? (Button)c : FindButton(c, text);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
