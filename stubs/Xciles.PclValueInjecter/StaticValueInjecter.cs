// Stand-in for Xciles.PclValueInjecter (no registry serves it, and the served Mapster builds no
// longer target netstandard2.0): copies the values of the source's readable properties onto the
// target's writable properties of the same name and type. A target that is already being filled
// is not filled again, so a setter that injects into its own object ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Xciles.PclValueInjecter
{
    public static class StaticValueInjecter
    {
        [ThreadStatic]
        private static HashSet<object> _Filling;

        public static object InjectFrom(object target, object source)
        {
            _Filling = _Filling ?? new HashSet<object>();
            if (target == null || source == null || !_Filling.Add(target))
                return target;
            try
            {
                foreach (var from in Properties(source.GetType()).Where(p => p.CanRead))
                {
                    var to = Properties(target.GetType()).FirstOrDefault(p => p.Name == from.Name && p.CanWrite
                        && p.PropertyType.IsAssignableFrom(from.PropertyType));
                    to?.SetValue(target, from.GetValue(source));
                }
                return target;
            }
            finally
            {
                _Filling.Remove(target);
            }
        }

        /// <summary>
        /// Public instance properties, a hiding property before the one it hides.
        /// </summary>
        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            for (; type != null; type = type.BaseType)
                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    if (property.GetIndexParameters().Length == 0)
                        yield return property;
        }
    }
}
