namespace Bralerio.Shared.Report
{
    #region References
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    #endregion

    /// <summary>
    /// One named value handed to a report.
    /// </summary>
    public class ProcessParameter
    {
        public ProcessParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Ordered, named list of ProcessParameter: items are read by name (an absent name gives
    /// null) or by index.
    /// </summary>
    public class ProcessParameters : IEnumerable
    {
        private readonly List<ProcessParameter> items = new List<ProcessParameter>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Add(ProcessParameter parameter)
        {
            items.Add(parameter);
        }

        public ProcessParameter Item(int index)
        {
            return items[index];
        }

        public ProcessParameter Item(string name)
        {
            return items.Find(item => string.Equals(item.Name, name, System.StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    /// <summary>
    /// A report that builds its data set from the report parameters.
    /// </summary>
    public interface IProcessReportData
    {
        DataSet ProcessReportData(ProcessParameters processParameters);
    }
}
