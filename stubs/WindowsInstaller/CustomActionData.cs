// Stand-in for CustomActionData of Windows Installer's Microsoft.Deployment.WindowsInstaller (DTF): the
// key=value list that an immediate custom action hands to a deferred one. Written as "k1=v1;k2=v2", a ';'
// inside a value doubled, as the real class does. Only the members the installer libraries call.
using System;
using System.Collections.Generic;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>
    /// Parses the list by finding each '=' and reading the value up to a single ';', where a
    /// doubled ';' gives one ';'. For example, "a=x;;y;b=2" yields a = "x;y" and b = "2". A
    /// repeated key throws from Dictionary.Add. ToString writes the pairs back in the same form.
    /// </summary>
    public sealed class CustomActionData
    {
        private readonly Dictionary<string, string> data = new Dictionary<string, string>();

        public CustomActionData()
        {
        }

        public CustomActionData(string keyValueList)
        {
            if (string.IsNullOrEmpty(keyValueList))
            {
                return;
            }
            int i = 0;
            while (i < keyValueList.Length)
            {
                int equals = keyValueList.IndexOf('=', i);
                if (equals < 0)
                {
                    throw new ArgumentOutOfRangeException("keyValueList");
                }
                string key = keyValueList.Substring(i, equals - i);
                var value = new StringBuilder();
                i = equals + 1;
                while (i < keyValueList.Length)
                {
                    if (keyValueList[i] == ';')
                    {
                        if (i + 1 < keyValueList.Length && keyValueList[i + 1] == ';')
                        {
                            value.Append(';');
                            i += 2;
                            continue;
                        }
                        i++;
                        break;
                    }
                    value.Append(keyValueList[i]);
                    i++;
                }
                Add(key, value.ToString());
            }
        }

        /// <summary>
        /// Reading a key that is not there throws KeyNotFoundException.
        /// </summary>
        public string this[string key]
        {
            get { return data[key]; }
            set
            {
                ValidateKey(key);
                data[key] = value;
            }
        }

        public ICollection<string> Keys
        {
            get { return data.Keys; }
        }

        public void Add(string key, string value)
        {
            ValidateKey(key);
            data.Add(key, value);
        }

        public bool ContainsKey(string key)
        {
            return data.ContainsKey(key);
        }

        public bool Remove(string key)
        {
            return data.Remove(key);
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in data)
            {
                if (text.Length > 0)
                {
                    text.Append(';');
                }
                text.Append(pair.Key).Append('=');
                if (pair.Value != null)
                {
                    text.Append(pair.Value.Replace(";", ";;"));
                }
            }
            return text.ToString();
        }

        private static void ValidateKey(string key)
        {
            if (string.IsNullOrEmpty(key) || key.IndexOfAny(new[] { '=', ';' }) >= 0)
            {
                throw new ArgumentOutOfRangeException("key");
            }
        }
    }
}
