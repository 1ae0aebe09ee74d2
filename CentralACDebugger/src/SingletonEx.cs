/*
 * Offers two singleton patterns. Singleton<T> creates one T on its first Initialize call, using
 * double-checked locking. SingletonEx<T> keeps whichever subclass instance was constructed last,
 * and GetInstance returns null until one has been built.
 */
namespace CentralACDebugger
{
    public class Singleton<T> where T : class, new()
    {
        static volatile T _instance = null;

        public static T Initialize()
        {
            if (_instance == null)
            {
                // The second null check inside the lock stops two threads that both saw null from
                // creating two instances.
                lock (typeof(Singleton<T>))
                {
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }
            }

            return _instance;
        }

        protected Singleton()
        {
        }
    }

    public abstract class SingletonEx<T> where T : SingletonEx<T>, new()
    {
        static volatile T _instance = null;

        public SingletonEx()
        {
            // Every construction overwrites the stored instance, so the most recent object wins.
            _instance = this as T;
        }

        public static T GetInstance()
        {
            return _instance;
        }
    }
}
