/*
 * Drives the form's WebSocket server the way its client does, by sending JSON messages with a type
 * and a data field. Each test checks the parsed reply and the files left on disk. Tests of
 * createthumb and deletethumb each get a fresh folder from ThumbFolder, so their files and
 * thumbnail.json stay apart from the fixture's. The tests also show what the server rejects: empty
 * text, non-JSON and .psb paths outside the folder that JsonPath names. The filepath test checks
 * the clipboard and the balloon on the form thread through app.Ui.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ImageMagick;
using Xunit;

namespace IxneTra.Tests
{
    public partial class AppTests
    {
        /// <summary>
        /// Doubled braces give literal braces: Message("url", "a.psb") yields
        /// {"type":"url","data":"a.psb"}.
        /// </summary>
        private static string Message(string type, string data) => $"{{\"type\":\"{type}\",\"data\":\"{data}\"}}";

        // The thumb messages take only the .psb files beside the thumbnail.json that JsonPath names.
        private static string ThumbFolder()
        {
            var folder = AppFixture.NewFolder();
            // The setting stays changed after the test, so the server keeps using the most recent
            // folder.
            Properties.Settings.Default["JsonPath"] = Path.Combine(folder, "thumbnail.json");
            return folder;
        }

        [Fact]
        public void UrlIsApprovedEmptyAndNonJsonAreErrors()
        {
            var reply = AppFixture.Send(Message("url", "a.psb"));
            // The url reply echoes the data back, marked as coming from the server.
            Assert.Equal("a.psb", reply.data);
            Assert.True(reply.fromserver);
            // Empty text and text that is not JSON both produce an error reply; the next send
            // shows the server still answers afterwards.
            Assert.Equal("error", AppFixture.Send("").type);
            Assert.Equal("error", AppFixture.Send("not json").type);
            Assert.True(AppFixture.Send(Message("url", "b.psb")).fromserver);
        }

        [Fact]
        public void CreatethumbAddsA120PixelPng()
        {
            var folder = ThumbFolder();
            AppFixture.WritePsbs(folder, "x");
            AppFixture.Send(Message("createthumb", Path.Combine(folder, "x.psb")));
            // The message is sent twice, and Single below shows that repeating it for one .psb
            // leaves one entry, not two.
            var reply = AppFixture.Send(Message("createthumb", Path.Combine(folder, "x.psb")));
            Assert.Equal("x", reply.data);
            Assert.True(reply.fromserver);
            var entry = AppFixture.ReadJson(folder).Single();
            Assert.Equal("x", entry.name);
            using (var image = new MagickImage(Convert.FromBase64String(entry.image64)))
            {
                Assert.Equal(MagickFormat.Png, image.Format);
                // The source .psb is 300 by 200; only the width of 120 and the PNG format are
                // checked.
                Assert.Equal(120u, image.Width);
            }
        }

        [Fact]
        public void CreatethumbDropsEntriesWhosePsbIsMissing()
        {
            var folder = ThumbFolder();
            AppFixture.WritePsbs(folder, "kept", "new");
            // The json lists "gone" and "kept", but only kept.psb and new.psb exist, so "gone"
            // must drop out and "new" be appended after "kept".
            AppFixture.WriteJson(folder, "gone", "kept");
            AppFixture.Send(Message("createthumb", Path.Combine(folder, "new.psb")));
            Assert.Equal(new[] { "kept", "new" }, AppFixture.ReadJson(folder).Select(t => t.name));
        }

        [Fact]
        public void DeletethumbRemovesTheEntryAndItsPsb()
        {
            var folder = ThumbFolder();
            AppFixture.WritePsbs(folder, "a", "b");
            AppFixture.WriteJson(folder, "a", "b");
            Assert.True(AppFixture.Send(Message("deletethumb", Path.Combine(folder, "b.psb"))).fromserver);
            Assert.Equal(new[] { "a" }, AppFixture.ReadJson(folder).Select(t => t.name));
            // Only the named .psb is deleted; its neighbour stays.
            Assert.False(File.Exists(Path.Combine(folder, "b.psb")));
            Assert.True(File.Exists(Path.Combine(folder, "a.psb")));
        }

        [Fact]
        public void ThumbMessagesForAPsbOutsideThatFolderAreErrors()
        {
            var folder = ThumbFolder();
            AppFixture.WritePsbs(folder, "a");
            AppFixture.WriteJson(folder, "a");
            var other = AppFixture.NewFolder();
            // A .psb with the same name in another folder shows the check goes by folder, not by
            // file name.
            AppFixture.WritePsbs(other, "a");
            Assert.Equal("error", AppFixture.Send(Message("createthumb", Path.Combine(other, "a.psb"))).type);
            Assert.Equal("error", AppFixture.Send(Message("deletethumb", Path.Combine(other, "a.psb"))).type);
            // Neither rejected message wrote a json in the other folder, deleted either .psb or
            // changed the original single entry.
            Assert.False(File.Exists(Path.Combine(other, "thumbnail.json")));
            Assert.True(File.Exists(Path.Combine(other, "a.psb")));
            Assert.True(File.Exists(Path.Combine(folder, "a.psb")));
            Assert.Single(AppFixture.ReadJson(folder));
        }

        [Fact]
        public void FilepathCopiesTheImageToTheClipboard()
        {
            // This file lies outside the JsonPath folder, yet filepath is served.
            var file = Path.Combine(AppFixture.NewFolder(), "copy.png");
            using (var image = new MagickImage(MagickColors.Green, 50, 40))
                image.Write(file, MagickFormat.Png);
            Assert.True(AppFixture.Send(Message("filepath", file)).fromserver);
            // The clipboard is read on the form's STA thread through Ui.
            Assert.True(app.Ui(() => Clipboard.ContainsImage()));
            // The balloon belongs to the form's thread, whose loop paints it and closes it.
            Assert.True(app.Ui(() => Application.OpenForms.Cast<Form>()
                .Any(f => f.Text == "Image Copied to clipboad" && f.Visible && !f.InvokeRequired)));
        }
    }
}
