// Stand-in for the Crystal Reports engine (CrystalDecisions.CrystalReports.Engine): only what the callers use.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    /// <summary>A report file; the stand-in keeps its name and tables, takes parameters and renders nothing.</summary>
    public class ReportDocument
    {
        public DataDefinition DataDefinition { get; } = new DataDefinition();
        public Database Database { get; } = new Database();
        public string FileName { get; private set; }

        public void Load(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("Report file not found.", filename);
            FileName = filename;
        }

        /// <summary>
        /// Prints nothing in this stub, unlike Crystal Reports, which sends the loaded report to
        /// the printer.
        /// </summary>
        public void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN)
        {
        }
    }

    public class DataDefinition
    {
        public ParameterFieldDefinitions ParameterFields { get; } = new ParameterFieldDefinitions();
    }

    public class ParameterFieldDefinitions
    {
        private readonly Dictionary<string, ParameterFieldDefinition> fields = new Dictionary<string, ParameterFieldDefinition>();

        public ParameterFieldDefinition this[string fieldName]
        {
            get
            {
                if (!fields.TryGetValue(fieldName, out ParameterFieldDefinition field))
                    fields[fieldName] = field = new ParameterFieldDefinition();
                return field;
            }
        }
    }

    public class ParameterFieldDefinition
    {
        /// <summary>
        /// Ignores the values in this stub, while Crystal Reports applies them to the report's
        /// parameter.
        /// </summary>
        public void ApplyCurrentValues(ParameterValues currentValues)
        {
        }
    }

    public class Database
    {
        public Tables Tables { get; } = new Tables();
    }

    public class Tables : IEnumerable
    {
        private readonly List<Table> tables = new List<Table>();

        /// <summary>
        /// Always enumerates an empty list here, so a loop over a report's tables runs zero times.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return tables.GetEnumerator();
        }
    }

    public class Table
    {
        public TableLogOnInfo LogOnInfo { get; private set; } = new TableLogOnInfo();

        public void ApplyLogOnInfo(TableLogOnInfo logonInfo)
        {
            LogOnInfo = logonInfo;
        }
    }
}
