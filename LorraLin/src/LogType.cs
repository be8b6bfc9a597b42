/*
 * Severity levels a log message can be tagged with.
 */
namespace LorraLin
{
    public enum LogType
	{
		log_debug,
		log_error,
		log_warning,
		log_information
	}
}
