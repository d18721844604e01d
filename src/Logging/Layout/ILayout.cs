/*
 * Contract for writing one log event as text to a writer.
 */
using System.IO;

namespace Welririx.Core.Logging.Layout
{
	public  interface ILayout{
		void Format(TextWriter writer, LoggingEvent loggingEvent);
	}
}
