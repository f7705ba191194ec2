namespace Bralerio.Shared
{
    #region References
    using System.Collections;
    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// One named value handed to a key or lookup call.
    /// </summary>
    public class DBParameter
    {
        public DBParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Ordered, named list of DBParameter: items are read by name (an absent name gives null)
    /// or by index.
    /// </summary>
    public class DBParameters : IEnumerable
    {
        private readonly List<DBParameter> items = new List<DBParameter>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(DBParameter parameter)
        {
            items.Add(parameter);
        }

        public DBParameter Item(int index)
        {
            return items[index];
        }

        public DBParameter Item(string name)
        {
            return items.Find(item => string.Equals(item.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
