/*
 * Converts filter trees to and from a JSON query text. Parse reads one JSON object through a
 * single Newtonsoft reader handed down the recursive parse methods. Each key is either a logical
 * operator ($and, $or, $nor) holding an array of criterion objects, or a property name holding a
 * bare scalar (implicit equality) or a one-key operator object. Several keys in one object are
 * joined with And. ToQuery walks the tree the other way, writing equality as bare scalars and
 * uniquely named And groups as sibling keys, so its output can be fed back to Parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SELNEVO.RTA.Model.Filters;
using Newtonsoft.Json;

namespace SELNEVO.RTA.Model.Index
{
    public static class SessionFilterQuery
    {
        /// <summary>
        /// Parses a filter criterion from its query string (JSON format) representation.
        /// </summary>
        /// <param name="query">Query string (JSON format).</param>
        /// <returns>An equivalent filter criterion.</returns>
        public static FilterCriterion Parse(string query)
        {
            if (query == null)
                throw new ArgumentNullException(nameof(query));

            using (var reader = new JsonTextReader(new StringReader(query)))
            {
                // Leave date-like strings as String tokens; otherwise Newtonsoft would turn them
                // into Date tokens, which ExpectValue rejects.
                reader.DateParseHandling = DateParseHandling.None;
                // Moves onto the first token. For empty input there is none, and
                // ParseFilterCriterion fails on its StartObject check. Reading stops at the
                // top-level closing brace, so tokens after it are not examined.
                reader.Read();

                return ParseFilterCriterion(reader);
            }
        }

        /// <summary>
        /// Generates a query string (JSON format) for this filter.
        /// </summary>
        /// <param name="filter">Filter criterion.</param>
        /// <param name="prettyPrint">Indicates whether to generate human-readable JSON.</param>
        /// <returns>A query string (JSON format).</returns>
        public static string ToQuery(this FilterCriterion filter, bool prettyPrint = false)
        {
            if (filter == null)
                throw new ArgumentNullException(nameof(filter));

            using (var buffer = new StringWriter())
            {
                using (var writer = new JsonTextWriter(buffer)
                {
                    Formatting = prettyPrint ? Formatting.Indented : Formatting.None
                })
                {
                    // The writer is disposed at the end of this inner block, before the buffer is
                    // read, so all of its output has reached the StringWriter.
                    FormatFilterCriterion(filter, writer);
                }

                return buffer.ToString();
            }
        }

        /// <summary>
        /// Expects the reader on a StartObject and leaves it on the matching EndObject, so a caller
        /// iterating an array can call Read to step to the next element. Each key in the object
        /// becomes one criterion.
        /// </summary>
        private static FilterCriterion ParseFilterCriterion(JsonReader reader)
        {
            Expect(JsonToken.StartObject, reader);

            var criteria = new List<FilterCriterion>();

            // Each pass starts on a PropertyName. The branch below consumes that key's whole value
            // and ends on its last token, so the next Read lands on the following key or the
            // closing brace.
            while (reader.Read() && reader.TokenType != JsonToken.EndObject)
            {
                Expect(JsonToken.PropertyName, reader);

                FilterCriterion criterion;
                var @operator = (string)reader.Value;

                // Any key starting with "$" is taken as a logical operator. A property whose name
                // starts with "$" therefore cannot be queried, and an unknown one such as "$xor"
                // throws.
                if (@operator.StartsWith("$"))
                {
                    LogicalOp logicalOperator;
                    switch (@operator)
                    {
                        case "$and":
                            logicalOperator = LogicalOp.And;
                            break;
                        case "$or":
                            logicalOperator = LogicalOp.Or;
                            break;
                        case "$nor":
                            logicalOperator = LogicalOp.Nor;
                            break;
                        default:
                            throw new IOException("Expected logical operator [$and|$or|$nor] but found \"" + @operator +
                                                  "\"  at path " + reader.Path);
                    }

                    var subcriteria = new List<FilterCriterion>();

                    reader.Read();
                    Expect(JsonToken.StartArray, reader);

                    // Each element must itself be a criterion object, and the recursive call
                    // returns with the reader on that object's EndObject. Example:
                    // {"$or":[{"a":1},{"b":2}]} gives Or(a = 1, b = 2).
                    while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                    {
                        subcriteria.Add(ParseFilterCriterion(reader));
                    }
                    // Also covers the loop ending because Read returned false rather than at an
                    // EndArray.
                    Expect(JsonToken.EndArray, reader);

                    // An empty array is reported here with the JSON path, before the LogicalFilter
                    // constructor would throw its own exception.
                    if (subcriteria.Count == 0)
                    {
                        throw new IOException("Expected at least one criterion for logical operator \"" + @operator +
                                              "\" at path " + reader.Path);
                    }
                    
                    criterion = new LogicalFilter(logicalOperator, subcriteria);
                }
                else
                {
                    reader.Read();

                    // A nested object is an operator condition such as {"$gt": 3}. Anything else
                    // must be a scalar and is taken as equality, so {"a": 5} means a EqualTo 5.
                    // Arrays and other non-scalar tokens fail in ExpectValue.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        var condition = ParseFilterCondition(reader);
                        criterion = new PropertyFilter(@operator, condition);
                    }
                    else
                    {
                        ExpectValue(reader);
                        // reader.Value holds the scalar as the reader typed it: integer tokens as
                        // long, floats as double by default, and null for a JSON null.
                        criterion = new PropertyFilter(@operator, new Comparison(ComparisonOp.EqualTo, reader.Value));   
                    }
                }

                criteria.Add(criterion);
            }

            Expect(JsonToken.EndObject, reader);

            // Duplicate keys are kept: {"a":{"$gt":1},"a":{"$lt":5}} yields And of two filters on
            // a. A single key returns its criterion unwrapped, and an empty object is an error.
            switch (criteria.Count)
            {
                case 0:
                    throw new IOException("Expected property but found empty object at path " + reader.Path);
                case 1:
                    return criteria[0];
                default:
                    return new LogicalFilter(LogicalOp.And, criteria.AsReadOnly());
            }
        }

        /// <summary>
        /// Expects the reader on the StartObject of an operator object holding exactly one key, and
        /// leaves it on that object's EndObject. The local functions below share the reader, and
        /// each stops on the last token of its operand, so the single Read after the switch reaches
        /// the closing brace.
        /// </summary>
        private static FilterCondition ParseFilterCondition(JsonReader reader)
        {
            Expect(JsonToken.StartObject, reader);

            reader.Read();
            // An empty object {} fails here, because EndObject is found instead of a key.
            Expect(JsonToken.PropertyName, reader);

            var @operator = (string)reader.Value;

            Func<ComparisonOp, Comparison> ParseComparison = op =>
            {
                reader.Read();
                ExpectValue(reader);

                return new Comparison(op, reader.Value);
            };

            // Text operators take only a JSON string, so {"$contains": 5} is rejected.
            Func<TextMatchOp, TextMatch> ParseTextMatch = op =>
            {
                reader.Read();
                Expect(JsonToken.String, reader);

                return new TextMatch(op, (string)reader.Value);
            };

            Func<AggregateOp, Aggregate> ParseAggregate = op =>
            {
                var values = new List<object>();

                reader.Read();
                Expect(JsonToken.StartArray, reader);
                // Values must be scalars, so a nested array or object inside $in fails in
                // ExpectValue. Unlike FilterCondition.In, a one-element array is kept as an
                // Aggregate, so {"$in":[7]} does not become an equality.
                while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                {
                    ExpectValue(reader);
                    values.Add(reader.Value);
                }
                Expect(JsonToken.EndArray, reader);

                if (values.Count == 0)
                {
                    throw new IOException("Expected at least one value for aggregate operator \"" + @operator +
                                          "\" at path " + reader.Path);
                }

                return new Aggregate(op, values.AsReadOnly());
            };

            // $not wraps another operator object, e.g. {"$not":{"$in":[1,2]}}. Nested $not objects
            // stay nested, unlike FilterCondition.Not, which unwraps them.
            Func<Negation> ParseNegation = () =>
            {
                reader.Read();
                var condition = ParseFilterCondition(reader);
                return new Negation(condition);
            };

            FilterCondition filterCondition;

            switch (@operator)
            {
                case "$eq":
                    filterCondition = ParseComparison(ComparisonOp.EqualTo);
                    break;
                case "$gt":
                    filterCondition = ParseComparison(ComparisonOp.GreaterThan);
                    break;
                case "$gte":
                    filterCondition = ParseComparison(ComparisonOp.GreaterThanOrEqualTo);
                    break;
                case "$lt":
                    filterCondition = ParseComparison(ComparisonOp.LessThan);
                    break;
                case "$lte":
                    filterCondition = ParseComparison(ComparisonOp.LessThanOrEqualTo);
                    break;
                case "$neq":
                    filterCondition = ParseComparison(ComparisonOp.NotEqualTo);
                    break;
                case "$startsWith":
                    filterCondition = ParseTextMatch(TextMatchOp.StartsWith);
                    break;
                case "$endsWith":
                    filterCondition = ParseTextMatch(TextMatchOp.EndsWith);
                    break;
                case "$contains":
                    filterCondition = ParseTextMatch(TextMatchOp.Contains);
                    break;
                case "$in":
                    filterCondition = ParseAggregate(AggregateOp.In);
                    break;
                case "$nin":
                    filterCondition = ParseAggregate(AggregateOp.NotIn);
                    break;
                case "$not":
                    filterCondition = ParseNegation();
                    break;
                default:
                    throw new IOException("Expected comparison operator [$eq|$gt|$gte|$lt|$lte|$neq] or text match operator" +
                                          " [$startsWith|$endsWith|$contains]" +
                                          "  or aggregate operator [$in|$nin]" +
                                          " or negation operator $not but found \"" + @operator + "\" at path " + reader.Path);
            }
            
            // Requiring EndObject here rejects a second operator key, so {"$gt":1,"$lt":5} throws.
            // A range has to be written as two criteria on the same property, for example under
            // $and.
            reader.Read();
            Expect(JsonToken.EndObject, reader);

            return filterCondition;
        }

        /// <summary>
        /// Throws IOException rather than a Newtonsoft exception, carrying the reader's JSON path
        /// so the bad token can be located.
        /// </summary>
        private static void Expect(JsonToken expected, JsonReader reader)
        {
            if (reader.TokenType != expected)
            {
                throw new IOException($"Expected {expected} but found {reader.TokenType} at path {reader.Path}");
            }
        }

        /// <summary>
        /// Checks the token the reader is already on; it does not advance the reader.
        /// </summary>
        private static void ExpectValue(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.String:
                case JsonToken.Boolean:
                case JsonToken.Null:
                case JsonToken.Integer:
                case JsonToken.Float:
                    break;
                default:
                    throw new IOException($"Expected scalar value but found {reader.TokenType} at path {reader.Path}");
            }
        }

        /// <summary>
        /// Writes one criterion as one JSON object, the shape ParseFilterCriterion reads, with
        /// nested criteria recursing through WriteCriteriaArray.
        /// </summary>
        private static void FormatFilterCriterion(FilterCriterion filter, JsonWriter writer)
        {
            Action<PropertyFilter> WritePropertyFilter = pf =>
            {
                writer.WritePropertyName(pf.Property);

                // Equality is written as a bare scalar, the shorthand the parser reads back as
                // EqualTo. Match("a", 1) gives {"a":1}, while GreaterThan(2) on a gives
                // {"a":{"$gt":2}}.
                if (pf.Condition is Comparison comparison && comparison.Operator == ComparisonOp.EqualTo)
                {
                    writer.WriteValue(comparison.Value);
                }
                else
                {
                    FormatFilterCondition(pf.Condition, writer);
                }
            };

            Action<IEnumerable<FilterCriterion>> WriteCriteriaArray = criteria =>
            {
                writer.WriteStartArray();
                foreach (var c in criteria)
                {
                    FormatFilterCriterion(c, writer);
                }
                writer.WriteEndArray();
            };
            
            writer.WriteStartObject();

            switch (filter)
            {
                case PropertyFilter propertyFilter:
                {
                    WritePropertyFilter(propertyFilter);
                    break;
                }
                case LogicalFilter logicalFilter:
                {
                    switch (logicalFilter.Operator)
                    {
                        case LogicalOp.And:
                        {
                            // The set counts distinct names among the direct PropertyFilter
                            // children. It equals the child count only when every child is a
                            // PropertyFilter with a unique name, which is when sibling keys can
                            // express the And without loss. And(a=1, b=2) becomes {"a":1,"b":2},
                            // while And(a>1, a<5) or And(a=1, Or(...)) falls back to
                            // {"$and":[...]}.
                            var props = new HashSet<string>(logicalFilter.Criteria.OfType<PropertyFilter>().Select(pf => pf.Property));
                            if (props.Count == logicalFilter.Criteria.Count)
                            {
                                // A one-child And is written as a plain property key and parses
                                // back as that PropertyFilter alone.
                                foreach (var pf in logicalFilter.Criteria.OfType<PropertyFilter>())
                                {
                                    WritePropertyFilter(pf);
                                }
                            }
                            else
                            {
                                writer.WritePropertyName("$and");
                                WriteCriteriaArray(logicalFilter.Criteria);
                            }
                            break;
                        }
                        case LogicalOp.Or:
                        {
                            // Or and Nor have no shorthand and always use the array form.
                            writer.WritePropertyName("$or");
                            WriteCriteriaArray(logicalFilter.Criteria);
                            break;
                        }
                        case LogicalOp.Nor:
                        {
                            writer.WritePropertyName("$nor");
                            WriteCriteriaArray(logicalFilter.Criteria);
                            break;
                        }
                        default:
                        {
                            throw new IOException($"Cannot serialize logical operator {logicalFilter.Operator}");    
                        }
                    }
                    break;
                }
                default:
                {
                    // Only PropertyFilter and LogicalFilter are handled; FilterCriterion's
                    // internal constructor limits other subclasses to this assembly.
                    throw new InvalidOperationException("Unexpected subclass of FilterCriterion: " + filter.GetType().Name);    
                }
            }
            
            writer.WriteEndObject();
        }

        /// <summary>
        /// Writes the one-key operator object that ParseFilterCondition reads, using the same
        /// operator names. Equality inside a Negation is written out explicitly: Not(EqualTo(3))
        /// gives {"$not":{"$eq":3}}.
        /// </summary>
        private static void FormatFilterCondition(FilterCondition condition, JsonWriter writer)
        {
            writer.WriteStartObject();

            switch (condition)
            {
                case Comparison comparison:
                {
                    switch (comparison.Operator)
                    {
                        case ComparisonOp.EqualTo:
                            writer.WritePropertyName("$eq");
                            break;
                        case ComparisonOp.GreaterThan:
                            writer.WritePropertyName("$gt");
                            break;
                        case ComparisonOp.GreaterThanOrEqualTo:
                            writer.WritePropertyName("$gte");
                            break;
                        case ComparisonOp.LessThan:
                            writer.WritePropertyName("$lt");
                            break;
                        case ComparisonOp.LessThanOrEqualTo:
                            writer.WritePropertyName("$lte");
                            break;
                        case ComparisonOp.NotEqualTo:
                            writer.WritePropertyName("$neq");
                            break;
                        default:
                            throw new IOException($"Cannot serialize comparison operator {comparison.Operator}");
                    }
                    writer.WriteValue(comparison.Value);
                    break;
                }
                case TextMatch textMatch:
                {
                    switch (textMatch.Operator)
                    {
                        case TextMatchOp.StartsWith:
                            writer.WritePropertyName("$startsWith");
                            break;
                        case TextMatchOp.EndsWith:
                            writer.WritePropertyName("$endsWith");
                            break;
                        case TextMatchOp.Contains:
                            writer.WritePropertyName("$contains");
                            break;
                        default:
                            throw new IOException($"Cannot serialize text match operator {textMatch.Operator}");
                    }
                    writer.WriteValue(textMatch.Pattern);
                    break;
                }
                case Aggregate aggregate:
                {
                    switch (aggregate.Operator)
                    {
                        case AggregateOp.In:
                            writer.WritePropertyName("$in");
                            break;
                        case AggregateOp.NotIn:
                            writer.WritePropertyName("$nin");
                            break;
                        default:
                            throw new IOException($"Cannot serialize aggregate operator {aggregate.Operator}");
                    }
                    writer.WriteStartArray();
                    foreach (var value in aggregate.Values)
                    {
                        // Each operand goes through WriteValue(object), so a null operand becomes
                        // JSON null.
                        writer.WriteValue(value);
                    }
                    writer.WriteEndArray();
                    break;
                }
                case Negation negation:
                {
                    writer.WritePropertyName("$not");
                    // The recursive call writes the inner condition as a nested object, so double
                    // negations serialize nested.
                    FormatFilterCondition(negation.Condition, writer);
                    break;
                }
                default:
                {
                    throw new InvalidOperationException("Unexpected subclass of FilterCondition: " + condition.GetType().Name);    
                }
            }

            writer.WriteEndObject();
        }
    }
}
