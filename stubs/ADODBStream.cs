// Stand-in for the COM component ADODB.Stream (Microsoft ActiveX Data Objects), which doesn't exist off
// Windows. Under Mono, Microsoft.VisualBasic.Interaction.CreateObject makes this class by its ProgId.
// Only the members that lorreBex.XmlHttpDownloader calls: the bytes are kept in memory, text goes through
// System.Text.Encoding and files through System.IO.
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ADODB
{
    [ProgId("ADODB.Stream")]
    public class Stream
    {
        MemoryStream m_data;

        /// <summary>1 binary, 2 text: the stand-in keeps bytes either way.</summary>
        public int Type { get; set; }
        public string Charset { get; set; }
        public long Position { get { return m_data.Position; } set { m_data.Position = value; } }

        public void Open()
        {
            m_data = new MemoryStream();
        }

        /// <summary>Buffer is a VARIANT holding a byte array, as in the component.</summary>
        public void Write(object Buffer)
        {
            var bytes = (byte[])Buffer;
            m_data.Write(bytes, 0, bytes.Length);
        }

        /// <summary>The bytes from Position on, decoded by Charset.</summary>
        public string ReadText()
        {
            return new StreamReader(m_data, Encoding.GetEncoding(Charset)).ReadToEnd();
        }

        /// <summary>Options 2 creates or overwrites; 1 refuses a file that exists.</summary>
        public void SaveToFile(string FileName, int Options)
        {
            using (var file = new FileStream(FileName, Options == 2 ? FileMode.Create : FileMode.CreateNew))
                m_data.WriteTo(file);
        }

        public void Close()
        {
            m_data = null;
        }
    }
}
