/*
 * Handles messages on the /Server WebSocket endpoint. Each text message is parsed as a Data object
 * and dispatched on its type, and replies are broadcast to every session. "filepath" copies an
 * image file to the clipboard, "url" is echoed back, "createthumb" writes a PNG thumbnail of a
 * file into thumbnail.json, and "deletethumb" removes an entry and its .psb file. updateThumbnail
 * does the read, change and write of that JSON file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Collections.Generic;
using WebSocketSharp;
using WebSocketSharp.Server;
using Newtonsoft.Json;
using ImageMagick;
using System.Windows.Forms;
namespace IxneTra
{
    /// <summary>
    /// Message shape in both directions; the public fields are what Json.NET reads and writes.
    /// </summary>
    public class Data
    {
        public string type;
        public string data;
        public string image64;
        public bool fromserver;
        public Data(string type, string data)
        {
            this.type = type;
            this.data = data;
        }
        /// <summary>
        /// Each success reply calls this before its broadcast, so fromserver is true there and
        /// false on error replies.
        /// </summary>
        public void approve()
        {
            fromserver = true;
        }
    }

    public class WSocket : WebSocketBehavior
    {
        /// <summary>
        /// Tray icon taken from Form1; it is null when the parameterless constructor is used.
        /// </summary>
        private NotifyIcon ticon;
        private string jsonpath;
        /// <summary>
        /// Rebuilt from the file on every updateThumbnail call, so no state carries between
        /// messages.
        /// </summary>
        private List<Thumbnail> alldata;
        public WSocket() : this(null) { }
        public WSocket(NotifyIcon trayIcon)
        {
            ticon = trayIcon;
        }
        public void OnHandler(object sender, EventArgs e)
        {
            Console.WriteLine("Huh");
        }
        public NotifyIcon TrayIcon { get; }
        [STAThread]
        protected override void OnMessage(MessageEventArgs e)
        {
            Data message = null;
            if (!e.Data.IsNullOrEmpty())
            {
                try
                {
                    // A parse failure is only logged and leaves message null, which leads to the
                    // error reply below.
                    message = JsonConvert.DeserializeObject<Data>(e.Data);
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                }

                // The JSON file is always thumbnail.json in JsonPath's directory, whatever
                // JsonPath's file name is; for example, dir\list.json gives dir\thumbnail.json.
                var directory = Path.GetDirectoryName(Path.GetFullPath(Properties.Settings.Default.JsonPath));
                jsonpath = Path.Combine(directory, "thumbnail.json");
                if (message == null || ((message.type == "createthumb" || message.type == "deletethumb") && Path.GetDirectoryName(Path.GetFullPath(message.data)) != directory))
                {
                    Sessions.Broadcast(JsonConvert.SerializeObject(new Data("error", null))); //not JSON, or a .psb not beside JsonPath
                    return;
                }
                // Any type not listed here gets no reply.
                switch (message.type)
                {
                    case "filepath":
                        Console.WriteLine(File.Exists(message.data));
                        Image img;
                        // The file bytes are read into memory and copied to a Bitmap, so neither
                        // the file nor the stream stays open.
                        using (var ms = new MemoryStream(File.ReadAllBytes(message.data)))
                        using (var source = Image.FromStream(ms))
                        {
                            img = new Bitmap(source);
                        }

                        // The clipboard needs an STA thread, so a dedicated one is started. The
                        // balloon is marshalled to the UI thread through the first open form, and
                        // Join makes the handler wait until the reply is broadcast.
                        Thread t = new Thread(() => {
                            Clipboard.SetImage(img);
                            Application.OpenForms[0].BeginInvoke((Action)(() => this.ticon.ShowBalloonTip(1000, "Serving", "Image Copied to clipboad", ToolTipIcon.Info)));
                            message.approve();
                            Sessions.Broadcast(JsonConvert.SerializeObject(message));
                        });
                        t.SetApartmentState(ApartmentState.STA);
                        t.Start();
                        t.Join();
                        break;
                    case "url":
                        message.approve();
                        Sessions.Broadcast(JsonConvert.SerializeObject(message));
                        break;
                    case "createthumb":
                        using (var image = new MagickImage(message.data))
                        {
                            // A height of 0 keeps the aspect ratio, so a 1200x800 image becomes
                            // 120x80.
                            image.Resize(120, 0);
                            image.Format = MagickFormat.Png;
                            image.ColorSpace = ColorSpace.sRGB;
                            message.approve();
                            // For example, dir\cover.psb becomes "cover", which is the key stored
                            // in the JSON and the name used to find the .psb.
                            message.data = Path.GetFileNameWithoutExtension(message.data);
                            // The thumbnail is encoded in the format set above, PNG.
                            updateThumbnail(jsonpath, message.data, image.ToBase64());
                            Sessions.Broadcast(JsonConvert.SerializeObject(message));
                        }
                        break;
                    case "deletethumb":
                        message.approve();
                        // Reduced to the base name so it matches the key stored by createthumb.
                        message.data = Path.GetFileNameWithoutExtension(message.data);
                        updateThumbnail(jsonpath, message.data, null, true);
                        Sessions.Broadcast(JsonConvert.SerializeObject(message));
                        break;

                    case "fromserver":
                        break;
                }
            }
            else
            {
                Sessions.Broadcast(JsonConvert.SerializeObject(new Data("error", null)));

            }
        }

        /// <summary>
        /// If the file does not exist, an empty list is used and the file is created on write.
        /// Otherwise it loads the file and prunes the list before the add or remove.
        /// </summary>
        private void updateThumbnail(string path, string name, string base64, bool remove = false)
        {
            if (File.Exists(path))
            {
                var jsonfile = File.ReadAllText(path);
                alldata = JsonConvert.DeserializeObject<List<Thumbnail>>(jsonfile);

                alldata.RemoveAll(tb => !File.Exists(Path.Combine(Path.GetDirectoryName(path), $"{tb.name}.psb"))); //delete things in json which referencing file not existing

            }
            else //create
            {
                alldata = new List<Thumbnail>();
            }

            if (!remove)
            {
                // Upsert by name: a match is replaced in place, and otherwise the entry is
                // appended.
                var old = alldata.FindIndex(tb => tb.name == name);
                if (old < 0) alldata.Add(new Thumbnail(name, base64));
                else alldata[old] = new Thumbnail(name, base64);
            }
            else
            {
                // Iterates over a copy so that Remove inside the loop does not break the
                // enumeration; only the first matching entry is deleted, together with its .psb
                // file.
                foreach (Thumbnail t in alldata.ToList())
                {
                    if (t.name == name)
                    {
                        var deleted = Path.Combine(Path.GetDirectoryName(path), $"{t.name}.psb");
                        if (File.Exists(deleted))
                        {
                            File.Delete(deleted);
                        }
                        
                        alldata.Remove(t);
                        break;
                    }
                }
            }

            // Rewritten every time, even when no entry matched the removal.
            File.WriteAllText(path, JsonConvert.SerializeObject(alldata, Formatting.Indented));
        }
    }
}
