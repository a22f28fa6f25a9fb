// Stand-in for the native MDF4 library (MDF4Lib): conversions from raw to physical values
// (identity, linear, rational, algebraic formula, tables, status string tables, partial).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace MDF4Lib
{
    /// <summary>
    /// One entry of a conversion table: a key (a value, a range from Min to Max, or a text) and a
    /// result (a value, a text or a conversion).
    /// </summary>
    [Serializable]
    public class TableEntry
    {
        public double Min, Max, Value;
        public string Key, Text;
        /// <summary>
        /// The result conversion as a native IConversion pointer, where the wrapper hands one over.
        /// </summary>
        [NonSerialized] public IntPtr Conversion;
        internal ConversionModel Sub;
    }

    [Serializable]
    public unsafe class ConversionModel
    {
        internal const int Identity = 0, Linear = 1, Rational = 2, Algebraic = 3, Value2ValueInterpolated = 4, Value2Value = 5, ValueRange2Value = 6,
            Value2Text = 7, ValueRange2Text = 8, Text2Value = 9, Text2Text = 10, StatusTable = 11, Polynomial = 12, Exponential = 13, Logarithmic = 14;

        public int Type;
        public string Name, Formula;
        public CommentModel Comment;
        public UnitModel Unit;
        public FileModel File;
        public byte Precision = 0xFF;
        public double[] Parameters;
        public List<TableEntry> Table = new List<TableEntry>();
        public TableEntry Default;
        public bool IsPartial;
        public ConversionModel Main;
        [NonSerialized] private Formula compiled;

        internal bool IsStatusTable => Type == StatusTable;

        internal int StatusTableType => IsStatusTable ? Table.All(e => e.Min == e.Max) ? Value2Text : ValueRange2Text : 0;

        internal static ConversionModel Create(int type, IUnit* unit, string name, IComment* comment, double[] parameters = null, TableEntry[] table = null, TableEntry defaultValue = null)
        {
            var conversion = new ConversionModel { Type = type, Unit = Native.Get<UnitModel>(unit), Name = name, Comment = Native.Get<CommentModel>(comment), Parameters = parameters, Default = defaultValue };
            foreach (TableEntry entry in table ?? new TableEntry[0])
            {
                entry.Sub = Native.Get<ConversionModel>((void*)entry.Conversion);
                entry.Conversion = IntPtr.Zero;
                conversion.Table.Add(entry);
            }
            if (defaultValue != null)
            {
                defaultValue.Sub = Native.Get<ConversionModel>((void*)defaultValue.Conversion);
                defaultValue.Conversion = IntPtr.Zero;
            }
            if (type == Value2ValueInterpolated || type == Value2Value)
            {
                conversion.Table.Sort((a, b) => a.Min.CompareTo(b.Min));
            }
            return conversion;
        }

        internal static ConversionModel CreateAlgebraic<E>(string formula, IUnit* unit, string name, IComment* comment, ref E errorCode) where E : struct
        {
            try
            {
                ConversionModel conversion = Create(Algebraic, unit, name, comment);
                conversion.Formula = formula;
                conversion.compiled = new Formula(formula);
                return conversion;
            }
            catch (FormatException)
            {
                return Native.Fail<ConversionModel, E>(ref errorCode, Err.eInvalidArgument);
            }
        }

        internal static ConversionModel StatusStringTable(int tableType, TableEntry[] table, IConversion* main, string name, IComment* comment)
        {
            ConversionModel conversion = Create(StatusTable, null, name, comment, null, table);
            conversion.Main = Native.Get<ConversionModel>(main);
            return conversion;
        }

        internal static ConversionModel Partial(int tableType, TableEntry[] table, TableEntry defaultValue, string name, IComment* comment)
        {
            ConversionModel conversion = Create(tableType, null, name, comment, null, table, defaultValue);
            conversion.IsPartial = true;
            return conversion;
        }

        /// <summary>
        /// A copy of a table entry for the wrapper, its result conversion as a new native pointer.
        /// </summary>
        internal static TableEntry Export(TableEntry e) => e == null ? null :
            new TableEntry { Min = e.Min, Max = e.Max, Value = e.Value, Key = e.Key, Text = e.Text, Conversion = (IntPtr)Native.New<IConversion>(e.Sub) };

        /// <summary>
        /// The inverse of an identity or linear conversion; null for the others.
        /// </summary>
        internal ConversionModel InverseConversion =>
            Type == Identity ? this : Type == Linear ? new ConversionModel { Type = Linear, Parameters = new[] { -Parameters[0] / Parameters[1], 1 / Parameters[1] } } : null;

        private TableEntry Find(double raw) =>
            Table.FirstOrDefault(e => Type == Value2Text || Type == Value2Value ? e.Min == raw : e.Min <= raw && raw <= e.Max);

        internal double ToDouble(double x)
        {
            double[] p = Parameters;
            switch (Type)
            {
                case Linear:
                    return p[0] + p[1] * x;
                case Rational:
                    return (p[0] * x * x + p[1] * x + p[2]) / (p[3] * x * x + p[4] * x + p[5]);
                case Polynomial:
                    return (p[1] - p[3] * (x - p[4] - p[5])) / (p[2] * (x - p[4] - p[5]) - p[0]);
                case Exponential:
                    return p[3] == 0 ? Math.Log(((x - p[6]) * p[5] - p[2]) / p[0]) / p[1] : Math.Log((p[2] / (x - p[6]) - p[5]) / p[3]) / p[4];
                case Logarithmic:
                    return p[3] == 0 ? Math.Exp(((x - p[6]) * p[5] - p[2]) / p[0]) / p[1] : Math.Exp((p[2] / (x - p[6]) - p[5]) / p[3]) / p[4];
                case Algebraic:
                    return (compiled ?? (compiled = new Formula(Formula))).Evaluate(x);
                case Value2ValueInterpolated:
                    return Interpolate(x);
                case Value2Value:
                    return Table.Count == 0 ? x : Table.OrderBy(e => Math.Abs(e.Min - x)).First().Value;
                case ValueRange2Value:
                    return (Find(x) ?? Default).Value;
                case StatusTable:
                    return Main?.ToDouble(x) ?? x;
            }
            if (IsPartial)
            {
                TableEntry entry = Find(x) ?? Default;
                return entry?.Sub != null ? entry.Sub.ToDouble(x) : entry?.Text == null && entry != null ? entry.Value : x;
            }
            return x;
        }

        private double Interpolate(double x)
        {
            if (Table.Count == 0)
            {
                return x;
            }
            if (x <= Table[0].Min)
            {
                return Table[0].Value;
            }
            for (int i = 1; i < Table.Count; i++)
            {
                if (x <= Table[i].Min)
                {
                    TableEntry a = Table[i - 1], b = Table[i];
                    return a.Value + (b.Value - a.Value) * (x - a.Min) / (b.Min - a.Min);
                }
            }
            return Table[Table.Count - 1].Value;
        }

        /// <summary>
        /// The physical value as text: the table's text where there is one, else the number.
        /// </summary>
        internal string ToText(double x)
        {
            if (Type == Value2Text || Type == ValueRange2Text || IsStatusTable)
            {
                TableEntry entry = Find(x) ?? (IsStatusTable ? null : Default);
                if (entry?.Text != null)
                {
                    return entry.Text;
                }
                if (entry?.Sub != null)
                {
                    return entry.Sub.ToText(x);
                }
                if (IsStatusTable && Main != null)
                {
                    return Main.ToText(x);
                }
                if (!IsPartial)
                {
                    return entry?.Text;
                }
            }
            return ToDouble(x).ToString(CultureInfo.InvariantCulture);
        }

        internal double TextToDouble(string text) =>
            Type == Text2Value ? (Table.FirstOrDefault(e => e.Key == text) ?? Default).Value : double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? ToDouble(value) : double.NaN;

        internal string TextToText(string text) =>
            Type == Text2Text ? Table.FirstOrDefault(e => e.Key == text)?.Text ?? Default?.Text ?? text : Type == Text2Value ? TextToDouble(text).ToString(CultureInfo.InvariantCulture) : text;
    }

    /// <summary>
    /// An algebraic formula in the variable X (or x): numbers, + - * / ^, parentheses and the
    /// functions sin, cos, tan, asin, acos, atan, sinh, cosh, tanh, exp, log, ln, sqrt, abs.
    /// </summary>
    internal class Formula
    {
        private readonly string text;
        private int position;
        private double x;

        public Formula(string text)
        {
            this.text = text ?? "";
            Evaluate(1);
        }

        public double Evaluate(double value)
        {
            x = value;
            position = 0;
            double result = Sum();
            Skip();
            if (position < text.Length)
            {
                throw new FormatException("Unexpected '" + text[position] + "' in formula.");
            }
            return result;
        }

        private void Skip()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        private bool Take(char c)
        {
            Skip();
            if (position < text.Length && text[position] == c)
            {
                position++;
                return true;
            }
            return false;
        }

        private double Sum()
        {
            double value = Product();
            while (true)
            {
                if (Take('+')) value += Product();
                else if (Take('-')) value -= Product();
                else return value;
            }
        }

        private double Product()
        {
            double value = Power();
            while (true)
            {
                if (Take('*')) value *= Power();
                else if (Take('/')) value /= Power();
                else return value;
            }
        }

        private double Power()
        {
            double value = Unary();
            return Take('^') ? Math.Pow(value, Power()) : value;
        }

        private double Unary() => Take('-') ? -Unary() : Take('+') ? Unary() : Primary();

        private double Primary()
        {
            Skip();
            if (Take('('))
            {
                double value = Sum();
                if (!Take(')')) throw new FormatException("Missing ')' in formula.");
                return value;
            }
            int start = position;
            if (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
            {
                while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.' || char.ToLower(text[position]) == 'e'
                    || (text[position] == '-' || text[position] == '+') && char.ToLower(text[position - 1]) == 'e'))
                {
                    position++;
                }
                return double.Parse(text.Substring(start, position - start), CultureInfo.InvariantCulture);
            }
            while (position < text.Length && char.IsLetterOrDigit(text[position]))
            {
                position++;
            }
            string name = text.Substring(start, position - start).ToLowerInvariant();
            if (name == "x")
            {
                return x;
            }
            if (!Take('(')) throw new FormatException("Unknown name '" + name + "' in formula.");
            double argument = Sum();
            if (!Take(')')) throw new FormatException("Missing ')' in formula.");
            switch (name)
            {
                case "sin": return Math.Sin(argument);
                case "cos": return Math.Cos(argument);
                case "tan": return Math.Tan(argument);
                case "asin": return Math.Asin(argument);
                case "acos": return Math.Acos(argument);
                case "atan": return Math.Atan(argument);
                case "sinh": return Math.Sinh(argument);
                case "cosh": return Math.Cosh(argument);
                case "tanh": return Math.Tanh(argument);
                case "exp": return Math.Exp(argument);
                case "log": case "ln": return Math.Log(argument);
                case "sqrt": return Math.Sqrt(argument);
                case "abs": return Math.Abs(argument);
                default: throw new FormatException("Unknown function '" + name + "' in formula.");
            }
        }
    }
}
