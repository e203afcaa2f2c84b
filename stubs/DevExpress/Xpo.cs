// Stand-in for DevExpress XPO (persistence), written from the callers in this project: one
// in-memory session holds every object, associations are kept both ways by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.DB;

namespace DevExpress.Xpo
{
    /// <summary>The data store here: every object created with the session, in memory.</summary>
    public class Session
    {
        internal readonly List<object> Objects = new List<object>();
        internal readonly List<XPBaseObject> Changed = new List<XPBaseObject>();

        internal void MarkChanged(XPBaseObject obj)
        {
            if (!Changed.Contains(obj))
            {
                Changed.Add(obj);
            }
        }
    }

    public class XPBaseObject
    {
        readonly Dictionary<string, IList> collections = new Dictionary<string, IList>();

        public XPBaseObject(Session session)
        {
            Session = session;
            session.Objects.Add(this);
            session.MarkChanged(this);
            AfterConstruction();
        }

        public Session Session { get; }

        /// <summary>The values at the last commit of the properties changed since, by name; null while the object is new.</summary>
        internal Dictionary<string, object> SavedValues { get; set; }

        protected bool IsSaving { get; private set; }

        public virtual void AfterConstruction()
        {
        }

        protected virtual void OnSaving()
        {
        }

        internal void Save()
        {
            IsSaving = true;
            try
            {
                OnSaving();
            }
            finally
            {
                IsSaving = false;
            }
        }

        /// <summary>Sets the field, marks the object changed and keeps an association's collections in step.</summary>
        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(propertyValueHolder, newValue))
            {
                return false;
            }
            object oldValue = propertyValueHolder;
            if (SavedValues != null && !SavedValues.ContainsKey(propertyName))
            {
                SavedValues[propertyName] = oldValue;
            }
            propertyValueHolder = newValue;
            // Unlike XPO, whose SetPropertyValue also raises a property-changed notification
            // through OnChanged, this stub only records the object as changed and raises no
            // notification, so bindings or handlers that listen for PropertyChanged see nothing
            // when a value is set here.
            Session.MarkChanged(this);
            string association = AssociationAttribute.Of(GetType().GetProperty(propertyName));
            if (association != null)
            {
                (oldValue as XPBaseObject)?.CollectionOf(association)?.Remove(this);
                (newValue as XPBaseObject)?.CollectionOf(association)?.Add(this);
            }
            return true;
        }

        /// <summary>
        /// The collection end of an association: the objects whose reference end points here; a
        /// collection with no reference end is a plain list.
        /// </summary>
        protected XPCollection<T> GetCollection<T>(string propertyName) where T : class
        {
            if (!collections.TryGetValue(propertyName, out IList collection))
            {
                string association = AssociationAttribute.Of(GetType().GetProperty(propertyName));
                PropertyInfo reference = typeof(T).GetProperties().FirstOrDefault(p =>
                    !typeof(IList).IsAssignableFrom(p.PropertyType) && association != null && AssociationAttribute.Of(p) == association);
                List<T> items = reference == null ? new List<T>()
                    : Session.Objects.OfType<T>().Where(o => reference.GetValue(o) == this).ToList();
                collection = new XPCollection<T>(items, reference == null ? (Action<T>)null : o => reference.SetValue(o, this));
                collections[propertyName] = collection;
            }
            return (XPCollection<T>)collection;
        }

        /// <summary>A new object leaves the session and its associations; a saved one gets its saved values back.</summary>
        internal void Discard()
        {
            if (SavedValues == null)
            {
                Session.Objects.Remove(this);
                foreach (PropertyInfo reference in GetType().GetProperties().Where(p =>
                    AssociationAttribute.Of(p) != null && !typeof(IList).IsAssignableFrom(p.PropertyType)))
                {
                    (reference.GetValue(this) as XPBaseObject)?.CollectionOf(AssociationAttribute.Of(reference))?.Remove(this);
                }
                return;
            }
            foreach (KeyValuePair<string, object> saved in SavedValues.ToList())
            {
                GetType().GetProperty(saved.Key).SetValue(this, saved.Value);
            }
            SavedValues.Clear();
        }

        /// <summary>
        /// The object's default property text, as the views show it; with no default property, its
        /// first string property's.
        /// </summary>
        public override string ToString()
        {
            string name = GetType().GetCustomAttribute<DefaultPropertyAttribute>()?.Name
                ?? GetType().GetCustomAttribute<ExpressApp.DC.XafDefaultPropertyAttribute>()?.Name
                ?? GetType().GetProperties().FirstOrDefault(p => p.PropertyType == typeof(string))?.Name;
            return name == null ? base.ToString() : Convert.ToString(GetType().GetProperty(name).GetValue(this), CultureInfo.InvariantCulture);
        }

        IList CollectionOf(string association)
        {
            PropertyInfo property = GetType().GetProperties().FirstOrDefault(p =>
                typeof(IList).IsAssignableFrom(p.PropertyType) && AssociationAttribute.Of(p) == association);
            return property == null ? null : (IList)property.GetValue(this);
        }
    }

    public class XPCollection<T> : BindingList<T> where T : class
    {
        readonly Action<T> added;

        public XPCollection(Session session)
            : this(session, null)
        {
        }

        public XPCollection(Session session, CriteriaOperator criteria)
            : this(session.Objects.OfType<T>().Where(o => criteria == null || criteria.Fit(o)).ToList(), null)
        {
        }

        internal XPCollection(List<T> items, Action<T> added)
            : base(items)
        {
            this.added = added;
            Sorting = new SortingCollection(Sort);
        }

        public SortingCollection Sorting { get; }

        protected override void InsertItem(int index, T item)
        {
            if (Contains(item))
            {
                return;
            }
            base.InsertItem(index, item);
            added?.Invoke(item);
        }

        void Sort()
        {
            List<T> items = (List<T>)Items;
            IOrderedEnumerable<T> sorted = items.OrderBy(item => 0);
            foreach (SortProperty sort in Sorting)
            {
                PropertyInfo property = typeof(T).GetProperty(sort.PropertyName);
                sorted = sort.Direction == SortingDirection.Ascending
                    ? sorted.ThenBy(item => property.GetValue(item))
                    : sorted.ThenByDescending(item => property.GetValue(item));
            }
            List<T> result = sorted.ToList();
            items.Clear();
            items.AddRange(result);
            ResetBindings();
        }
    }

    public class SortingCollection : Collection<SortProperty>
    {
        readonly Action changed;

        internal SortingCollection(Action changed)
        {
            this.changed = changed;
        }

        protected override void InsertItem(int index, SortProperty item)
        {
            base.InsertItem(index, item);
            changed();
        }
    }

    public class SortProperty
    {
        public SortProperty(string propertyName, SortingDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; }
        public SortingDirection Direction { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AssociationAttribute : Attribute
    {
        public AssociationAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        internal static string Of(PropertyInfo property)
        {
            return property?.GetCustomAttribute<AssociationAttribute>()?.Name;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class NonPersistentAttribute : Attribute
    {
    }
}

namespace DevExpress.Xpo.DB
{
    public enum SortingDirection
    {
        Ascending,
        Descending
    }
}
