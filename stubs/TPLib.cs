// Stand-in for TPLib's TPSingleton, which is not here: the one instance of a component, loaded as Unity
// would load the object holding it, through Resources.Load with the type's name.
using UnityEngine;

namespace TPLib
{
    public class TPSingleton<T> : MonoBehaviour where T : TPSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = Resources.Load<T>(typeof(T).Name);
                return instance;
            }
        }
    }
}
