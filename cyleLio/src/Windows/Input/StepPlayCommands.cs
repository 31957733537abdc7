namespace cyleLio.Windows.Input
{
    using System.Windows.Input;

    /// <summary>
    /// Commands used for step playing.
    /// </summary>
    public class StepPlayCommands
    {
        /// <summary>
        /// Shared by every lazy getter below, so that only one command is created per field.
        /// </summary>
        private static object syncRoot = new object();

        private static RoutedCommand gotoFirst;
        private static RoutedCommand gotoPrevious;
        private static RoutedCommand playOrPause;
        private static RoutedCommand gotoNext;
        private static RoutedCommand gotoLast;

        /// <summary>
        /// A command to map a step to the first step on the timeline.
        /// </summary>
        public static RoutedCommand GotoFirst
        {
            get
            {
                return LoadCommand(ref gotoFirst, "GotoFirst");
            }
        }

        /// <summary>
        /// A command to map a step to the previous step on the timeline.
        /// </summary>
        public static RoutedCommand GotoPrevious
        {
            get
            {
                return LoadCommand(ref gotoPrevious, "GotoPrevious");
            }
        }

        /// <summary>
        /// A command to map a step to the last step on the timeline.
        /// </summary>
        public static RoutedCommand GotoLast
        {
            get
            {
                return LoadCommand(ref gotoLast, "GotoLast");
            }
        }

        /// <summary>
        /// A command to make the timeline playing or paused.
        /// </summary>
        public static RoutedCommand PlayOrPause
        {
            get
            {
                return LoadCommand(ref playOrPause, "PlayOrPause");
            }
        }

        /// <summary>
        /// A command to map a step to the next step on the timeline.
        /// </summary>
        public static RoutedCommand GotoNext
        {
            get
            {
                return LoadCommand(ref gotoNext, "GotoNext");
            }
        }

        /// <summary>
        /// Creates the command on its first request and returns the same instance afterwards. Input
        /// bindings and handlers match routed commands by instance, so every caller must get the
        /// one stored in the field.
        /// </summary>
        private static RoutedCommand LoadCommand(ref RoutedCommand command, string commandName)
        {
            object lockObject = default;
            bool lockTaken = default;
            // Monitor.Enter with lockTaken lets the finally block exit only a lock that was
            // actually acquired, even if entry is interrupted.
            try
            {
                System.Threading.Monitor.Enter(lockObject = syncRoot, ref lockTaken);
                // Checked inside the lock so that two threads reading the property at the same
                // time cannot each create a separate instance.
                if (command == null)
                    command = new RoutedCommand(commandName, typeof(global::cyleLio.Windows.Input.StepPlayCommands));
            }
            finally
            {
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObject);
            }

            return command;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="cyleLio.Windows.Input.StepPlayCommands"/> class.
        /// </summary>
        public StepPlayCommands()
        {
        }
    }
}
