/*
 * Writes a console trace for each woven method: its name and arguments on entry, its return value
 * on success and exit, and the exception with its stack trace on failure. PostSharp calls OnEntry
 * before the body, then OnSuccess or OnException, and OnExit last in either case. OnException also
 * decides what the caller sees, based on the first two arguments read as Int16.
 */
namespace AOPSample
{
    using System;

    using PostSharp.Laos;

    /// <summary>
    /// PostSharp Laos serializes aspect instances when it weaves them and restores them at run
    /// time, so the attribute is required.
    /// </summary>
    [Serializable]
    class OnMyExceptionAspect : OnMethodBoundaryAspect
    {

        public override void OnEntry(MethodExecutionEventArgs eventArgs)
        {            
            base.OnEntry(eventArgs);
            Console.WriteLine(string.Format("Entering method {0}", eventArgs.Method.Name));
            // The read-only array holds the call's actual arguments in declaration order.
            System.Object[] args = eventArgs.GetReadOnlyArgumentArray();
            foreach(var arg in args)
            {
                Console.WriteLine(string.Format("The method argument is {0}", arg));
            }
        }

        public override void OnException(MethodExecutionEventArgs eventArgs)
        {
            base.OnEntry(eventArgs);
            Console.WriteLine(string.Format("Exception in method {0}", eventArgs.Method.Name));
            System.Object[] args = eventArgs.GetReadOnlyArgumentArray();
            foreach (var arg in args)
            {
                Console.WriteLine(string.Format("The method argument is {0}", arg));
            }
            Console.WriteLine(string.Format("The exception of type {0} occured", eventArgs.Exception.ToString() ));
            Console.WriteLine(string.Format("The exception stack trace is {0}", eventArgs.Exception.StackTrace));
            // A zero first argument, as in (0, 0), replaces the original DivideByZeroException
            // with an ArgumentException. A nonzero first and zero second argument, as in (10, 0),
            // sets Continue, so the exception is swallowed and the method returns normally. Any
            // other pair keeps the default flow, which rethrows.
            if (Convert.ToInt16(args[0]) == 0)
            {
                throw new ArgumentException("Indeterminant)");
            }
            else if (Convert.ToInt16(args[1]) == 0)
            {
                eventArgs.FlowBehavior = FlowBehavior.Continue;
            }            
        }
        public override void OnExit(MethodExecutionEventArgs eventArgs)
        {
            base.OnExit(eventArgs); 
            Console.WriteLine(string.Format("Exiting method {0}", eventArgs.Method.Name));
            System.Object[] args = eventArgs.GetReadOnlyArgumentArray();
            foreach (var arg in args)
            {
                Console.WriteLine(string.Format("The method argument is {0}", arg));
            }
            // OnExit also runs after an exception, so ReturnValue may not hold a computed result
            // here.
            Console.WriteLine(string.Format("Method return value is {0}", eventArgs.ReturnValue));

               
        }

        public override void OnSuccess(MethodExecutionEventArgs eventArgs)
        {
            base.OnExit(eventArgs);
            Console.WriteLine(string.Format("Succesfully Exiting method {0}", eventArgs.Method.Name));
            System.Object[] args = eventArgs.GetReadOnlyArgumentArray();
            foreach (var arg in args)
            {
                Console.WriteLine(string.Format("The method argument is {0}", arg));
            }
            Console.WriteLine(string.Format("Succesfully Method return value is {0}", eventArgs.ReturnValue));

        }
    }
}
