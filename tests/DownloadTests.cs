/*
 * Runs downloads through the card against the server that the StandIn fixture starts once for the
 * class, and also calls MarketSession on that server directly. Each card test clicks Download,
 * then Pump runs the message loop until the card's download thread ends, and the test checks the
 * labels, the progress bar and the saved files. One test points FREEAPK_MARKET_SERVER at an
 * unreachable port and restores it afterwards, because the fixture's value is shared by every
 * test.
 */
using FreeApkDownloader.Market;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FreeApkDownloader.Tests
{
    public class DownloadTests : IClassFixture<StandIn>
    {
        private readonly StandIn store;

        public DownloadTests(StandIn store)
        {
            this.store = store;
        }

        [Fact]
        public void DownloadSavesTheAppThenTheNextCopyUnderANumberedName()
        {
            byte[] apk = File.ReadAllBytes(Path.Combine(store.Apks, "com.example.one.apk"));
            // Both runs happen in one test: the second run finds App One.apk already saved and
            // must write App One(1).apk.
            for (int run = 0; run < 2; run++)
            {
                using (Form form = Program.CreateForm(new[] { "com.example.one", "App One", apk.Length.ToString(), "Vendor", "1" }))
                {
                    AppControl card = (AppControl)form.Controls[0];
                    form.Show();
                    card.Download.PerformClick();
                    Assert.Equal("Cancel", card.Download.Text);
                    Assert.True(card.Progress.Visible);
                    bool progressShown = false;
                    // At some moment while the bar is above zero, the label must show progress in
                    // MB against the total; 300000 / 1048576 gives 0.29.
                    Pump(card, () => progressShown |= card.Downloading.Text.Trim() == (card.Progress.Value / 1048576.0).ToString("0.00") + "/0.29 MB" && card.Progress.Value > 0);
                    Assert.True(progressShown);
                    Assert.Equal(new[] { "Downloaded", "Download" }, new[] { card.Downloading.Text, card.Download.Text });
                    Assert.False(card.Progress.Visible);
                }
            }
            Assert.Equal(apk, File.ReadAllBytes(store.Saved + "App One.apk"));
            Assert.Equal(apk, File.ReadAllBytes(store.Saved + "App One(1).apk"));
        }

        [Fact]
        public void CancelMidwayPutsTheCardBack()
        {
            int size = (int)new FileInfo(Path.Combine(store.Apks, "com.example.two.apk")).Length;
            using (Form form = Program.CreateForm(new[] { "com.example.two", "App Two", size.ToString(), "Vendor", "1" }))
            {
                AppControl card = (AppControl)form.Controls[0];
                form.Show();
                card.Download.PerformClick();
                Pump(card, () =>
                {
                    // Clicks the button again, now labelled Cancel, as soon as a progress label
                    // appears.
                    if (card.Downloading.Text.Contains("/") && card.Download.Text == "Cancel")
                        card.Download.PerformClick();
                });
                // Cancelling restores the size label, 600000 bytes being 0.57 MB, and leaves no
                // saved file.
                Assert.Equal(new[] { "Size :0.57 MB", "Download" }, new[] { card.Downloading.Text, card.Download.Text });
                Assert.False(card.Progress.Visible);
                Assert.False(File.Exists(store.Saved + "App Two.apk"));
            }
        }

        [Fact]
        public void AStoreThatCannotBeReachedShowsWhyAndPutsTheCardBack()
        {
            string server = Environment.GetEnvironmentVariable("FREEAPK_MARKET_SERVER");
            // Nothing is expected to listen on loopback port 1, so the download fails to connect.
            Environment.SetEnvironmentVariable("FREEAPK_MARKET_SERVER", "http://127.0.0.1:1");
            try
            {
                using (Form form = Program.CreateForm(new[] { "com.example.one", "App One", "300000", "Vendor", "1" }))
                {
                    AppControl card = (AppControl)form.Controls[0];
                    form.Show();
                    card.Download.PerformClick();
                    bool told = false;
                    Pump(card, () =>
                    {
                        foreach (Form open in Application.OpenForms)
                            if (open != form && open.IsHandleCreated && open.Visible && !told)
                            {
                                told = true;
                                // The first other visible form counts as the report. It is closed
                                // later through BeginInvoke, so Application.OpenForms does not
                                // change while it is being enumerated.
                                open.BeginInvoke(new Action(open.Close));
                            }
                    });
                    Assert.True(told);
                    Assert.Equal(new[] { "Size :0.29 MB", "Download" }, new[] { card.Downloading.Text, card.Download.Text });
                    Assert.False(card.Progress.Visible);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("FREEAPK_MARKET_SERVER", server);
            }
        }

        [Fact]
        public void StoreRefusesAWrongPasswordAndATokenItDidNotIssue()
        {
            MarketSession session = new MarketSession();
            Assert.Contains("403", Assert.Throws<WebException>(() => session.Login(store.Email, "wrong")).Message);
            // The session never received a token, so the asset request is refused as well.
            Assert.Contains("403", Assert.Throws<WebException>(() => session.Get(new GetAssetRequest { assetId = "com.example.one" })).Message);
        }

        [Fact]
        public void SignedInSessionGetsTheAssetsTheStoreHolds()
        {
            MarketSession session = new MarketSession();
            session.Login(store.Email, store.Password);
            GetAssetResponse.InstallAsset asset = Assert.Single(session.Get(new GetAssetRequest { assetId = "com.example.two" }).installasset);
            Assert.EndsWith("/blob/com.example.two", asset.blobUrl);
            Assert.NotEmpty(asset.downloadAuthCookieName + asset.downloadAuthCookieValue);
            // An id the store does not hold yields an empty install asset list rather than an
            // error.
            Assert.Empty(session.Get(new GetAssetRequest { assetId = "com.example.none" }).installasset);
        }

        /// <summary>
        /// Pumps the card's events, calling check after each round, until its download thread ends.
        /// </summary>
        private static void Pump(AppControl card, Action check)
        {
            Stopwatch clock = Stopwatch.StartNew();
            // Download must already have been clicked so that downloadThread exists; the loop
            // gives up after 30 seconds.
            while (card.downloadThread.IsAlive && clock.Elapsed.TotalSeconds < 30)
            {
                Application.DoEvents();
                check();
                Thread.Sleep(20);
            }
            // One last round handles updates queued as the thread finished, and the assert reports
            // the label if the thread is still running.
            Application.DoEvents();
            Assert.False(card.downloadThread.IsAlive, card.Downloading.Text);
        }
    }
}
