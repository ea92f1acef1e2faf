/*
 * Loads the AOPSample assembly, redirects the console, then calls two of its non-public static
 * methods through reflection and checks their results, the exception that escapes and the trace
 * text written during the calls.
 */
namespace AOPSample.Tests
{
    using System;
    using System.IO;
    using System.Reflection;

    using Xunit;

    public class ProgramTests
    {
        [Fact]
        public void AspectTracesEachCallAndGovernsItsExceptions()
        {
            Type program = Assembly.Load("AOPSample").GetType("AOPSample.Program");
            object Call(string name, int a, int b)
            {
                MethodInfo method = program.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static);
                // DoNotWrapExceptions lets an exception raised by the call surface as itself
                // rather than inside a TargetInvocationException, so Assert.Throws can match
                // ArgumentException.
                return method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { a, b }, null);
            }
            var output = new StringWriter();
            // Redirected before any call so that everything the calls print lands in this writer.
            Console.SetOut(output);

            Assert.Equal(2, Call("MethodWithNoException", 10, 5));
            Assert.Equal(0, Call("MethodWithException", 10, 0));
            ArgumentException thrown = Assert.Throws<ArgumentException>(() => Call("MethodWithException", 0, 0));

            Assert.Equal("Indeterminant)", thrown.Message);
            Assert.Contains("Succesfully Method return value is 2", output.ToString());
            Assert.Contains("The exception of type System.DivideByZeroException", output.ToString());
        }
    }
}
