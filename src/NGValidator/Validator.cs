using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace NGValidator
{
    /// <summary>
    /// Marks a saved file with a hash of its own content, and checks that mark later: a file whose
    /// content was changed after it was saved no longer matches. The mark is a trailing XML comment,
    /// so an XML file stays well-formed.
    /// </summary>
    public static class Validator
    {
        private const string HashStart = "<!--self-hash:";
        private const string HashEnd = "-->";

        /// <summary>
        /// Appends the hash of the file's content, replacing a mark the file already had. Returns
        /// false when the file cannot be read or written.
        /// </summary>
        public static bool AddSelfHash(string filePath)
        {
            try
            {
                byte[] content = GetContent(File.ReadAllBytes(filePath));
                byte[] mark = Encoding.ASCII.GetBytes(Environment.NewLine + HashStart + ComputeHash(content) + HashEnd);
                using (FileStream stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    stream.Write(content, 0, content.Length);
                    stream.Write(mark, 0, mark.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// True when the file ends with a mark that matches the content before it.
        /// </summary>
        public static bool CheckValidity(string filePath)
        {
            try
            {
                byte[] data = File.ReadAllBytes(filePath);
                byte[] content = GetContent(data);
                if (content.Length == data.Length)
                {
                    return false;
                }
                string mark = Encoding.ASCII.GetString(data, content.Length, data.Length - content.Length).Trim();
                return mark == HashStart + ComputeHash(content) + HashEnd;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The file's bytes without its trailing mark and the one line break written before it.
        /// </summary>
        private static byte[] GetContent(byte[] data)
        {
            int markLength = HashStart.Length + 64 + HashEnd.Length;
            int start = data.Length - markLength;
            if (start < 0 || Encoding.ASCII.GetString(data, start, HashStart.Length) != HashStart)
            {
                return data;
            }
            if (start > 0 && data[start - 1] == '\n')
            {
                start--;
            }
            if (start > 0 && data[start - 1] == '\r')
            {
                start--;
            }
            byte[] content = new byte[start];
            Array.Copy(data, content, start);
            return content;
        }

        private static string ComputeHash(byte[] content)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return BitConverter.ToString(sha.ComputeHash(content)).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
