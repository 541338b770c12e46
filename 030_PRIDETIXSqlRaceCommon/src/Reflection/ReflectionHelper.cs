/*
 * Walks object graphs by reflection, either listing readable property paths of an object down to a
 * depth or resolving a dotted path such as "Items[2].Name" to a value. GetProperty and
 * GetPropertyGetter resolve a path once to the owning object and its PropertyInfo, so the returned
 * getter rereads only the last property on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIDETIX.SqlRace.Common.Reflection
{
    internal class ReflectionHelper
    {
        public static List<string> GetObjectPropertiesTree(object o, int lvl, int maxLvl, string parent)
        {
            if (o == null) return new List<string>();

            var properties = new List<string>();

            var type = o.GetType();
            var pList = new List<PropertyInfo>();

            // GetProperties already returns inherited public properties, so each base-type pass
            // lists them again, and the name check below keeps each path once in this level's
            // results.
            while (type != typeof(object))
            {
                pList.AddRange(type.GetProperties());
                type = type.BaseType;
            }

            foreach (var p in pList)
            {
                // Indexers are skipped because GetValue would need index arguments for them.
                if (p.CanRead && p.GetIndexParameters().Length == 0)
                {
                    var val = p.GetValue(o, null);
                    var itemName = string.IsNullOrEmpty(parent) ? $"{p.Name}" : $"{parent}.{p.Name}";

                    if (properties.Any(pr => pr == itemName) == false)
                        properties.Add(itemName);

                    // Once lvl reaches maxLvl the name is kept but the value is not expanded, and
                    // a null value yields no children.
                    if (lvl >= maxLvl)
                        continue;

                    if (p.PropertyType.Equals(typeof(DateTime)))
                    {
                        // DateTime values are expanded one level only, with lvl and maxLvl both 1,
                        // so their own properties are listed but not the members of those.
                        properties.AddRange(GetObjectPropertiesTree(val, 1, 1, p.Name));
                    }
                    else
                    {
                        properties.AddRange(GetObjectPropertiesTree(val, lvl + 1, maxLvl, p.Name));
                    }
                }
            }
            return properties;
        }

        public static object GetPropertyValue(object source, string propertyName)
        {
            var obj = source;

            foreach (var part in propertyName.Split('.'))
            {
                if (obj == null)
                {
                    return null;
                }

                if (!part.Contains("["))
                {
                    var type = obj.GetType();
                    var info = type.GetProperty(part);
                    if (info == null)
                    {
                        return null;
                    }

                    obj = info.GetValue(obj, null);

                    continue;
                }

                // For the part "Items[2]", start is 6, realPart is "Items" and the text between
                // the brackets parses to index 2.
                var start = part.IndexOf("[", StringComparison.Ordinal) + 1;
                var realPart = part.Substring(0, start - 1);

                var index = int.Parse(part.Substring(start, part.Length - start - 1));

                var type2 = obj.GetType();
                var info2 = type2.GetProperty(realPart);
                if (info2 == null)
                    return null;

                var val = info2.GetValue(obj, null);
                if (val == null)
                    return null;
                // Arrays are read through Array.GetValue, other collections through IList
                // indexing.
                if (val.GetType().IsArray) //array
                {
                    var objArray = (Array)val;
                    obj = objArray.GetValue(index);
                }
                else //list
                {
                    if (val is IList objList)
                        obj = objList[index];
                }
            }

            return obj;
        }

        public static Func<string> GetPropertyGetter(object source, string propertyPath)
        {
            var properties = propertyPath.Split('.');
            // ToList gives GetProperty a list of its own, because it removes leading segments as
            // it recurses.
            var property = GetProperty(source, properties.ToList());
            // A null Key means a segment was not found or an intermediate value was null, and then
            // the getter returns an empty string.
            if (property.Key == null)
                return () => string.Empty;

            return () => Convert.ToString(property.Value.GetValue(property.Key, null));
        }

        public static KeyValuePair<object, PropertyInfo> GetProperty(object parent, List<string> childPath)
        {
            // A null parent, reached through a null intermediate value, yields a pair with both
            // parts null.
            if (parent == null) return new KeyValuePair<object, PropertyInfo>();

            var property = parent.GetType().GetProperty(childPath[0]);
            if (property == null) return new KeyValuePair<object, PropertyInfo>(null, null);
            if (childPath.Count == 1)
                return new KeyValuePair<object, PropertyInfo>(parent, property);

            childPath.RemoveAt(0);
            // The first segment is consumed and the lookup continues on that property's current
            // value, until the last segment returns with its owner.
            return GetProperty(property.GetValue(parent, null), childPath);
        }
    }
}
