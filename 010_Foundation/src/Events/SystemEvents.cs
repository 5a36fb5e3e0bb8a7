/*
 * Carries a system action and an optional exit code, both fixed at construction.
 */
namespace Foundation.Events
{
    public class SystemEvents
    {        
        public SystemAction SystemAction { get; private set; }

        public int ExitCode { get; private set; }

        /// <summary>
        /// ExitCode stays 0 with this constructor.
        /// </summary>
        public SystemEvents(SystemAction action)
        {
            this.SystemAction = action;
        }

        public SystemEvents(SystemAction action, int exitCode)
        {
            this.SystemAction = action;

            ExitCode = exitCode;
        }
    }
}
