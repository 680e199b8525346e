/*
 * Base class giving type T one lazily created shared instance through double-checked locking. The
 * volatile field and the lock stop concurrent first accesses from creating two instances. The
 * instance is built with new T().
 */
namespace Assets.Scripts.Infra
{
    public abstract class GenericSingleton<T> where T : class, new()
    {
        protected GenericSingleton() { }

        private static readonly object _locker = new object();

        private static volatile T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_locker)
                    {
                        if (_instance == null)
                        {
                            _instance = new T();
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
