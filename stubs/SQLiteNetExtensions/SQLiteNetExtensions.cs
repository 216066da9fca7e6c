// Stand-in for the SQLiteNetExtensions library (not served here): the attributes and the three
// extension methods that TalnoVo.Smart.Core calls. Relationships are one level of OneToOne
// children whose foreign key sits on the owner.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1 << 1,
        CascadeInsert = 1 << 2,
        CascadeDelete = 1 << 3,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }

    /// <summary>Marks a key column; it is indexed.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
        }
    }

    /// <summary>A child object whose id is kept in the owner's property named ForeignKey.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class OneToOneAttribute : IgnoreAttribute
    {
        public OneToOneAttribute(string foreignKey = null)
        {
            ForeignKey = foreignKey;
        }

        public string ForeignKey { get; }

        public CascadeOperation CascadeOperations { get; set; }
    }
}

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null) where T : new()
        {
            var query = conn.Table<T>();
            var result = (filter == null ? query : query.Where(filter)).ToList();
            foreach (var element in result)
            {
                conn.GetChildren(element);
            }

            return result;
        }

        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element);
            return element;
        }

        /// <summary>Fills each OneToOne child from its table by the owner's key value.</summary>
        private static void GetChildren(this SQLiteConnection conn, object element)
        {
            foreach (var (property, foreignKey, _) in Relationships(element.GetType()))
            {
                var key = foreignKey.GetValue(element);
                var child = key == null ? null : conn.Find(key, conn.GetMapping(property.PropertyType));
                property.SetValue(element, child);
            }
        }

        internal static IEnumerable<(PropertyInfo Property, PropertyInfo ForeignKey, OneToOneAttribute Attribute)> Relationships(Type type)
        {
            foreach (var property in type.GetRuntimeProperties())
            {
                var attribute = property.GetCustomAttribute<OneToOneAttribute>(true);
                if (attribute != null)
                {
                    yield return (property, type.GetRuntimeProperty(attribute.ForeignKey), attribute);
                }
            }
        }
    }

    public static class WriteOperations
    {
        /// <summary>
        /// Writes the row of the element's runtime type, after copying each child's id into its
        /// foreign key; CascadeInsert children are written too.
        /// </summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element)
        {
            foreach (var (property, foreignKey, attribute) in ReadOperations.Relationships(element.GetType()))
            {
                var child = property.GetValue(element);
                var childMapping = conn.GetMapping(property.PropertyType);
                foreignKey.SetValue(element, child == null ? 0 : childMapping.PK.GetValue(child));
                if (child != null && attribute.CascadeOperations.HasFlag(CascadeOperation.CascadeInsert))
                {
                    conn.InsertOrReplace(child, child.GetType());
                }
            }

            conn.InsertOrReplace(element, element.GetType());
        }
    }
}
