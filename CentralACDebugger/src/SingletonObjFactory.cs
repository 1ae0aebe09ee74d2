/*
 * Creates one CommObjectMgr in the static constructor and shares it through a static property for
 * the whole application.
 */
using PluginMgr;

namespace CentralACDebugger
{
    public class SingletonObjFactory
    {
        protected static readonly CommObjectMgr _commObjMgr = null;

        static SingletonObjFactory()
        {
            // A readonly static field can be assigned in the static constructor, which runs once
            // before the first use of the class.
            SingletonObjFactory._commObjMgr = new CommObjectMgr();
        }

        public static CommObjectMgr CommObjMgr
        {
            get
            {
                return _commObjMgr;
            }
        }
    }
}
