using System.Reflection;

// The tests share the user settings file and the device database, which take one writer at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TView.Tests
{
    /// <summary>
    /// Reaches a form's private handlers and controls, as a user's click and typing would.
    /// </summary>
    public static class Reflect
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Any).Invoke(target, args);
        }

        public static void Click(object target, string handler)
        {
            Call(target, handler, null, System.EventArgs.Empty);
        }

        public static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, Any).GetValue(target);
        }

        public static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, Any).SetValue(target, value);
        }

        public static T GetStatic<T>(System.Type type, string name)
        {
            return (T)type.GetField(name, Any).GetValue(null);
        }

        public static void SetStatic(System.Type type, string name, object value)
        {
            type.GetField(name, Any).SetValue(null, value);
        }
    }
}
