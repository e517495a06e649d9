/*
 * One JSON entry: a name used as the .psb file's base name, and a base64 image.
 */
namespace IxneTra
{
    public class Thumbnail
    {
        public string name { get; set; }
        public string image64 { get; set; }
        public Thumbnail()
        {

        }
        public Thumbnail( string _name, string _img)
        {
            name = _name;
            image64 = _img;
        }
    }
}
