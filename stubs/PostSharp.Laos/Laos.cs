// Stand-in for PostSharp Laos, which no package registry serves: only the members that AOPSample
// calls. Where PostSharp weaves the aspects in a build step, this weaves them with Lib.Harmony
// when the module is loaded, before Main runs.
namespace PostSharp.Laos
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    using HarmonyLib;

    /// <summary>
    /// At module load, each method declared on a type bearing an OnMethodBoundaryAspect gets a
    /// Harmony prefix, a finalizer and, unless it returns void, a postfix, which share one
    /// MethodExecutionEventArgs as state. The prefix creates it and calls OnEntry, and the postfix
    /// records the return value. The finalizer calls OnSuccess or OnException, then OnExit, and
    /// drops the exception when FlowBehavior is Continue.
    /// </summary>
    public enum FlowBehavior
    {
        Default,
        Continue
    }

    public class MethodExecutionEventArgs
    {
        private readonly object[] arguments;

        internal MethodExecutionEventArgs(MethodBase method, object[] arguments)
        {
            this.Method = method;
            this.arguments = arguments;
        }

        public MethodBase Method { get; private set; }

        public Exception Exception { get; internal set; }

        public object ReturnValue { get; internal set; }

        public FlowBehavior FlowBehavior { get; set; }

        public object[] GetReadOnlyArgumentArray()
        {
            return this.arguments;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public abstract class OnMethodBoundaryAspect : Attribute
    {
        public virtual void OnEntry(MethodExecutionEventArgs eventArgs)
        {
        }

        public virtual void OnException(MethodExecutionEventArgs eventArgs)
        {
        }

        public virtual void OnExit(MethodExecutionEventArgs eventArgs)
        {
        }

        public virtual void OnSuccess(MethodExecutionEventArgs eventArgs)
        {
        }
    }

    internal static class Weaver
    {
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        [ModuleInitializer]
        internal static void Weave()
        {
            var harmony = new Harmony("PostSharp.Laos");
            foreach (Type type in typeof(Weaver).Assembly.GetTypes())
            {
                if (type.GetCustomAttribute<OnMethodBoundaryAspect>() == null)
                {
                    continue;
                }
                foreach (MethodInfo method in type.GetMethods(Declared))
                {
                    HarmonyMethod postfix = method.ReturnType == typeof(void) ? null : new HarmonyMethod(typeof(Weaver), nameof(Postfix));
                    harmony.Patch(method, new HarmonyMethod(typeof(Weaver), nameof(Prefix)), postfix, null, new HarmonyMethod(typeof(Weaver), nameof(Finalizer)));
                }
            }
        }

        private static OnMethodBoundaryAspect Aspect(MethodBase method)
        {
            return method.DeclaringType.GetCustomAttribute<OnMethodBoundaryAspect>();
        }

        private static void Prefix(MethodBase __originalMethod, object[] __args, out MethodExecutionEventArgs __state)
        {
            __state = new MethodExecutionEventArgs(__originalMethod, __args);
            Aspect(__originalMethod).OnEntry(__state);
        }

        private static void Postfix(object __result, MethodExecutionEventArgs __state)
        {
            __state.ReturnValue = __result;
        }

        private static Exception Finalizer(MethodBase __originalMethod, Exception __exception, MethodExecutionEventArgs __state)
        {
            OnMethodBoundaryAspect aspect = Aspect(__originalMethod);
            try
            {
                if (__exception == null)
                {
                    aspect.OnSuccess(__state);
                    return null;
                }
                __state.Exception = __exception;
                aspect.OnException(__state);
                return __state.FlowBehavior == FlowBehavior.Continue ? null : __exception;
            }
            catch (Exception thrown)
            {
                return thrown;
            }
            finally
            {
                aspect.OnExit(__state);
            }
        }
    }
}
