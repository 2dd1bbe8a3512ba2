/*
 * Directions to face; Level activates the player facing right, the default.
 */
namespace BugGame.Gameplay
{
    public enum Facing
    {
        right,
        left,
        down
    }
}
