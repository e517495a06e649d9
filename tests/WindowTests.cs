/*
 * Tests the fixture form through its tray menu, its thumbnail table, closing, renaming and
 * quitting. Every read or change of a control goes through app.Ui so it runs on the form thread.
 * The orderer runs QuitEndsTheMessageLoop after the others, because it ends the loop that their Ui
 * calls rely on.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WebSocketSharp;
using Xunit;

namespace IxneTra.Tests
{
    [TestCaseOrderer("IxneTra.Tests.QuitLast", "IxneTra.Tests")]
    public partial class AppTests : IClassFixture<AppFixture>
    {
        private readonly AppFixture app;
        public AppTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// Looks the item up by its Name key in the tray icon's context menu.
        /// </summary>
        private ToolStripItem Menu(string name) => app.Form.trayIcon.ContextMenuStrip.Items[name];
        /// <summary>
        /// Single requires exactly one TableLayoutPanel directly on the form.
        /// </summary>
        private TableLayoutPanel Table => app.Form.Controls.OfType<TableLayoutPanel>().Single();

        [Fact]
        public void StartServesAndListsEachThumbnail()
        {
            using (var ws = new WebSocket("ws://localhost:7898/Server"))
            {
                ws.Connect();
                Assert.Equal(WebSocketState.Open, ws.ReadyState);
            }
            Assert.Equal("serving ws://localhost:7898/Server", app.Ui(() => Menu("menuStatus").Text));
            var entries = AppFixture.ReadJson(app.Folder);
            // Row i holds a PictureBox in column 0 and a TextBox with the name in column 1, in the
            // json's order.
            Assert.Equal(entries.Select(t => t.name), app.Ui(() => Enumerable.Range(0, entries.Length)
                .Select(i => ((TextBox)Table.GetControlFromPosition(1, i)).Text).ToArray()));
            Assert.All(Enumerable.Range(0, entries.Length),
                i => Assert.NotNull(app.Ui(() => ((PictureBox)Table.GetControlFromPosition(0, i)).Image)));
            // With no thumbnail.json the list starts empty; then the fixture's list is loaded again.
            var shown = app.Form._jsonpath;
            app.Ui(() =>
            {
                // A fresh folder has no thumbnail.json, so loading it leaves zero rows.
                app.Form.loadJSONData(Path.Combine(AppFixture.NewFolder(), "thumbnail.json"));
                Assert.Equal(0, Table.RowCount);
                Table.Controls.Clear();
                // Reloading the saved path restores the fixture's rows for later tests.
                app.Form.loadJSONData(shown);
            });
        }

        [Fact]
        public void ShowThenCloseHidesToTray()
        {
            app.Ui(() => Menu("menuShow").PerformClick());
            Assert.True(app.Ui(() => app.Form.Visible));
            // The assertions require Close to hide the form rather than dispose it, which keeps
            // the loop alive for later tests.
            app.Ui(() => app.Form.Close());
            Assert.False(app.Ui(() => app.Form.Visible || app.Form.IsDisposed));
            Assert.True(app.Form.trayIcon.Visible);
        }

        [Fact]
        public void LeavingARenamedBoxRenamesItsPsb()
        {
            app.Ui(() => Menu("menuShow").PerformClick());
            app.Ui(() =>
            {
                var box = Table.Controls.OfType<TextBox>().Single(t => t.Text == "b");
                box.Focus();
                box.Text = "b renamed";
                // Moving focus to another box makes the edited box lose focus, which is what the
                // rename waits for.
                Table.Controls.OfType<TextBox>().First(t => t != box).Focus();
            });
            // The rename may finish after Ui returns, so this polls up to 50 times 100 ms, five
            // seconds in all, while b.psb still exists.
            for (int i = 0; i < 50 && File.Exists(Path.Combine(app.Folder, "b.psb")); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(Path.Combine(app.Folder, "b renamed.psb")));
            Assert.False(File.Exists(Path.Combine(app.Folder, "b.psb")));
            Assert.Equal(new[] { "a", "b renamed" }, AppFixture.ReadJson(app.Folder).Select(t => t.name));
        }

        [Fact]
        public void QuitEndsTheMessageLoop()
        {
            app.Ui(() => Menu("menuQuit").PerformClick());
            // Waits up to ten seconds for Application.Run on the fixture thread to return.
            Assert.True(app.LoopEnded.WaitOne(10000));
            Assert.False(app.Form.trayIcon.Visible);
        }
    }
}
