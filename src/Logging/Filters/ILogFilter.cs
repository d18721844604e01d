/*
 * Contract for a named filter that decides whether a log event passes.
 */
namespace Welririx.Core.Logging.Filters
{
    public interface ILogFilter {
        bool Filter(LoggingEvent entry);
        string Name { get; }
    }
}
