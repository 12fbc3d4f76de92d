/*
 * Parses delimited key/value text into an ordered, case-insensitive lookup. Load splits the block
 * into rows and each row into a key and a value, and stores each key trimmed and lower-cased. The
 * lookup methods lower their argument before searching.
 */
using System;
using System.Reflection;
using System.Collections;
using dmsHelper;
using System.Collections.Specialized;

namespace renvevex
{
    [DefaultMember("Item")]
    public class CKeyValueList : IEnumerable
    {
        #region Constants

        private const int KEY_INDEX = 0;
        private const int VALUE_INDEX = 1;
        private const int BLOCK_SIZE = 50;
        #endregion

        private OrderedDictionary moKVList = null;
        public CKeyValueList()
        {
            moKVList = new OrderedDictionary();
        }

        public int Count
        {
            get
            {
                return moKVList.Count;
            }
        }


        public void Load(string psKeyValueBlock, string psRowDelimiter, string psKeyValueDelimiter)
        {
            string[] laKeyValues = null;
            string lsKey = string.Empty;
            string lsValue = string.Empty;

            // With row delimiter ; and pair delimiter =, the text Name=Doc;x;Type=pdf maps name to
            // Doc and type to pdf; the row x has no pair delimiter and is skipped.
            var loRowEnumerator = psKeyValueBlock.Split(new string[] { psRowDelimiter }, System.StringSplitOptions.None).GetEnumerator();
            while (loRowEnumerator.MoveNext())
            {
                laKeyValues = ((string)loRowEnumerator.Current).Split(new string[] { psKeyValueDelimiter }, 2, StringSplitOptions.None);
                if (laKeyValues.Length > 1)
                {
                    // The value is everything after the first delimiter, so a=b=c stores b=c under a
                    // (Base64 values keep their = padding). The value is not trimmed, and a key that
                    // is already present makes Add throw.
                    moKVList.Add(laKeyValues[0].Trim().ToLower(), laKeyValues[1]);
                }
            }
        }


        public bool Exist(int piIndex)
        {
            return piIndex < moKVList.Count;
        }

        public bool Exist(string psKey)
        {
            return moKVList.Contains(psKey.ToLower());
        }


        public string Item(int piIndexKey)
        {
            return moKVList[piIndexKey].ToString();
        }


        public string Item(string psIndexKey)
        {
            return moKVList[psIndexKey.ToLower()].ToString();
        }

        public string GetValue(string psKey, string psDefault = "")
        {
            string lsValue = string.Empty;

            if (!moKVList.Contains(psKey.ToLower()))
            {
                return psDefault;
            }

            lsValue = moKVList[psKey.ToLower()].ToString();
            // A stored empty value is treated like a missing key and yields the default.
            if (string.IsNullOrEmpty(lsValue))
            {
                lsValue = psDefault;
            }
            return lsValue;
        }

        public void SetValue(string psKey, string psValue)
        {
            if (moKVList.Contains(psKey.Trim().ToLower()))
            {
                moKVList[psKey.Trim().ToLower()] = psValue;
            }
            else
            {
                // New keys are trimmed and lower-cased, the same form Load uses.
                moKVList.Add(psKey.Trim().ToLower(), psValue);
            }
        }

        /// <summary>
        /// Adds the pair, or sets the value of its key when the key is already there.
        /// </summary>
        public void Add(CKeyValuePair poKeyValuePair)
        {
            SetValue(poKeyValuePair.Key, poKeyValuePair.Value);
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates DictionaryEntry items holding the stored keys and values.
            return moKVList.GetEnumerator();
        }
    }
}
