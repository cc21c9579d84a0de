/*
 * Holds text per language with case-insensitive language keys, can narrow itself to one language,
 * and compares by contents rather than by reference.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Renravan.FastSupport.Apps.Model.Backend
{
    public class LocalizedText : Dictionary<string, string>
    {
        public LocalizedText() : base(StringComparer.OrdinalIgnoreCase)
        {
        }

        public LocalizedText(IDictionary<string, string> dictionary) : base(dictionary, StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Returns a new instance with just that language's entry, or a full copy of every entry
        /// when the language is missing.
        /// </summary>
        public LocalizedText Localize(string language)
        {
            if (!ContainsKey(language))
            {
                return new LocalizedText(this);
            }
            var text = new LocalizedText();
            text.Add(language, this[language]);
            return text;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is LocalizedText))
            {
                return false;
            }
            var text = (LocalizedText)obj;
            return Count == text.Count && !this.Except(text).Any();
        }

        public override int GetHashCode()
        {
            // Starts from the count and XORs each key's hash, so neither entry order nor the
            // values change the result.
            return this.Aggregate(Count, (hash, pair) => hash ^ pair.Key.GetHashCode());
        }
    }
}
