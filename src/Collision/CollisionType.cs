/*
 * Collision kinds; Level gives background-layer tiles None, the zero value.
 */
namespace BugGame.Collision
{
    public enum CollisionType
    {
        None,
        Passable,
        Impassable,
        Platform
    }
}
