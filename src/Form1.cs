/*
 * Runs a tray-resident window that starts a local WebSocket server and lists thumbnails from a
 * JSON file as image-and-name rows. The constructor builds the controls, starts the server, then
 * loads the JSON named by the path textbox. loadJSONData fills _jsonpath and thumbdata, which
 * tb_LostFocus later uses to rename an entry, move its .psb file and rewrite the JSON. Closing the
 * window only hides it; the Quit menu item ends the message loop.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WebSocketSharp.Server;
using Newtonsoft.Json;

namespace IxneTra
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Balloon-tip display time in milliseconds, used when the server starts.
        /// </summary>
        private const int Timeout = 10000;
        /// <summary>
        /// Stays null until serve runs; serve returns early if it is already set, so only one
        /// server is created.
        /// </summary>
        private WebSocketServer wss;
        public string _jsonpath;
        /// <summary>
        /// Entry order matches the table rows; a rename keeps each entry at its position.
        /// </summary>
        private IList<Thumbnail> thumbdata;

        public Form1()
        {
            // Must run before serve, because serve uses trayIcon and menuStatus and hands trayIcon
            // to every WSocket.
            InitializeComponent();
            serve();

            // The designer code fills txtbox.Text from Settings.Default.JsonPath, so this loads
            // the configured file.
            loadJSONData(txtbox.Text);
        }

        /// <summary>
        /// Puts the decoded image in column 0 and an editable name box in column 1 of row index.
        /// Invalid base64 or non-image bytes throw here, and nothing catches them on the way up.
        /// </summary>
        private void addItem(string img, string name, int index)
        {
            PictureBox holder = new PictureBox();
            holder.SizeMode = PictureBoxSizeMode.Zoom;

            var imgbyte = Convert.FromBase64String(img);
            using (var ms = new MemoryStream(imgbyte, 0, imgbyte.Length))
            using (var source = Image.FromStream(ms, true))
            {
                // A GDI+ image read from a stream needs that stream for its whole life, so the
                // copy lets the stream and source be disposed.
                holder.Image = new Bitmap(source);
            }

            TextBox textbox = new TextBox();
            textbox.Text = name;
            // Tag holds the last saved name; tb_LostFocus compares against it and uses it to find
            // the entry.
            textbox.Tag = name;
            textbox.Dock = DockStyle.Fill;
            textbox.LostFocus += this.tb_LostFocus;

            tablePanel.Controls.Add(holder, 0, index);
            tablePanel.Controls.Add(textbox, 1, index);
        }

        /// <summary>
        /// Applies a rename when the name box loses focus: unchanged text does nothing, and a name
        /// whose .psb already exists sets the text back.
        /// </summary>
        private void tb_LostFocus(Object sender, EventArgs e)
        {
            var tb = (TextBox)sender;
            if (!tb.Text.Equals((string)tb.Tag))
            {
                var data = thumbdata.FirstOrDefault(c => c.name.Equals((string)tb.Tag));
                if (data != null)
                {
                    int oldindex = thumbdata.IndexOf(data);
                    var directory = Path.GetDirectoryName(_jsonpath);

                    // With the JSON in dir\thumbnail.json, Tag "a" and text "b", this moves
                    // dir\a.psb to dir\b.psb.
                    var oldpath = Path.Combine(directory, $"{data.name}.psb");
                    var path = Path.Combine(directory, $"{tb.Text}.psb");

                    if (File.Exists(path))
                    {
                        tb.Text = (string)tb.Tag;
                        return;
                    }

                    // If the old file is missing, only the JSON entry is renamed.
                    if (File.Exists(oldpath))
                    {
                        File.Move(oldpath, path);
                    }

                    // The new entry takes oldindex and pushes the old one to oldindex+1, where it
                    // is removed by reference, so the position is kept.
                    thumbdata.Insert(oldindex, new Thumbnail(tb.Text, data.image64));
                    thumbdata.Remove(data);
                    File.WriteAllText(_jsonpath, JsonConvert.SerializeObject(thumbdata, Formatting.Indented));
                    // Later edits are compared against the new name.
                    tb.Tag = tb.Text;
                    t_onchange(null, null);
                }
            }
            
        }

        /// <summary>
        /// A missing file is read as "[]", which gives an empty list and no rows.
        /// </summary>
        public void loadJSONData(string path)
        {
            _jsonpath = path;

            var rawjson = File.Exists(path) ? File.ReadAllText(path) : "[]";
            this.thumbdata = JsonConvert.DeserializeObject<IList<Thumbnail>>(rawjson);
            
            // One row per entry, so each addItem call gets its own row.
            tablePanel.RowCount = thumbdata.Count;
            for (int i = 0; i < thumbdata.Count; i++)
            {
                addItem(thumbdata[i].image64, thumbdata[i].name, i);
            }
            Console.WriteLine(tablePanel.RowCount);
        }

        /// <summary>
        /// The designer starts the form minimized; hiding it once shown leaves only the tray icon.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            Hide();
        }

        /// <summary>
        /// Cancelling keeps the form and the server alive; the Show menu item brings the form back.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            e.Cancel = true;
            trayIcon.Visible = true;
            Hide();
            base.OnClosing(e);
        }

        private void serve() //start the server
        {
            if (wss != null)
            {
                return;
            }

            wss = new WebSocketServer("ws://localhost:7898");
            // The factory runs for each session, so every connection gets its own WSocket that
            // shares this tray icon.
            wss.AddWebSocketService<WSocket>("/Server", () => new WSocket(trayIcon));
            wss.Start();

            // The balloon and the menu status text change only once the server is listening.
            if (wss.IsListening)
            {
                trayIcon.Visible = true;
                trayIcon.ShowBalloonTip(Timeout, "Serving", "Serving on port 7898", ToolTipIcon.Info);
                menuStatus.Text = "serving ws://localhost:7898/Server";
            }
            Hide();
        }

        private void t_onchange(object sender, EventArgs e)
        {
        }

        private void menuQuit_Click(object sender, EventArgs e)
        {
            trayIcon.Visible = false;
            // Ends the message loop on this thread; the icon is hidden first so it does not stay
            // in the tray.
            Application.ExitThread();
        }

        private void tbl_Click(object sender, EventArgs e)
        {
           
        }

        private void menuShow_Click(object sender, EventArgs e)
        {
            // Makes the hidden form visible again and leaves it at normal size.
            this.WindowState = FormWindowState.Minimized;
            this.Show();
            this.WindowState = FormWindowState.Normal;
        }

        private void txtbox_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtbox_Enter(object sender, EventArgs e)
        {

        }
    }
}
