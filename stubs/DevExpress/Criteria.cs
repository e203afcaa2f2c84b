// Stand-in for DevExpress criteria (DevExpress.Data.Filtering), written from the callers in this
// project: the forms they use ([Prop], [Collection].Count(), ?, true/false, integers, is [not] null,
// =, ==, >=, <=, <, AND, OR), parsed and evaluated against an object's property values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    public abstract class CriteriaOperator
    {
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            return new CriteriaParser(criteria, parameters).Parse();
        }

        internal abstract object Evaluate(object obj);

        internal bool Fit(object obj)
        {
            return true.Equals(Evaluate(obj));
        }
    }

    public class OperandValue : CriteriaOperator
    {
        public OperandValue(object value)
        {
            Value = value;
        }

        public object Value { get; }

        internal override object Evaluate(object obj)
        {
            return Value;
        }
    }

    public class OperandProperty : CriteriaOperator
    {
        public OperandProperty(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        internal override object Evaluate(object obj)
        {
            return obj.GetType().GetProperty(PropertyName).GetValue(obj);
        }
    }

    /// <summary>The number of objects in a collection property.</summary>
    public class AggregateOperand : CriteriaOperator
    {
        readonly OperandProperty collection;

        internal AggregateOperand(OperandProperty collection)
        {
            this.collection = collection;
        }

        internal override object Evaluate(object obj)
        {
            return ((ICollection)collection.Evaluate(obj)).Count;
        }
    }

    public class BinaryOperator : CriteriaOperator
    {
        readonly CriteriaOperator left, right;
        readonly string operatorType;

        public BinaryOperator(string propertyName, object value)
            : this(new OperandProperty(propertyName), new OperandValue(value), "=")
        {
        }

        internal BinaryOperator(CriteriaOperator left, CriteriaOperator right, string operatorType)
        {
            this.left = left;
            this.right = right;
            this.operatorType = operatorType.ToUpperInvariant();
        }

        internal override object Evaluate(object obj)
        {
            object l = left.Evaluate(obj);
            switch (operatorType)
            {
                case "AND":
                    return true.Equals(l) && right.Fit(obj);
                case "OR":
                    return true.Equals(l) || right.Fit(obj);
            }
            object r = right.Evaluate(obj);
            switch (operatorType)
            {
                case ">=":
                    return l != null && r != null && Comparer.Default.Compare(l, r) >= 0;
                case "<=":
                    return l != null && r != null && Comparer.Default.Compare(l, r) <= 0;
                case "<":
                    return l != null && r != null && Comparer.Default.Compare(l, r) < 0;
                default:
                    return Equals(l, r);
            }
        }
    }

    public class NullOperator : CriteriaOperator
    {
        readonly CriteriaOperator operand;
        readonly bool not;

        internal NullOperator(CriteriaOperator operand, bool not)
        {
            this.operand = operand;
            this.not = not;
        }

        internal override object Evaluate(object obj)
        {
            return (operand.Evaluate(obj) == null) != not;
        }
    }

    class CriteriaParser
    {
        static readonly Regex Token = new Regex(@"\[\w+\]|\?|>=|<=|==|=|\w+|\S");
        readonly List<string> tokens;
        readonly Queue<object> parameters;
        int position;

        public CriteriaParser(string criteria, object[] parameters)
        {
            tokens = Token.Matches(criteria).Cast<Match>().Select(m => m.Value).ToList();
            this.parameters = new Queue<object>(parameters);
        }

        public CriteriaOperator Parse()
        {
            CriteriaOperator result = Or();
            if (position < tokens.Count)
            {
                throw new FormatException("Unexpected '" + tokens[position] + "' in criteria.");
            }
            return result;
        }

        CriteriaOperator Or()
        {
            CriteriaOperator result = And();
            while (Accept("OR"))
            {
                result = new BinaryOperator(result, And(), "OR");
            }
            return result;
        }

        CriteriaOperator And()
        {
            CriteriaOperator result = Comparison();
            while (Accept("AND"))
            {
                result = new BinaryOperator(result, Comparison(), "AND");
            }
            return result;
        }

        CriteriaOperator Comparison()
        {
            CriteriaOperator left = Operand();
            if (Accept("is"))
            {
                bool not = Accept("not");
                if (!Accept("null"))
                {
                    throw new FormatException("'is' must be followed by [not] null.");
                }
                return new NullOperator(left, not);
            }
            // Only these comparison forms are read. Tokens such as '>' or '<>', which DevExpress
            // parses, are left unconsumed here and end in the FormatException thrown by Parse.
            foreach (string op in new[] { "=", "==", ">=", "<=", "<" })
            {
                if (Accept(op))
                {
                    return new BinaryOperator(left, Operand(), op);
                }
            }
            return left;
        }

        CriteriaOperator Operand()
        {
            string token = position < tokens.Count ? tokens[position++] : "";
            if (token.StartsWith("["))
            {
                OperandProperty property = new OperandProperty(token.Trim('[', ']'));
                if (!Accept("."))
                {
                    return property;
                }
                // DevExpress also accepts aggregates such as Sum, Max and Exists after a
                // collection. This stub accepts only Count() and throws for anything else.
                if (Accept("Count") && Accept("(") && Accept(")"))
                {
                    return new AggregateOperand(property);
                }
                throw new FormatException("Only Count() may follow a collection in criteria.");
            }
            if (token == "?")
            {
                object parameter = parameters.Dequeue();
                return parameter as CriteriaOperator ?? new OperandValue(parameter);
            }
            if (bool.TryParse(token, out bool value))
            {
                return new OperandValue(value);
            }
            // Only true/false and unsigned integers are read as literals here. Quoted strings and
            // decimal numbers, which DevExpress accepts, end in a FormatException, so a value of
            // any other type has to come in through '?'.
            if (int.TryParse(token, NumberStyles.None, CultureInfo.InvariantCulture, out int number))
            {
                return new OperandValue(number);
            }
            throw new FormatException("Unexpected '" + token + "' in criteria.");
        }

        bool Accept(string token)
        {
            if (position < tokens.Count && string.Equals(tokens[position], token, StringComparison.OrdinalIgnoreCase))
            {
                position++;
                return true;
            }
            return false;
        }
    }
}
