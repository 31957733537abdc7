using System.Windows.Input;

namespace cyleLio.Windows.Input
{
    /// <summary>
    /// Commands related to the tooth editing.
    /// </summary>
    public static class ToothEditingCommands
    {
        /// <summary>
        /// One lock for all thirty commands. Creation is rare and cheap, so a lock per field is not
        /// needed.
        /// </summary>
        private static object syncRoot = new object();

        private static RoutedCommand toothExtrude;
        private static RoutedCommand toothIntrude;
        private static RoutedCommand toothTranslateBuccal;
        private static RoutedCommand toothTranslateLingual;
        private static RoutedCommand toothTranslateMesial;
        private static RoutedCommand toothTranslateDistal;
        private static RoutedCommand toothRotateMesial;
        private static RoutedCommand toothRotateDistal;
        private static RoutedCommand toothCrownAngulateMesial;
        private static RoutedCommand toothCrownAngulateDistal;
        private static RoutedCommand toothRootTorqueBuccal;
        private static RoutedCommand toothRootTorqueLingual;
        private static RoutedCommand toothCrownTipBuccal;
        private static RoutedCommand toothCrownTipLingual;
        private static RoutedCommand archExpandH;
        private static RoutedCommand archContractH;
        private static RoutedCommand archExpand;
        private static RoutedCommand archContract;
        private static RoutedCommand attachAndCutsAdd;
        private static RoutedCommand attachAndCutsDelete;
        private static RoutedCommand iprAutoAdjust;
        private static RoutedCommand iprKeepCurrent;
        private static RoutedCommand iprNone;
        private static RoutedCommand addIPR;
        private static RoutedCommand addSpacing;
        private static RoutedCommand removeIPROrSpacing;
        private static RoutedCommand lockToothPosition;
        private static RoutedCommand unlockToothPosition;
        private static RoutedCommand isMovable;
        private static RoutedCommand isUnmovable;

        /// <summary>
        /// Lazily creates the named command with this class as owner, under the shared lock. After
        /// the first call, the field is never null and keeps the same instance for the life of the
        /// process. The name passed in becomes RoutedCommand.Name, which XAML and input bindings
        /// may use to identify the command. Keep it equal to the property name, as the callers
        /// below do.
        /// </summary>
        private static RoutedCommand LoadCommand(ref RoutedCommand command, string commandName)
        {
            object lockObj = default;
            bool lockTaken = default;
            try
            {
                // lockObj is assigned inside the call so that the finally block releases exactly
                // the object that was entered.
                System.Threading.Monitor.Enter(lockObj = syncRoot, ref lockTaken);
                // A repeated or concurrent request finds the field already set and returns the
                // existing command without replacing it.
                if (command == null)
                {
                    command = new RoutedCommand(commandName, typeof(ToothEditingCommands));
                }
            }
            finally
            {
                // Exit is guarded by lockTaken because exiting a monitor that is not held throws.
                if (lockTaken)
                    System.Threading.Monitor.Exit(lockObj);
            }
            return command;
        }

        /// <summary>
        /// A command to extrude the current tooth.
        /// </summary>
        public static RoutedCommand ToothExtrude
        {
            // Each getter passes its own backing field by reference. Pairing a property with
            // another command's field would make two properties return the same instance.
            get
            {
                return LoadCommand(ref toothExtrude, "ToothExtrude");
            }
        }

        /// <summary>
        /// A command to intrude the current tooth.
        /// </summary>
        public static RoutedCommand ToothIntrude
        {
            get
            {
                return LoadCommand(ref toothIntrude, "ToothIntrude");
            }
        }

        /// <summary>
        /// A command to translate the current tooth to buccal direction.
        /// </summary>
        public static RoutedCommand ToothTranslateBuccal
        {
            get
            {
                return LoadCommand(ref toothTranslateBuccal, "ToothTranslateBuccal");
            }
        }

        /// <summary>
        /// A command to translate the current tooth to lingual direction.
        /// </summary>
        public static RoutedCommand ToothTranslateLingual
        {
            get
            {
                return LoadCommand(ref toothTranslateLingual, "ToothTranslateLingual");
            }
        }

        /// <summary>
        /// A command to translate the current tooth to mesial direction.
        /// </summary>
        public static RoutedCommand ToothTranslateMesial
        {
            get
            {
                return LoadCommand(ref toothTranslateMesial, "ToothTranslateMesial");
            }
        }

        /// <summary>
        /// A command to translate the current tooth to distal direction.
        /// </summary>
        public static RoutedCommand ToothTranslateDistal
        {
            get
            {
                return LoadCommand(ref toothTranslateDistal, "ToothTranslateDistal");
            }
        }

        /// <summary>
        /// A command to rotate the current tooth to mesial direction.
        /// </summary>
        public static RoutedCommand ToothRotateMesial
        {
            get
            {
                return LoadCommand(ref toothRotateMesial, "ToothRotateMesial");
            }
        }

        /// <summary>
        /// A command to rotate the current tooth to distal direction.
        /// </summary>
        public static RoutedCommand ToothRotateDistal
        {
            get
            {
                return LoadCommand(ref toothRotateDistal, "ToothRotateDistal");
            }
        }

        /// <summary>
        /// A command to angulate the crown of current tooth to mesial direction.
        /// </summary>
        public static RoutedCommand ToothCrownAngulateMesial
        {
            get
            {
                return LoadCommand(ref toothCrownAngulateMesial, "ToothCrownAngulateMesial");
            }
        }

        /// <summary>
        /// A command to angulate the crown of current tooth to distal direction.
        /// </summary>
        public static RoutedCommand ToothCrownAngulateDistal
        {
            get
            {
                return LoadCommand(ref toothCrownAngulateDistal, "ToothCrownAngulateDistal");
            }
        }

        /// <summary>
        /// A command to torque the root of current tooth to buccal direction.
        /// </summary>
        public static RoutedCommand ToothRootTorqueBuccal
        {
            get
            {
                return LoadCommand(ref toothRootTorqueBuccal, "ToothRootTorqueBuccal");
            }
        }

        /// <summary>
        /// A command to torque the root of current tooth to lingual direction.
        /// </summary>
        public static RoutedCommand ToothRootTorqueLingual
        {
            get
            {
                return LoadCommand(ref toothRootTorqueLingual, "ToothRootTorqueLingual");
            }
        }

        /// <summary>
        /// A command to tip the crown of current tooth to buccal direction.
        /// </summary>
        public static RoutedCommand ToothCrownTipBuccal
        {
            get
            {
                return LoadCommand(ref toothCrownTipBuccal, "ToothCrownTipBuccal");
            }
        }

        /// <summary>
        /// A command to tip the crown of current tooth to lingual direction.
        /// </summary>
        public static RoutedCommand ToothCrownTipLingual
        {
            get
            {
                return LoadCommand(ref toothCrownTipLingual, "ToothCrownTipLingual");
            }
        }

        /// <summary>
        /// A command to expand the arch, only H_UP and H_Down.
        /// </summary> 
        public static RoutedCommand ArchExpand_H
        {
            get
            {
                // The name keeps the underscore of the property, while the backing field drops it.
                // Match the property, not the field, when renaming.
                return LoadCommand(ref archExpandH, "ArchExpand_H");
            }
        }

        /// <summary>
        /// A command to contract the arch, only H_UP and H_Down.
        /// </summary>
        public static RoutedCommand ArchContract_H
        {
            get
            {
                // Same naming rule as ArchExpand_H: the string follows the property name.
                return LoadCommand(ref archContractH, "ArchContract_H");
            }
        }

        /// <summary>
        /// A command to expand the arch because of IPR and spacing, must move two teeth simultaneously.
        /// </summary>
        public static RoutedCommand ArchExpand
        {
            // This command and ArchExpand_H are separate instances, so a handler for one never
            // fires for the other.
            get
            {
                return LoadCommand(ref archExpand, "ArchExpand");
            }
        }

        /// <summary>
        /// A command to contract the arch because of IPR and spacing, must move two teeth simultaneously.
        /// </summary>
        public static RoutedCommand ArchContract
        {
            get
            {
                return LoadCommand(ref archContract, "ArchContract");
            }
        }

        /// <summary>
        /// A command to add a new vertex in a tooth's edge.
        /// </summary>
        public static RoutedCommand AttachAndCutsAdd
        {
            get
            {
                return LoadCommand(ref attachAndCutsAdd, "AttachAndCutsAdd");
            }
        }

        /// <summary>
        /// A command to delete a vertex in a tooth's edge.
        /// </summary>
        public static RoutedCommand AttachAndCutsDelete
        {
            get
            {
                return LoadCommand(ref attachAndCutsDelete, "AttachAndCutsDelete");
            }
        }

        /// <summary>
        /// A command to reset the IPR type of inter-dental space to AUTO_ADJUST.
        /// </summary>
        public static RoutedCommand IPRAutoAdjust
        {
            get
            {
                // The three IPR type commands are distinct instances, so each needs its own
                // handler even if one method serves all three.
                return LoadCommand(ref iprAutoAdjust, "IPRAutoAdjust");
            }
        }

        /// <summary>
        /// A command to reset the IPR type of inter-dental space to KEEP_CURRENT.
        /// </summary>
        public static RoutedCommand IPRKeepCurrent
        {
            get
            {
                return LoadCommand(ref iprKeepCurrent, "IPRKeepCurrent");
            }
        }

        /// <summary>
        /// A command to reset the IPR type of inter-dental space to NONE.
        /// </summary>
        public static RoutedCommand IPRNone
        {
            get
            {
                return LoadCommand(ref iprNone, "IPRNone");
            }
        }

        /// <summary>
        /// A command to add a new inter-dental space between two teeth.
        /// </summary>
        public static RoutedCommand AddIPR
        {
            get
            {
                // AddIPR and AddSpacing have separate commands, while a single command removes
                // either kind of space.
                return LoadCommand(ref addIPR, "AddIPR");
            }
        }

        /// <summary>
        /// A command to add a new spacing between two teeth.
        /// </summary>
        public static RoutedCommand AddSpacing
        {
            get
            {
                return LoadCommand(ref addSpacing, "AddSpacing");
            }
        }

        /// <summary>
        /// A command to remove the IPR or spacing of current inter-dental space.
        /// </summary>
        public static RoutedCommand RemoveIPROrSpacing
        {
            get
            {
                return LoadCommand(ref removeIPROrSpacing, "RemoveIPROrSpacing");
            }
        }

        /// <summary>
        /// A command to lock the current tooth position.
        /// </summary>
        public static RoutedCommand LockToothPositionCommand
        {
            get
            {
                // The name includes the "Command" suffix because it follows the property name. It
                // differs from the backing field name.
                return LoadCommand(ref lockToothPosition, "LockToothPositionCommand");
            }
        }

        /// <summary>
        /// A command to unlock the current tooth position.
        /// </summary>
        public static RoutedCommand UnlockToothPositionCommand
        {
            get
            {
                return LoadCommand(ref unlockToothPosition, "UnlockToothPositionCommand");
            }
        }

        /// <summary>
        /// A command to unlock the current tooth position to movable.
        /// </summary>
        public static RoutedCommand IsMovableCommand
        {
            get
            {
                // IsMovableCommand and IsUnmovableCommand are separate from the lock and unlock
                // commands, so binding one pair does not enable the other.
                return LoadCommand(ref isMovable, "IsMovableCommand");
            }
        }

        /// <summary>
        /// A command to unlock the current tooth position to unmovable.
        /// </summary>
        public static RoutedCommand IsUnmovableCommand
        {
            get
            {
                return LoadCommand(ref isUnmovable, "IsUnmovableCommand");
            }
        }
    }
}
