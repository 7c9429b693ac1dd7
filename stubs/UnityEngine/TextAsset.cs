// Stand-in for the Unity engine (UnityEngine.TextAsset): text or bytes of a data file (loaded by Resources.Load or set by the host).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        string content;
        byte[] data;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            content = text ?? "";
        }

        internal static TextAsset FromBytes(string name, byte[] bytes)
        {
            TextAsset t = new TextAsset();
            t.name = name;
            t.data = bytes;
            t.content = null;
            return t;
        }

        public string text
        {
            get
            {
                if (content == null)
                {
                    string s = Encoding.UTF8.GetString(data);
                    if (s.Length > 0 && s[0] == '\uFEFF') s = s.Substring(1);
                    content = s;
                }
                return content;
            }
        }

        public byte[] bytes
        {
            get
            {
                if (data == null) data = Encoding.UTF8.GetBytes(content);
                return data;
            }
        }

        public override string ToString() { return text; }
    }
}
