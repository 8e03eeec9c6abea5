// Stand-in for Prism.Services.Dialogs' dialog parameters: named values passed to and from dialogs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters
    {
        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : IDialogParameters, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values[key] = value;

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        /// <summary>A missing key gives default(T); a value of another IConvertible type is converted.</summary>
        public T GetValue<T>(string key) => _values.TryGetValue(key, out var value) ? Convert<T>(value) : default(T);

        /// <summary>False when the key is missing or its value cannot be converted to T.</summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            value = default(T);
            if (!_values.TryGetValue(key, out var stored))
            {
                return false;
            }

            try
            {
                value = Convert<T>(stored);
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                return false;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private static T Convert<T>(object value) => value is T t ? t : (T)System.Convert.ChangeType(value, typeof(T));
    }
}
