using System.Reflection;

namespace CRS.Tests.Support;

/// <summary>
/// A stand-in for an interface the code under test needs but the test does not look at: each member runs
/// <paramref name="answer"/> when it names it, else returns the type's default (a completed task for async members).
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    /// <summary>
    /// When this is null, every member returns its type's default.
    /// </summary>
    private Func<MethodInfo, object[], object> _answer;

    public static T Create(Func<MethodInfo, object[], object> answer = null)
    {
        // DispatchProxy.Create requires T to be an interface. The object it returns is a Fake<T>,
        // which is why the cast succeeds.
        T proxy = DispatchProxy.Create<T, Fake<T>>();
        ((Fake<T>)(object)proxy)._answer = answer;
        return proxy;
    }

    protected override object Invoke(MethodInfo targetMethod, object[] args)
    {
        object answer = _answer?.Invoke(targetMethod, args);
        // A null from answer falls through to the default, so answer returns null for every member
        // it does not handle.
        if (answer != null)
        {
            return answer;
        }

        Type type = targetMethod.ReturnType;
        if (type == typeof(Task))
        {
            return Task.CompletedTask;
        }

        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
        {
            Type result = type.GetGenericArguments()[0];
            // The result type is known only at run time, so FromResult is built by reflection. For
            // example, Task<int> completes with 0 and Task<string> with null.
            return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result)
                .Invoke(null, [result.IsValueType ? Activator.CreateInstance(result) : null]);
        }

        // void members get null, which DispatchProxy discards.
        return type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
    }
}
