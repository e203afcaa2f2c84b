// Stand-in for DevExpress XAF's persistent base classes, attributes and validation rules, written
// from the callers in this project. The UI attributes are plain; the two rules are checked on commit.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo;

namespace DevExpress.Persistent.BaseImpl
{
    [NonPersistent]
    public abstract class BaseObject : XPBaseObject
    {
        protected BaseObject(Session session)
            : base(session)
        {
        }

        public Guid Oid { get; } = Guid.NewGuid();
    }

    public class ModelDifference
    {
    }

    public class ModelDifferenceAspect
    {
    }
}

namespace DevExpress.Persistent.Base
{
    public enum SecurityPermissionState
    {
        Allow,
        Deny
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultClassOptionsAttribute : Attribute
    {
    }

    public sealed class ImageNameAttribute : Attribute
    {
        /// <summary>
        /// The image name is ignored in this stub; XAF keeps it and shows that image for the class.
        /// </summary>
        public ImageNameAttribute(string imageName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class NavigationItemAttribute : Attribute
    {
        /// <summary>
        /// The flag is ignored and GroupName stays null; in XAF, false keeps the class out of the
        /// navigation.
        /// </summary>
        public NavigationItemAttribute(bool isNavigationItem)
        {
        }

        public NavigationItemAttribute(string groupName)
        {
            GroupName = groupName;
        }

        public string GroupName { get; set; }
    }

    public sealed class VisibleInDetailViewAttribute : Attribute
    {
        public VisibleInDetailViewAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; }
    }

    public sealed class VisibleInListViewAttribute : Attribute
    {
        public VisibleInListViewAttribute(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; }
    }

    public sealed class VisibleInReportsAttribute : Attribute
    {
        /// <summary>
        /// The flag is ignored here; XAF uses it to show or hide the member in reports.
        /// </summary>
        public VisibleInReportsAttribute(bool visible)
        {
        }
    }

    /// <summary>A lookup filter: a reference may only be set to an object that fits it.</summary>
    public sealed class DataSourceCriteriaAttribute : Attribute
    {
        public DataSourceCriteriaAttribute(string dataSourceCriteria)
        {
            DataSourceCriteria = dataSourceCriteria;
        }

        public string DataSourceCriteria { get; }
    }

    /// <summary>Makes a business object's method an action, offered by its caption.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ActionAttribute : Attribute
    {
        public string Caption { get; set; }
        public string ConfirmationMessage { get; set; }
        public string ImageName { get; set; }
        public bool AutoCommit { get; set; }
    }
}

namespace DevExpress.Persistent.Base.General
{
    public interface ITreeNode
    {
        string Name { get; }
        ITreeNode Parent { get; }
        IBindingList Children { get; }
    }
}

namespace DevExpress.Persistent.Validation
{
    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RuleBaseAttribute : Attribute
    {
        internal abstract bool IsBroken(XPBaseObject target, PropertyInfo property);
    }

    public sealed class RuleRequiredFieldAttribute : RuleBaseAttribute
    {
        internal override bool IsBroken(XPBaseObject target, PropertyInfo property)
        {
            object value = property.GetValue(target);
            return value == null || "".Equals(value)
                || (property.PropertyType.IsValueType && value.Equals(Activator.CreateInstance(property.PropertyType)));
        }
    }

    public sealed class RuleUniqueValueAttribute : RuleBaseAttribute
    {
        internal override bool IsBroken(XPBaseObject target, PropertyInfo property)
        {
            object value = property.GetValue(target);
            return target.Session.Objects.Any(o => o != target && property.DeclaringType.IsInstanceOfType(o)
                && Equals(property.GetValue(o), value));
        }
    }

    public class ValidationException : Exception
    {
        public ValidationException(string message)
            : base(message)
        {
        }

        /// <summary>Checks every rule of the given objects; throws naming object, property and rule of each broken one.</summary>
        internal static void Check(IEnumerable targets)
        {
            var broken = (from XPBaseObject target in targets
                          from property in target.GetType().GetProperties()
                          from rule in property.GetCustomAttributes<RuleBaseAttribute>()
                          where rule.IsBroken(target, property)
                          select target.GetType().Name + " '" + target + "': " + property.Name + " breaks "
                              + rule.GetType().Name.Replace("Attribute", "")).ToList();
            if (broken.Count > 0)
            {
                throw new ValidationException("Data Validation Error:\n" + string.Join("\n", broken));
            }
        }
    }
}
