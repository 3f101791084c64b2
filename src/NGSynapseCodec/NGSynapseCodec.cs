using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace NGSynapseCodec
{
    /// <summary>
    /// Thrown when a cable buffer does not fit the buffer description.
    /// </summary>
    public class BufferDecodingFailedException : Exception
    {
        /// <summary>A failure that message describes.</summary>
        public BufferDecodingFailedException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Packs cable parameter values into a Synapse cable buffer and back. The buffer is text of
    /// "0xHH" bytes separated by spaces: for each parameter its id (2 bytes) then its value, both
    /// high byte first. The meta file says, per buffer version, which parameters a buffer may hold
    /// and their sizes: /synapse-buffer-meta/version[@number]/field (@id, @size in bytes,
    /// @format "hex" for values written as "0xHH" bytes, else decimal).
    /// </summary>
    public class SynapseCodec
    {
        private XmlDocument _Meta = new XmlDocument();

        /// <summary>A codec reading the buffer description from the meta file.</summary>
        public SynapseCodec(string metaFilePath)
        {
            _Meta.XmlResolver = null;
            _Meta.Load(metaFilePath);
        }

        /// <summary>
        /// The buffer description (the meta file's document).
        /// </summary>
        public object MetaObject
        {
            get { return _Meta; }
        }

        /// <summary>
        /// The parameter values a buffer holds, by parameter id.
        /// </summary>
        public Dictionary<int, string> GetCableConfiguration(string buffer, string version)
        {
            Dictionary<int, XmlElement> fields = getFields(version);
            Dictionary<int, string> values = new Dictionary<int, string>();
            List<byte> bytes = new List<byte>();
            foreach (string token in buffer.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                byte value;
                if (!token.StartsWith("0x") || !byte.TryParse(token.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                {
                    throw new BufferDecodingFailedException("Not a buffer byte: " + token);
                }
                bytes.Add(value);
            }
            int position = 0;
            while (position < bytes.Count)
            {
                if (position + 2 > bytes.Count)
                {
                    throw new BufferDecodingFailedException("The buffer ends inside a parameter id.");
                }
                int id = bytes[position] * 256 + bytes[position + 1];
                position += 2;
                XmlElement field;
                if (!fields.TryGetValue(id, out field))
                {
                    throw new BufferDecodingFailedException("Parameter " + id + " is not in buffer version " + version + ".");
                }
                int size = int.Parse(field.GetAttribute("size"));
                if (position + size > bytes.Count)
                {
                    throw new BufferDecodingFailedException("The buffer ends inside parameter " + id + ".");
                }
                List<byte> valueBytes = bytes.GetRange(position, size);
                position += size;
                if (field.GetAttribute("format") == "hex")
                {
                    values[id] = string.Join(" ", valueBytes.Select(b => "0x" + b.ToString("X2")));
                }
                else
                {
                    values[id] = valueBytes.Aggregate(0L, (total, b) => total * 256 + b).ToString(CultureInfo.InvariantCulture);
                }
            }
            return values;
        }

        /// <summary>
        /// The buffer holding the values, in id order; values of parameters the buffer version
        /// does not hold are left out.
        /// </summary>
        public string GetSynapseBuffer(Dictionary<int, string> values, string version)
        {
            Dictionary<int, XmlElement> fields = getFields(version);
            List<byte> bytes = new List<byte>();
            foreach (int id in values.Keys.OrderBy(k => k))
            {
                XmlElement field;
                if (!fields.TryGetValue(id, out field))
                {
                    continue;
                }
                int size = int.Parse(field.GetAttribute("size"));
                string text = values[id].Trim();
                long number = text.StartsWith("0x")
                    ? long.Parse(text.Replace("0x", "").Replace(" ", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                    : long.Parse(text, CultureInfo.InvariantCulture);
                if (number < 0 || number >= (1L << (8 * size)))
                {
                    throw new ArgumentOutOfRangeException("values", "The value of parameter " + id + " does not fit in " + size + " bytes.");
                }
                bytes.Add((byte)(id / 256));
                bytes.Add((byte)(id % 256));
                for (int i = size - 1; i >= 0; i--)
                {
                    bytes.Add((byte)(number >> (8 * i)));
                }
            }
            return string.Join(" ", bytes.Select(b => "0x" + b.ToString("X2")));
        }

        private Dictionary<int, XmlElement> getFields(string version)
        {
            XmlNodeList nodes = _Meta.SelectNodes("/synapse-buffer-meta/version[@number='" + version + "']/field");
            if (nodes.Count == 0)
            {
                throw new BufferDecodingFailedException("No buffer version " + version + ".");
            }
            Dictionary<int, XmlElement> fields = new Dictionary<int, XmlElement>();
            foreach (XmlElement field in nodes)
            {
                fields[int.Parse(field.GetAttribute("id"))] = field;
            }
            return fields;
        }
    }
}
