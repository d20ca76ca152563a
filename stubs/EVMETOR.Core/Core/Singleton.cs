// Stands in for the maker's framework (EVMETOR.Core): the process-wide singleton holder.
namespace EVMETOR.Core
{
    /// <summary>One instance of T per process. Instance is null (default) until something sets it.</summary>
    public class Singleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get { return _instance; }
            set { _instance = value; }
        }
    }
}
