/*
 * Holds query parameters as an ordered list of name and value pairs, which callers fill with Add
 * and read by position or by name. Clone gives an independent list, so a base set can be extended
 * for each batch, as LoadAllByIds does, without changing the original.
 */
using System.Collections.Generic;
using System.Linq;

namespace PELDEBEX.ServerCluster.Database
{
    public class Parameters
    {
        /// <summary>
        /// An immutable pair; its readonly fields let Clone share entries between lists.
        /// </summary>
        private class ParameterEntry
        {
            public readonly string ParamName;
            public readonly object value;

            public ParameterEntry(string paramName, object paramValue)
            {
                this.ParamName = paramName;
                this.value = paramValue;
            }
        }

        public Parameters()
            : base()
        {
            _paramList = new List<ParameterEntry>();
        }

        /// <summary>
        /// Keeps insertion order and allows duplicate names.
        /// </summary>
        private readonly List<ParameterEntry> _paramList;

        public object this[int index]
        {
            get
            {
                // An index out of range returns null instead of throwing, the same as
                // GetParamValue.
                if (index >= 0 && index < _paramList.Count)
                    return _paramList[index].value;
                return null;
            }
        }

        public object this[string paramName]
        {
            get
            {
                // Returns the value of the first entry whose name matches exactly with
                // case-sensitive ==, or null when none matches.
                return 
                    _paramList
                        .Where(_ => _.ParamName == paramName)
                        .Select(_ => _.value)
                        .FirstOrDefault();
            }
        }

        /// <summary>
        /// LoadAllByIds sizes its batches from this: with 3 base parameters, step = 2098 - 3 = 2095
        /// ids per query.
        /// </summary>
        public int Total
        {
            get { return _paramList.Count; }
        }

        public void Add(string paramName, object paramValue)
        {
            _paramList.Add(new ParameterEntry(paramName, paramValue));
        }

        public void Clear()
        {
            _paramList.Clear();
        }

        public string GetParamName(int index)
        {
            if (index >= 0 && index < _paramList.Count)
                return _paramList[index].ParamName;
            return null;
        }

        public object GetParamValue(int index)
        {
            if (index >= 0 && index < _paramList.Count)
                return _paramList[index].value;
            return null;
        }

        /// <summary>
        /// Copies the entry references into a new list, so adding to the clone leaves this list
        /// unchanged, though both lists share the value objects themselves.
        /// </summary>
        public Parameters Clone()
        {
            Parameters newParams = new Parameters();
            newParams._paramList.AddRange(this._paramList);
            return newParams;
        }
    }
}
