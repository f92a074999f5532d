/*
 * Declares a single method that takes command-line arguments and returns a bool.
 */
using System.Collections.Generic;
using System.Windows;

namespace DT_195
{
    public interface ISingleInstanceApp
    {
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
