/*
 * Builds a temporary folder holding red .psb files "a" and "b" and a thumbnail.json with blue PNG
 * entries for both, and points the JsonPath setting at it. It then runs Form1 on a background STA
 * thread, waiting up to 30 seconds for the form to be shown. Tests reach the form's controls
 * through Ui, which marshals each call onto that thread. They reach its server through Send.
 * LoopEnded is signalled when Application.Run returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ImageMagick;
using Newtonsoft.Json;
using WebSocketSharp;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace IxneTra.Tests
{
    public class QuitLast : ITestCaseOrderer
    {
        /// <summary>
        /// OrderBy puts false before true and keeps ties in their order, so every other test keeps
        /// its place and only the quit test moves to the end.
        /// </summary>
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase =>
            testCases.OrderBy(t => t.TestMethod.Method.Name == nameof(AppTests.QuitEndsTheMessageLoop));
    }

    // One Form1 for the whole run, on its own message loop, as Program runs it: its port 7898 is fixed.
    // Quit ends that loop, so QuitLast runs its test last.
    public class AppFixture
    {
        /// <summary>
        /// Assigned on the form thread; other threads read it only after ready is set, which
        /// happens after this assignment.
        /// </summary>
        public Form1 Form;
        public string Folder = NewFolder();
        public readonly AutoResetEvent LoopEnded = new AutoResetEvent(false);

        public AppFixture()
        {
            WritePsbs(Folder, "a", "b");
            WriteJson(Folder, "a", "b");
            // Set before the form thread starts; ThumbFolder later rewrites this same shared
            // setting.
            Properties.Settings.Default["JsonPath"] = Path.Combine(Folder, "thumbnail.json");
            var ready = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                Form = new Form1();
                // Shown fires once the loop is running, so Invoke from test threads can be served
                // as soon as ready is set.
                Form.Shown += (s, e) => ready.Set();
                Application.Run(Form);
                // Reached only when Application.Run returns, meaning the form's loop has ended.
                LoopEnded.Set();
            });
            // A background thread cannot keep the test process alive if the loop never ends.
            thread.IsBackground = true;
            // Windows Forms and the clipboard need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(ready.WaitOne(30000));
        }

        /// <summary>
        /// Invoke blocks until the delegate has run on the form thread and hands back its result as
        /// object, hence the cast.
        /// </summary>
        public T Ui<T>(Func<T> f) => (T)Form.Invoke(f);
        public void Ui(Action a) => Form.Invoke(a);

        /// <summary>
        /// A new Guid name gives each call its own empty folder.
        /// </summary>
        public static string NewFolder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        public static void WritePsbs(string folder, params string[] names)
        {
            foreach (var name in names)
                using (var image = new MagickImage(MagickColors.Red, 300, 200))
                    image.Write(Path.Combine(folder, name + ".psb"), MagickFormat.Psb);
        }

        public static void WriteJson(string folder, params string[] names)
        {
            using (var image = new MagickImage(MagickColors.Blue, 120, 80))
            {
                image.Format = MagickFormat.Png;
                // Every entry gets the same Base64 PNG; the lazy Select is only enumerated by
                // SerializeObject, inside the using, while the image still exists.
                var thumbs = names.Select(n => new Thumbnail(n, image.ToBase64()));
                File.WriteAllText(Path.Combine(folder, "thumbnail.json"), JsonConvert.SerializeObject(thumbs));
            }
        }

        public static Thumbnail[] ReadJson(string folder) =>
            JsonConvert.DeserializeObject<Thumbnail[]>(File.ReadAllText(Path.Combine(folder, "thumbnail.json")));

        // Sends a message as the Photoshop panel does; the reply, or null when none comes in time.
        public static Data Send(string message, int wait = 20000)
        {
            // The address matches the fixture form's fixed port.
            using (var ws = new WebSocket("ws://localhost:7898/Server"))
            {
                string reply = null;
                var got = new ManualResetEvent(false);
                // The handler runs on the socket's thread; reply is written before got is set, so
                // it is complete once WaitOne returns true.
                ws.OnMessage += (s, e) => { reply = e.Data; got.Set(); };
                ws.Connect();
                ws.Send(message);
                // With the default wait, nothing within 20000 ms gives null, and a test that reads
                // a field of it then fails.
                return got.WaitOne(wait) ? JsonConvert.DeserializeObject<Data>(reply) : null;
            }
        }
    }
}
