/*
 * Lazily creates one T through its parameterless constructor on the first Instance read. A
 * double-checked lock stops concurrent first reads from creating two, and each T gets its own
 * instance.
 */
using UnityEngine;


public abstract class Singleton<T> where T : new() {
    private static T _instance;

    protected Singleton() {

    }

    private static object _lock = new object();

    public static T Instance {
        get {
            if (Singleton<T>._instance == null) {
                lock (Singleton<T>._lock) {
                    if (Singleton<T>._instance == null) {
                        Singleton<T>._instance = new T();
                    }
                }
            }
            return Singleton<T>._instance;
        }
    }
}
