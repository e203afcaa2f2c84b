// Stand-in for DevExpress XAF's WinApplication, on the console: it updates the database through the
// modules' updaters, shows the logon window, then the main window's navigation and typed commands.
// Views get the modules' controllers as XAF gives them; a view left with changes not saved discards
// them, as closing an XAF view whose save the user declines does. No Windows Forms UI is rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Base;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.BaseImpl.PermissionPolicy;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp.Win
{
    public class WinApplication
    {
        readonly Session session = new Session();
        readonly XPObjectSpace objectSpace;
        List<Type> controllerTypes, businessTypes;
        View view;
        List<ViewController> controllers = new List<ViewController>();
        IList rows;

        public WinApplication()
        {
            objectSpace = new XPObjectSpace(session);
        }

        public List<ModuleBase> Modules { get; } = new List<ModuleBase>();
        public SecurityStrategyComplex Security { get; set; }

        /// <summary>
        /// Every object space made here shares the application's one session, so their changes are
        /// not kept apart as separate XAF object spaces keep them.
        /// </summary>
        public IObjectSpace CreateObjectSpace()
        {
            return new XPObjectSpace(session);
        }

        /// <summary>Finds the modules' controllers and business classes, as XAF scans their assemblies.</summary>
        public void Setup()
        {
            List<Type> types = Modules.SelectMany(m => m.GetType().Assembly.GetTypes()).Where(t => !t.IsAbstract).ToList();
            controllerTypes = types.Where(t => typeof(ViewController).IsAssignableFrom(t)).ToList();
            businessTypes = types.Where(t => t.IsDefined(typeof(DefaultClassOptionsAttribute)))
                .Concat(new[] { Security.UserType, Security.RoleType }).ToList();
        }

        public void Start()
        {
            foreach (ModuleUpdater updater in Modules.SelectMany(m => m.GetModuleUpdaters(objectSpace, new Version(0, 0, 0, 0))))
            {
                updater.UpdateDatabaseBeforeUpdateSchema();
                updater.UpdateDatabaseAfterUpdateSchema();
            }
            while (Logon() && MainWindow())
            {
            }
            Show(null);
        }

        bool Logon()
        {
            AuthenticationStandardLogonParameters parameters = new AuthenticationStandardLogonParameters();
            Show(new DetailView(objectSpace, parameters));
            while (true)
            {
                string userName = Ask("User Name: ");
                if (userName != null && userName.StartsWith("do "))
                {
                    Try(() => Do(userName.Substring(3).Trim()));
                    continue;
                }
                string password = userName == null ? null : Ask("Password: ");
                if (password == null)
                {
                    return false;
                }
                parameters.UserName = userName;
                parameters.Password = password;
                // Users are matched only among the session's objects, by user name and password;
                // XAF's standard authentication also refuses users whose IsActive is false, a
                // member the user class here lacks.
                SecuritySystem.CurrentUser = session.Objects.OfType<PermissionPolicyUser>().FirstOrDefault(u =>
                    Security.UserType.IsInstanceOfType(u) && u.UserName == userName && u.ComparePassword(password));
                if (SecuritySystem.CurrentUser != null)
                {
                    return true;
                }
                Console.WriteLine("Wrong user name or password.");
            }
        }

        /// <summary>Runs typed commands until exit or end of input (false) or logoff (true).</summary>
        bool MainWindow()
        {
            Show(null);
            Console.WriteLine("Navigation:");
            foreach (IGrouping<string, Type> group in businessTypes.GroupBy(t => t.GetCustomAttribute<NavigationItemAttribute>()?.GroupName ?? "Default"))
            {
                Console.WriteLine("  " + group.Key);
                foreach (Type type in group)
                {
                    Console.WriteLine("    " + DisplayName(type) + " (" + type.Name + ")");
                }
            }
            string line;
            while ((line = Ask("> ")) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, 2);
                string argument = words.Length > 1 ? words[1].Trim() : "";
                switch (words[0])
                {
                    case "exit":
                        return false;
                    case "logoff":
                        SecuritySystem.CurrentUser = null;
                        return true;
                    default:
                        Try(() => Execute(words[0], argument));
                        break;
                }
            }
            return false;
        }

        void Execute(string command, string argument)
        {
            string[] words = argument.Split(new[] { ' ' }, 2);
            string text = words.Length > 1 ? words[1] : "";
            switch (command)
            {
                case "open":
                    Show(new ListView(new CollectionSource(objectSpace, BusinessType(argument))));
                    break;
                case "select":
                    Show(new DetailView(objectSpace, rows[int.Parse(argument) - 1]));
                    break;
                case "new":
                    Type type = BusinessType(argument);
                    Show(null);
                    Show(new DetailView(objectSpace, objectSpace.CreateObject(type)));
                    break;
                case "set":
                    PropertyInfo property = Members(CurrentObject.GetType(), false).FirstOrDefault(p => p.Name == words[0] && Editable(p))
                        ?? throw new InvalidOperationException("No editable member '" + words[0] + "'.");
                    property.SetValue(CurrentObject, Parse(property.PropertyType, text, property.GetCustomAttribute<DataSourceCriteriaAttribute>()));
                    break;
                case "add":
                    PropertyInfo collection = Members(CurrentObject.GetType(), false).FirstOrDefault(p => p.Name == words[0] && typeof(IList).IsAssignableFrom(p.PropertyType))
                        ?? throw new InvalidOperationException("No collection '" + words[0] + "'.");
                    ((IList)collection.GetValue(CurrentObject)).Add(Parse(collection.PropertyType.GetGenericArguments()[0], text));
                    break;
                case "show":
                    Print();
                    break;
                case "do":
                    Do(argument);
                    break;
                case "save":
                    objectSpace.CommitChanges();
                    Console.WriteLine("Saved.");
                    break;
                default:
                    throw new InvalidOperationException("Unknown command '" + command
                        + "'. Commands: open, select, new, set, add, show, do, save, logoff, exit.");
            }
        }

        /// <summary>
        /// Runs a simple action of the view's controllers, or an [Action] method of its object; one
        /// with a confirmation message runs only when it is answered y.
        /// </summary>
        void Do(string caption)
        {
            SimpleAction action = Actions().OfType<SimpleAction>().FirstOrDefault(a => a.Caption == caption);
            if (action != null)
            {
                if (Confirm(action.ConfirmationMessage))
                {
                    action.DoExecute();
                }
            }
            else
            {
                MethodInfo method = ActionMethods().FirstOrDefault(m => m.GetCustomAttribute<ActionAttribute>().Caption == caption)
                    ?? throw new InvalidOperationException("No action '" + caption + "'.");
                ActionAttribute attribute = method.GetCustomAttribute<ActionAttribute>();
                if (!Confirm(attribute.ConfirmationMessage))
                {
                    return;
                }
                method.Invoke(CurrentObject, null);
                if (attribute.AutoCommit)
                {
                    objectSpace.CommitChanges();
                }
                Print();
            }
        }

        /// <summary>
        /// Closes the current view (its changes not saved discarded, its controllers deactivated),
        /// then opens the new one with fresh controllers.
        /// </summary>
        void Show(View newView)
        {
            if (view != null && objectSpace.IsModified)
            {
                objectSpace.Rollback();
                Console.WriteLine("Changes not saved were discarded.");
            }
            foreach (ViewController controller in controllers)
            {
                controller.Deactivate();
                controller.Dispose();
            }
            controllers = new List<ViewController>();
            view = newView;
            if (view == null)
            {
                return;
            }
            foreach (Type type in controllerTypes)
            {
                ViewController controller = (ViewController)Activator.CreateInstance(type);
                if (controller.Activate(view))
                {
                    controllers.Add(controller);
                }
                else
                {
                    controller.Dispose();
                }
            }
            Print();
        }

        void Print()
        {
            Type type = view.ObjectTypeInfo.Type;
            if (view is ListView listView)
            {
                Console.WriteLine(DisplayName(type));
                rows = listView.CollectionSource.List;
                for (int i = 0; i < rows.Count; i++)
                {
                    Console.WriteLine($"{i + 1,3}. " + string.Join("; ", Members(type, true).Where(p => !typeof(IList).IsAssignableFrom(p.PropertyType))
                        .Select(p => p.Name + " = " + Format(p.GetValue(rows[i])))));
                }
            }
            else
            {
                Console.WriteLine(DisplayName(type));
                foreach (PropertyInfo property in Members(type, false))
                {
                    object value = property.GetValue(CurrentObject);
                    Console.WriteLine("  " + property.Name + " = "
                        + (value is IList list ? "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]" : Format(value)));
                }
            }
            Console.WriteLine("Actions: " + string.Join(", ", Actions().Select(a => a.Caption)
                .Concat(ActionMethods().Select(m => m.GetCustomAttribute<ActionAttribute>().Caption))));
        }

        IEnumerable<ActionBase> Actions()
        {
            return controllers.SelectMany(c => c.Actions)
                .Where(a => a.TargetObjectType == null || a.TargetObjectType.IsAssignableFrom(view.ObjectTypeInfo.Type));
        }

        IEnumerable<MethodInfo> ActionMethods()
        {
            return (view as DetailView)?.CurrentObject.GetType().GetMethods().Where(m => m.IsDefined(typeof(ActionAttribute)))
                ?? Enumerable.Empty<MethodInfo>();
        }

        object CurrentObject
        {
            get { return (view as DetailView)?.CurrentObject ?? throw new InvalidOperationException("No object is open: use select or new."); }
        }

        Type BusinessType(string name)
        {
            return businessTypes.FirstOrDefault(t => t.Name == name) ?? throw new InvalidOperationException("No business class '" + name + "'.");
        }

        static IEnumerable<PropertyInfo> Members(Type type, bool inListView)
        {
            return type.GetProperties().Where(p => p.DeclaringType != typeof(XPBaseObject) && p.DeclaringType != typeof(BaseObject)
                && p.GetIndexParameters().Length == 0
                && p.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false
                && (inListView ? p.GetCustomAttribute<VisibleInListViewAttribute>()?.Visible : p.GetCustomAttribute<VisibleInDetailViewAttribute>()?.Visible) != false);
        }

        static bool Editable(PropertyInfo property)
        {
            return property.SetMethod?.IsPublic == true && !typeof(IList).IsAssignableFrom(property.PropertyType)
                && !property.GetCustomAttributes<ModelDefaultAttribute>().Any(m => m.PropertyName == "AllowEdit" && m.PropertyValue == "False");
        }

        /// <summary>
        /// A reference by the referenced object's default property text, among the objects that fit
        /// the lookup's criteria; other values by their converter.
        /// </summary>
        object Parse(Type type, string text, DataSourceCriteriaAttribute lookup = null)
        {
            if (typeof(XPBaseObject).IsAssignableFrom(type))
            {
                CriteriaOperator criteria = lookup == null ? null : CriteriaOperator.Parse(lookup.DataSourceCriteria);
                return text == "" ? null : session.Objects.FirstOrDefault(o => type.IsInstanceOfType(o) && o.ToString() == text
                    && (criteria == null || criteria.Fit(o)))
                    ?? throw new InvalidOperationException("No " + type.Name + " '" + text + "'.");
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
        }

        static string Format(object value)
        {
            if (value is DateTime date)
            {
                return date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        static string DisplayName(Type type)
        {
            return type.GetCustomAttribute<XafDisplayNameAttribute>()?.DisplayName ?? type.Name;
        }

        static bool Confirm(string message)
        {
            return message == null || Ask(message + " (y/n) ") == "y";
        }

        static string Ask(string prompt)
        {
            Console.Write(prompt);
            return Console.ReadLine();
        }

        static void Try(Action action)
        {
            try
            {
                action();
            }
            catch (Exception error)
            {
                Console.WriteLine("Error: " + ((error as TargetInvocationException)?.InnerException ?? error).Message);
            }
        }
    }
}
