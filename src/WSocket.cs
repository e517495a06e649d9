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
using Newtonsoft.Json.Linq;
namespace IxneTra
{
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
        public void approve()
        {
            fromserver = true;
        }
    }

    public class WSocket : WebSocketBehavior
    {
        private NotifyIcon ticon;
        private string json;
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
            Data _d = null;
            if (!e.Data.IsNullOrEmpty())
            {
                try
                {
                    _d = JsonConvert.DeserializeObject<Data>(e.Data);
                }
                catch (Exception err)
                {
                    Console.WriteLine(err.Message);
                }

                if (_d == null)
                {
                    Sessions.Broadcast(JsonConvert.SerializeObject(new Data("error", null)));
                    return;
                }

                var directory = Path.GetDirectoryName(Path.GetFullPath(Properties.Settings.Default.JsonPath));
                json = Path.Combine(directory, "thumbnail.json");
                if ((_d.type == "createthumb" || _d.type == "deletethumb") && Path.GetDirectoryName(Path.GetFullPath(_d.data)) != directory)
                {
                    Sessions.Broadcast(JsonConvert.SerializeObject(new Data("error", null))); //only the .psb files beside JsonPath
                    return;
                }
                switch (_d.type)
                {
                    case "filepath":
                        Console.WriteLine(File.Exists(_d.data));
                        Image img;
                        using (var ms = new MemoryStream(File.ReadAllBytes(_d.data)))
                        using (var source = Image.FromStream(ms))
                        {
                            img = new Bitmap(source);
                        }

                        Thread t = new Thread(() => {
                            Clipboard.SetImage(img);
                            Application.OpenForms[0].BeginInvoke((Action)(() => this.ticon.ShowBalloonTip(1000, "Serving", "Image Copied to clipboad", ToolTipIcon.Info)));
                            _d.approve();
                            Sessions.Broadcast(JsonConvert.SerializeObject(_d));
                        });
                        t.SetApartmentState(ApartmentState.STA);
                        t.Start();
                        t.Join();
                        break;
                    case "url":
                        _d.approve();
                        Sessions.Broadcast(JsonConvert.SerializeObject(_d));
                        break;
                    case "createthumb":
                        using (var image = new MagickImage(_d.data))
                        {
                            image.Resize(120, 0);
                            image.Format = MagickFormat.Png;
                            image.ColorSpace = ColorSpace.sRGB;
                            _d.approve();
                            _d.data = Path.GetFileNameWithoutExtension(_d.data);
                            updateThumbnail(json, _d.data, image.ToBase64());
                            Sessions.Broadcast(JsonConvert.SerializeObject(_d));
                        }
                        break;
                    case "deletethumb":
                        _d.approve();
                        _d.data = Path.GetFileNameWithoutExtension(_d.data);
                        updateThumbnail(json, _d.data, null, true);
                        Sessions.Broadcast(JsonConvert.SerializeObject(_d));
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

        private void updateThumbnail(string path, string name, string base64, bool remove = false)
        {
            if (File.Exists(path))
            {
                var jsonfile = File.ReadAllText(path);
                JArray obj = JArray.Parse(jsonfile);

                alldata = JsonConvert.DeserializeObject<List<Thumbnail>>(obj.ToString());

                alldata.RemoveAll(tb => !File.Exists(Path.Combine(Path.GetDirectoryName(path), $"{tb.name}.psb"))); //delete things in json which referencing file not existing

            }
            else //create
            {
                alldata = new List<Thumbnail>();
            }

            if (!remove)
            {
                var old = alldata.FindIndex(tb => tb.name == name);
                if (old < 0) alldata.Add(new Thumbnail(name, base64));
                else alldata[old] = new Thumbnail(name, base64);
            }
            else
            {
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

            File.WriteAllText(path, JsonConvert.SerializeObject(alldata, Formatting.Indented));
        }
    }
}
