// The player's ways of moving, and a mode together with what it returns to when it ends.

namespace PlayerMovement
{
    public enum MovementMode
    {
        None,
        Walking,
        WalkNoFly,
        Flying,
        Swimming,
        Riding
    }

    public class MovementModeInformation
    {
        public MovementMode movementMode;
        // Whether the game may leave this mode by itself (the flight timer running out, water).
        public bool canCancel;
        // The mode to go back to when this one ends; null goes back to walking.
        public MovementModeInformation movementModeToReturn;
        // The ridden animal while riding.
        public Rideable mountedAnimal;

        public static MovementModeInformation GetSimpleType(MovementMode mode, bool canCancel, MovementModeInformation currentInformation = null)
        {
            MovementModeInformation information = new MovementModeInformation();
            information.movementMode = mode;
            information.canCancel = canCancel;
            information.movementModeToReturn = currentInformation;
            return information;
        }

        public static MovementModeInformation GetRidingMovementMode(Rideable mountedAnimal, MovementModeInformation movementModeToReturn)
        {
            MovementModeInformation information = GetSimpleType(MovementMode.Riding, false, movementModeToReturn);
            information.mountedAnimal = mountedAnimal;
            return information;
        }
    }
}
