/*
 * Checks the card window built from command-line style arguments and the star control inside it.
 * The first test reads back the card's fields and its initial visibility; the second drives the
 * stars' mouse handlers directly and samples the rendered pixels. Test parallelization is turned
 * off for the assembly because the download tests change the process-wide FREEAPK_MARKET_SERVER
 * variable, which sessions read on every call.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FreeApkDownloader.Tests
{
    public class CardTests
    {
        [Fact]
        public void StartOpensTheCardOfTheNamedApp()
        {
            using (Form form = Program.CreateForm(new[] { "com.example.one", "App One", "300000", "Example Vendor", "1.2" }))
            {
                form.Show();
                AppControl card = Assert.IsType<AppControl>(Assert.Single(form.Controls));
                Assert.Equal("com.example.one", card.AppId);
                Assert.Equal(300000, card.AppSize);
                Assert.Equal(new[] { "App One", "Example Vendor", "1.2", "Download" },
                    new[] { card.AppName.Text, card.Vendor.Text, card.Version.Text, card.Download.Text });
                Assert.Equal(new Size(48, 48), card.Img.Image.Size);
                // A fresh card shows the rating and the download label, with the progress bar
                // hidden.
                Assert.True(card.Rating.Visible && card.Downloading.Visible && !card.Progress.Visible);
            }
        }

        [Fact]
        public void StarsLightUnderTheMouseAndKeepAClickedRating()
        {
            Form form = Program.CreateForm(new[] { "com.example.one", "App One", "1", "Vendor", "1" });
            StarRatingControl stars = ((AppControl)form.Controls[0]).Rating;
            // At the card's designed size, margins of 2 and spacing of 8, the stars are 9 pixels wide, 17 apart.
            stars.Size = new Size(90, 13);
            Send(stars, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 40, 6, 0));
            Assert.Equal(new[] { true, true, true, false, false }, Filled(stars, stars.HoverColor));
            Send(stars, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 23, 6, 0));
            Send(stars, "OnMouseLeave", System.EventArgs.Empty);
            Assert.Equal(new[] { true, true, false, false, false }, Filled(stars, stars.SelectedColor));
            // x 15 falls in the gap after the first star, so nothing is hovered and the kept
            // selection shows in SelectedColor instead.
            Send(stars, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 15, 6, 0));
            Assert.Equal(new[] { false, false, false, false, false }, Filled(stars, stars.HoverColor));
        }

        private static void Send(Control control, string handler, System.EventArgs e)
        {
            // The handlers are protected, so they are called by reflection; invoking the base
            // method dispatches to the control's override.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        private static bool[] Filled(Control stars, Color color)
        {
            using (Bitmap picture = new Bitmap(stars.Width, stars.Height))
            {
                stars.DrawToBitmap(picture, new Rectangle(Point.Empty, stars.Size));
                bool[] filled = new bool[5];
                for (int i = 0; i < 5; i++)
                    filled[i] = picture.GetPixel(6 + 17 * i, 7).ToArgb() == color.ToArgb();
                return filled;
            }
        }
    }
}
