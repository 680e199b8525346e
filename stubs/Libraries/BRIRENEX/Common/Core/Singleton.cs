// Working replacement of the BRIRENEX.Common (also known as TMS.Common) library, written from the
// callers: Singleton<TInterface, TImpl>, the lazily made shared instance behind Messenger.Default.
namespace BRIRENEX.Common.Core
{
    public class Singleton<TInterface, TImpl> where TImpl : TInterface, new()
    {
        private static TInterface _default;

        public static TInterface Default
        {
            get
            {
                if (_default == null)
                {
                    _default = new TImpl();
                }
                return _default;
            }
        }
    }
}
