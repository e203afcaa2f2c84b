using DevExpress.Xpo;
using DevExpress.Persistent.BaseImpl;

namespace RENTEVEL.Module.BusinessObjects
{
    /// <summary>
    /// Non-persistent base of the module's business objects.
    /// </summary>
    [NonPersistent]
    public abstract class MasterBaseObject : BaseObject
    {
        public MasterBaseObject(Session session)
            : base(session)
        {
        }
    }
}
