/*
 * Splits the command-line arguments into feature names and integer error codes, then drives one
 * CLicenseManager between the static minitialize and mterminate calls. It hands over the names,
 * prints the features read back and builds and prints one CCustomException per code. It then
 * clears the features and disposes the manager before mterminate.
 */
using System;
using System.Collections;
using custom_exception;
using flex_licensing;

namespace example
{
    /// <summary>
    /// The library's example. Each argument is a feature name, except that one that parses as an
    /// integer is an error code.
    /// </summary>
    public class Program
    {
        public static void Main(String[] args)
        {
            ArrayList names = new ArrayList();
            ArrayList codes = new ArrayList();
            int code = 0;

            foreach (String arg in args)
            {
                // An argument such as "-5" goes to codes, while "CAD_BASE" fails to parse and goes
                // to names; code is not used in that branch.
                if (int.TryParse(arg, out code))
                {
                    codes.Add(code);
                }
                else
                {
                    names.Add(arg);
                }
            }

            Console.WriteLine("minitialize: " + CLicenseManager.minitialize());
            CLicenseManager manager = new CLicenseManager();
            manager.Features = names;
            foreach (String feature in manager.Features)
            {
                Console.WriteLine("feature: " + feature);
            }
            foreach (int errorID in codes)
            {
                // Per the tests, code -5 with "Main" yields Number 3285 and Function
                // "CLicenseManager, Main".
                CCustomException exception = manager.CreateException(errorID, "Main", "example, code " + errorID);
                Console.WriteLine("exception: " + exception.Number + " | " + exception.Source + " | "
                    + exception.Function + " | " + exception.Trace);
            }
            manager.ClearFeatures();
            Console.WriteLine("features after clear: " + manager.Features.Count);
            manager.Dispose();
            Console.WriteLine("mterminate: " + CLicenseManager.mterminate());
        }
    }
}
