// Stand-in for DevExpress XAF (object space, modules, views, controllers, actions), written from the
// callers in this project: a plain host that lets the module's code run.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp
{
    public interface IObjectSpace
    {
        event EventHandler Reloaded;
        T CreateObject<T>();
        T FindObject<T>(CriteriaOperator criteria);
        void CommitChanges();
    }

    public enum MasterDetailMode
    {
        ListViewOnly,
        ListViewAndDetailView
    }

    public abstract class ModuleBase
    {
        public virtual IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB)
        {
            return new ModuleUpdater[0];
        }
    }

    public abstract class View
    {
        protected View(IObjectSpace objectSpace, Type objectType)
        {
            ObjectSpace = objectSpace;
            ObjectTypeInfo = new TypeInfo(objectType);
        }

        public IObjectSpace ObjectSpace { get; }
        public ITypeInfo ObjectTypeInfo { get; }
    }

    public class DetailView : View
    {
        public DetailView(IObjectSpace objectSpace, object currentObject)
            : base(objectSpace, currentObject.GetType())
        {
            CurrentObject = currentObject;
        }

        public object CurrentObject { get; }
    }

    public class ListView : View
    {
        public ListView(CollectionSource collectionSource)
            : base(collectionSource.ObjectSpace, collectionSource.ObjectType)
        {
            CollectionSource = collectionSource;
        }

        public CollectionSource CollectionSource { get; }
    }

    public class CollectionSource
    {
        public CollectionSource(XPObjectSpace objectSpace, Type objectType)
        {
            ObjectSpace = objectSpace;
            ObjectType = objectType;
        }

        public XPObjectSpace ObjectSpace { get; }
        public Type ObjectType { get; }
        public Dictionary<string, CriteriaOperator> Criteria { get; } = new Dictionary<string, CriteriaOperator>();

        /// <summary>The objects of the type that fit every criterion.</summary>
        public IList List
        {
            get { return ObjectSpace.Session.Objects.Where(o => ObjectType.IsInstanceOfType(o) && Criteria.Values.All(c => c.Fit(o))).ToList(); }
        }
    }

    public class ViewController : Component
    {
        public View View { get; private set; }
        public IObjectSpace ObjectSpace => View?.ObjectSpace;
        public List<ActionBase> Actions { get; } = new List<ActionBase>();
        public Type TargetObjectType { get; set; }

        protected virtual void OnActivated()
        {
        }

        protected virtual void OnViewControlsCreated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        /// <summary>Activates the controller on the view unless its TargetObjectType does not fit.</summary>
        internal bool Activate(View view)
        {
            // Only TargetObjectType decides activation here; XAF's ViewController also weighs
            // TargetViewType, TargetViewNesting, TargetViewId and its Active list before it
            // activates.
            if (TargetObjectType != null && !TargetObjectType.IsAssignableFrom(view.ObjectTypeInfo.Type))
            {
                return false;
            }
            View = view;
            OnActivated();
            // OnViewControlsCreated runs straight after OnActivated, with no controls built; in
            // XAF it runs only once the view's controls have been created.
            OnViewControlsCreated();
            return true;
        }

        internal void Deactivate()
        {
            OnDeactivated();
            View = null;
        }
    }
}

namespace DevExpress.ExpressApp.Xpo
{
    /// <summary>The object space over one session; commit validates, then saves.</summary>
    public class XPObjectSpace : IObjectSpace
    {
        public XPObjectSpace(Session session)
        {
            Session = session;
        }

        public Session Session { get; }

        /// <summary>
        /// Nothing in this stub raises Reloaded; XAF raises it after the object space reloads its
        /// objects, as on Refresh.
        /// </summary>
        public event EventHandler Reloaded;

        public object CreateObject(Type type)
        {
            return Activator.CreateInstance(type, Session);
        }

        public T CreateObject<T>()
        {
            return (T)CreateObject(typeof(T));
        }

        public T FindObject<T>(CriteriaOperator criteria)
        {
            return Session.Objects.OfType<T>().FirstOrDefault(o => criteria.Fit(o));
        }

        /// <summary>
        /// Checks the rules of the changed objects (a broken one saves nothing), then calls
        /// OnSaving on each changed object, those changed while saving included.
        /// </summary>
        public void CommitChanges()
        {
            ValidationException.Check(Session.Changed);
            List<XPBaseObject> saved = new List<XPBaseObject>();
            XPBaseObject next;
            while ((next = Session.Changed.FirstOrDefault(o => !saved.Contains(o))) != null)
            {
                saved.Add(next);
                next.Save();
            }
            foreach (XPBaseObject obj in saved)
            {
                obj.SavedValues = new Dictionary<string, object>();
            }
            Session.Changed.Clear();
        }

        public bool IsModified => Session.Changed.Count > 0;

        /// <summary>Discards the changes since the last commit.</summary>
        public void Rollback()
        {
            foreach (XPBaseObject obj in Session.Changed.ToList())
            {
                obj.Discard();
            }
            Session.Changed.Clear();
        }
    }
}

namespace DevExpress.ExpressApp.Updating
{
    public abstract class ModuleUpdater
    {
        /// <summary>
        /// The version argument is dropped: this stub has no CurrentDBVersion property, which XAF's
        /// ModuleUpdater exposes to updaters.
        /// </summary>
        protected ModuleUpdater(IObjectSpace objectSpace, Version currentDBVersion)
        {
            ObjectSpace = objectSpace;
        }

        protected IObjectSpace ObjectSpace { get; }

        public virtual void UpdateDatabaseBeforeUpdateSchema()
        {
        }

        public virtual void UpdateDatabaseAfterUpdateSchema()
        {
        }
    }
}

namespace DevExpress.ExpressApp.Actions
{
    public abstract class ActionBase
    {
        public string Caption { get; set; }
        public string Category { get; set; }
        public string ConfirmationMessage { get; set; }
        public string Id { get; set; }
        public Type TargetObjectType { get; set; }
        public string ToolTip { get; set; }
    }

    public delegate void SimpleActionExecuteEventHandler(object sender, SimpleActionExecuteEventArgs e);

    public class SimpleActionExecuteEventArgs : EventArgs
    {
    }

    public class SimpleAction : ActionBase
    {
        public event SimpleActionExecuteEventHandler Execute;

        public void DoExecute()
        {
            // Only Execute is raised, with empty arguments; XAF's DoExecute also weighs Active and
            // Enabled, raises Executing and Executed, and its arguments carry the current and
            // selected objects.
            Execute?.Invoke(this, new SimpleActionExecuteEventArgs());
        }
    }
}

namespace DevExpress.ExpressApp.DC
{
    public interface ITypeInfo
    {
        Type Type { get; }
    }

    class TypeInfo : ITypeInfo
    {
        public TypeInfo(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    public sealed class XafDisplayNameAttribute : Attribute
    {
        public XafDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        public string DisplayName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class XafDefaultPropertyAttribute : Attribute
    {
        public XafDefaultPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}

namespace DevExpress.ExpressApp.Model
{
    public enum LayoutGroupType
    {
        SimpleEditorsGroup,
        SeparateTabbedGroup,
        Vertical
    }

    public enum NewItemRowPosition
    {
        None
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ModelDefaultAttribute : Attribute
    {
        public ModelDefaultAttribute(string propertyName, string propertyValue)
        {
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        public string PropertyName { get; }
        public string PropertyValue { get; }
    }

    public sealed class DetailViewLayoutAttribute : Attribute
    {
        /// <summary>
        /// Both constructors ignore their arguments, so no layout follows from them; in XAF they
        /// place the member in the named layout group.
        /// </summary>
        public DetailViewLayoutAttribute(string groupId, int index = 0)
        {
        }

        public DetailViewLayoutAttribute(LayoutGroupType groupType)
        {
        }
    }

    public sealed class DefaultListViewOptionsAttribute : Attribute
    {
        /// <summary>
        /// The arguments are ignored here; in XAF they set the list view's master-detail mode,
        /// inline editing and new item row.
        /// </summary>
        public DefaultListViewOptionsAttribute(MasterDetailMode masterDetailMode, bool allowEdit, NewItemRowPosition newItemRowPosition)
        {
        }
    }
}
