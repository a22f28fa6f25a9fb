// Stand-in for TestStand's API (NationalInstruments.TestStand.Interop.API): sequence contexts,
// steps and their properties, as interfaces with one plain in-memory implementation. Properties
// form a tree of named nodes looked up by dotted path without regard to case.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace NationalInstruments.TestStand.Interop.API
{
    /// <summary>
    /// Models TestStand properties as a tree of PropertyObjectNode values found by dotted,
    /// case-insensitive paths. A step is such a node named Step, and a sequence context adds that
    /// same node as its child, so a write made through either one is seen by both.
    /// </summary>
    public interface PropertyObject
    {
        string Name { get; }
        double GetValNumber(string lookupString, int options);
        string GetValString(string lookupString, int options);
        bool GetValBoolean(string lookupString, int options);
        object GetValVariant(string lookupString, int options);
        void SetValNumber(string lookupString, int options, double newValue);
        void SetValString(string lookupString, int options, string newValue);
        void SetValBoolean(string lookupString, int options, bool newValue);
        bool Exists(string lookupString, int options);
        PropertyObject EvaluateEx(string exprString, int evalOptions);
        int GetNumSubProperties(string lookupString);
        PropertyObject GetNthSubProperty(string lookupString, int index, int options);
    }

    public interface Sequence
    {
        string Name { get; }
    }

    public interface StepType
    {
        string Name { get; }
    }

    public interface Step
    {
        string Name { get; }
        string UniqueStepId { get; }
        Sequence Sequence { get; }
        StepType StepType { get; }
        string ResultStatus { get; set; }
        string GetRunModeEx(object editArgsParam);
        PropertyObject AsPropertyObject();
    }

    public interface Thread
    {
        void PostUIMessageEx(UIMessageCodes eventCode, double numericDataParam, string stringDataParam, object activeXDataParam, bool synchronous);
    }

    public interface SequenceContext
    {
        Step Step { get; }
        Thread Thread { get; }
        PropertyObject AsPropertyObject();
    }

    /// <summary>
    /// The lookup options the stand-in knows: a missing property throws unless InsertIfMissing
    /// creates it with its type's default; CoerceToNumber reads a text as a number.
    /// </summary>
    public static class PropertyOptions
    {
        public const int NoOptions = 0, InsertIfMissing = 1, CoerceToNumber = 16;
    }

    /// <summary>
    /// A property: a value (number, text, boolean or nothing) and named sub-properties.
    /// </summary>
    public class PropertyObjectNode : PropertyObject
    {
        private readonly List<PropertyObjectNode> children = new List<PropertyObjectNode>();

        public PropertyObjectNode(string name = "", object value = null)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; set; }

        private PropertyObjectNode Find(string lookupString, int options, object defaultValue)
        {
            PropertyObjectNode node = this;
            foreach (string part in (lookupString ?? "").Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                PropertyObjectNode child = node.children.Find(c => string.Equals(c.Name, part, StringComparison.OrdinalIgnoreCase));
                if (child == null)
                {
                    if ((options & PropertyOptions.InsertIfMissing) == 0)
                    {
                        throw new COMException("Unknown variable or property name '" + lookupString + "'.");
                    }
                    node.children.Add(child = new PropertyObjectNode(part));
                }
                node = child;
            }
            if (node.Value == null && node.children.Count == 0 && (options & PropertyOptions.InsertIfMissing) != 0)
            {
                node.Value = defaultValue;
            }
            return node;
        }

        /// <summary>
        /// Adds or replaces a sub-property; how a sequence builds its data.
        /// </summary>
        public PropertyObjectNode Set(string lookupString, object value)
        {
            PropertyObjectNode node = Find(lookupString, PropertyOptions.InsertIfMissing, null);
            node.Value = value;
            return node;
        }

        public PropertyObjectNode Add(PropertyObjectNode child)
        {
            children.RemoveAll(c => string.Equals(c.Name, child.Name, StringComparison.OrdinalIgnoreCase));
            children.Add(child);
            return child;
        }

        public double GetValNumber(string lookupString, int options)
        {
            object value = Find(lookupString, options, 0.0).Value;
            if (value is string text && (options & PropertyOptions.CoerceToNumber) != 0)
            {
                return double.Parse(text, CultureInfo.InvariantCulture);
            }
            return value is bool flag ? (flag ? 1 : 0) : Convert.ToDouble(value ?? throw new COMException("'" + lookupString + "' is not a number."));
        }

        public string GetValString(string lookupString, int options) => Find(lookupString, options, "").Value as string ?? throw new COMException("'" + lookupString + "' is not a string.");

        public bool GetValBoolean(string lookupString, int options) => Find(lookupString, options, false).Value is bool value ? value : throw new COMException("'" + lookupString + "' is not a Boolean.");

        public object GetValVariant(string lookupString, int options) => Find(lookupString, options, null).Value;

        public void SetValNumber(string lookupString, int options, double newValue) => Find(lookupString, options, 0.0).Value = newValue;

        public void SetValString(string lookupString, int options, string newValue) => Find(lookupString, options, "").Value = newValue;

        public void SetValBoolean(string lookupString, int options, bool newValue) => Find(lookupString, options, false).Value = newValue;

        public bool Exists(string lookupString, int options)
        {
            try
            {
                Find(lookupString, 0, null);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Evaluates a literal (number, "text", True or False) or a property path.
        /// </summary>
        public PropertyObject EvaluateEx(string exprString, int evalOptions)
        {
            // Only quoted text, numbers, True/False and a bare property path are recognized here,
            // whereas TestStand's EvaluateEx parses full expressions with operators and functions.
            // Anything else falls through to Find and throws as an unknown name.
            string expression = (exprString ?? "").Trim();
            if (expression.Length >= 2 && expression.StartsWith("\"") && expression.EndsWith("\""))
            {
                return new PropertyObjectNode("", expression.Substring(1, expression.Length - 2));
            }
            if (double.TryParse(expression, NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
            {
                return new PropertyObjectNode("", number);
            }
            if (string.Equals(expression, "True", StringComparison.OrdinalIgnoreCase) || string.Equals(expression, "False", StringComparison.OrdinalIgnoreCase))
            {
                return new PropertyObjectNode("", string.Equals(expression, "True", StringComparison.OrdinalIgnoreCase));
            }
            return Find(expression, 0, null);
        }

        public int GetNumSubProperties(string lookupString) => Find(lookupString, 0, null).children.Count;

        public PropertyObject GetNthSubProperty(string lookupString, int index, int options) => Find(lookupString, 0, null).children[index];
    }

    public class SequenceNode : Sequence, StepType
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A step: its properties are its own sub-properties (Result.Status is ResultStatus).
    /// </summary>
    public class StepNode : PropertyObjectNode, Step
    {
        public StepNode(string name, string stepTypeName, string sequenceName) : base("Step")
        {
            Set("Name", name);
            Sequence = new SequenceNode { Name = sequenceName };
            StepType = new SequenceNode { Name = stepTypeName };
            UniqueStepId = "ID#:" + Guid.NewGuid().ToString("N");
            ResultStatus = "";
        }

        string Step.Name => GetValString("Name", 0);
        public string UniqueStepId { get; }
        public Sequence Sequence { get; }
        public StepType StepType { get; }

        public string ResultStatus
        {
            get => GetValString("Result.Status", 0);
            set => Set("Result.Status", value);
        }

        public string RunMode { get; set; } = "Normal";

        public string GetRunModeEx(object editArgsParam) => RunMode;

        public PropertyObject AsPropertyObject() => this;
    }

    /// <summary>
    /// Keeps what was posted to the user interface.
    /// </summary>
    public class ThreadNode : Thread
    {
        public readonly List<Tuple<UIMessageCodes, double, string, object>> Posted = new List<Tuple<UIMessageCodes, double, string, object>>();

        public void PostUIMessageEx(UIMessageCodes eventCode, double numericDataParam, string stringDataParam, object activeXDataParam, bool synchronous)
        {
            // The message is only recorded here and synchronous is ignored, whereas TestStand
            // delivers it to the user interface and, when synchronous is true, waits for it to be
            // handled.
            Posted.Add(Tuple.Create(eventCode, numericDataParam, stringDataParam, activeXDataParam));
        }
    }

    /// <summary>
    /// A sequence context: its Step property is the step itself, so Step.X in the context and X
    /// in the step are the same data.
    /// </summary>
    public class SequenceContextNode : PropertyObjectNode, SequenceContext
    {
        public SequenceContextNode(StepNode step, ThreadNode thread = null)
        {
            Step = step;
            Thread = thread ?? new ThreadNode();
            Add(step);
        }

        public Step Step { get; }
        public Thread Thread { get; }

        public PropertyObject AsPropertyObject() => this;
    }
}
