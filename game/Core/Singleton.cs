/*
 * Lazily supplies one shared component of type T: Instance reuses the cached one, else finds one
 * in the scene, else creates a GameObject named after T holding a new T.
 */
using UnityEngine;

namespace Core 
{
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour 
    {
        private static T instance;
        public static T Instance
        {
            get
            {
                // Unity's overloaded equality also treats a destroyed component as null, so a
                // destroyed instance is looked up again.
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));

                    if (instance == null)
                    {
                        var singleton = new GameObject();
                        instance = singleton.AddComponent<T>();
                        singleton.name = typeof(T).ToString();
                        Debug.Log("Creating singleton " + typeof(T));
                    }
                   
                }
                return instance; 
            }
        }
    }
}
