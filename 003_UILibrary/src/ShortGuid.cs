using System;

namespace UILibrary
{
    /// <summary>
    /// A Guid written as 22 characters of URL-safe base64 ('-' and '_' in place of '+' and '/',
    /// no padding), short enough for layer names, file names and script strings. It converts to
    /// and from its text.
    /// </summary>
    public struct ShortGuid
    {
        private readonly string m_Value;

        public ShortGuid(string value)
        {
            m_Value = value;
        }

        public static ShortGuid NewGuid()
        {
            string encoded = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            return new ShortGuid(encoded.Replace("/", "_").Replace("+", "-").Substring(0, 22));
        }

        public override string ToString()
        {
            return m_Value ?? string.Empty;
        }

        public static implicit operator string(ShortGuid shortGuid)
        {
            return shortGuid.ToString();
        }

        public static implicit operator ShortGuid(string value)
        {
            return new ShortGuid(value);
        }
    }
}
