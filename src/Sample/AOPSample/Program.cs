/*
 * Calls the woven methods with arguments chosen to reach each path of the aspect: a normal
 * division, a swallowed division by zero, and a division the aspect turns into an
 * ArgumentException.
 */
namespace AOPSample
{
    using System;

    using PostSharp.Laos;

    [OnMyExceptionAspect]
    internal class Program
    {
        static void Main(string[] args)
        {
            MethodWithNoException(10,5);
            try
            {
                // Here b is 0 and a is not, so the aspect sets Continue and the call returns
                // without throwing.
                MethodWithException(10, 0);
            }
            catch
            {
            }
            try
            {
                MethodWithException(0, 0);
            }
            catch
            {
            }
            Console.ReadKey();
        }

        static int MethodWithNoException(int a, int b)
        {
            int result = a / b;
            return result;            
        }

        static int MethodWithException(int a, int b)
        {
            int result = a / b;
            return result;
        }
    }
}
