/*
 * Resolves overlaps between game entities and level tiles, and between pairs of entities, by
 * pushing a movable entity out of an impassable hitbox along the axis of smaller overlap and then
 * telling both sides through hit callbacks. On the level path, HandleCollisions takes the 3x3
 * block of tiles around an entity's hitbox center. It first resolves merged runs of floor tiles
 * below and wall tiles in front, narrowing the block so those tiles are not handled again. It then
 * handles the remaining tiles one by one and records the hitbox bottom for the next call. On the
 * pair path, a player and an event first go through crystal pickup, tunnel colour switching and
 * end-tile checks before any push. The handler keeps no state of its own; everything it reads or
 * changes lives in the entities and the Level.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Linq;
using BugGame.Common;
using BugGame.Gameplay;
using BugGame.LevelProcessing;
using BugGame.Physics;
using BugGame.ScreenManagerGroup;
using Microsoft.Xna.Framework;

#endregion

namespace BugGame.Collision
{
    /// <summary>
    /// Has no fields, so one instance can serve every list and level; results depend only on the
    /// arguments passed in.
    /// </summary>
    public class CollisionHandler
    {
        #region Constructors

        public CollisionHandler()
        {
        }

        #endregion

        #region Public Methods

        public void resolveCollisionWithLevel(List<PhysicsEntity> groupA, Level level)
        {
            for (int a = 0; a < groupA.Count; a++)
            {
                // Each entity is resolved against the level on its own; entities in the list are
                // not tested against each other here.
                HandleCollisions(groupA[a], level);
            }
        }

        public void resolveCollisionWithLevel(List<Event> groupA, Level level)
        {
            for (int a = 0; a < groupA.Count; a++)
            {
                HandleCollisions(groupA[a], level);
            }
        }

        public void resolveCollisionWithLevel(List<Player> groupA, Level level)
        {
            for (int a = 0; a < groupA.Count; a++)
            {
                // A Player is passed to the PhysicsEntity overload of HandleCollisions, so players
                // take the same tile path as any other physics entity.
                Player player = groupA[a];

                HandleCollisions(player, level);
            }
        }

        #endregion

        #region Private Methods

        private void HandleCollision(Player a, Event b)
        {
            Player p = a;
            Event bugEvent = b;

            // A crystal is collected on any hitbox overlap and the method returns at once, so a
            // collected crystal never pushes the player in the same call.
            if (bugEvent.Type == EVENT_ID.CRYSTAL)
            {
                Rectangle playerHitBox = p.HitboxWorld();
                if (playerHitBox.Intersects(bugEvent.HitboxWorld()))
                {
                    p.AddCrystal(bugEvent);
                    return;
                }
            }
            // Start tiles, crystals with no collision type and water splashes never affect the
            // player here, whether or not they overlap.
            if (bugEvent.StartTile || (bugEvent.Type == EVENT_ID.CRYSTAL && bugEvent.CollisionType == CollisionType.None) || bugEvent.Type == EVENT_ID.WATER_SPLASH)
            {
                return;
            }
            if (bugEvent.InsideTunnel > Enums.TunnelPosition.None)
            {
                Rectangle eventBB = bugEvent.HitboxWorld();
                Rectangle playerBB = p.HitboxWorld();
                // Tunnel switching fires only once the player's hitbox center lies inside the
                // event's hitbox, not on first touch.
                if (eventBB.Contains(playerBB.Center))
                {
                    // The world colour works as a two-state switch: white plus a tunnel Start
                    // event turns it black with hollow tiles off, and black plus any later tunnel
                    // position turns it back. Every other case also returns, so a tunnel event
                    // whose hitbox holds the player's center never pushes the player.
                    if (p.Level.color == Color.White && bugEvent.InsideTunnel == Enums.TunnelPosition.Start)
                    {
                        p.Level.TurnColor(Color.Black);
                        p.Level.TurnHollowTiles(false);
                        return;
                    }
                    else if (p.Level.color == Color.Black && bugEvent.InsideTunnel > Enums.TunnelPosition.Start)
                    {
                        p.Level.TurnColor(Color.White);
                        p.Level.TurnHollowTiles(true);
                        return;
                    }
                    return;
                }
            }
            // The end-tile branch only runs when the event has a warp location; reaching it stops
            // all audio, plays the level-up sound and hands the event to the player through
            // EndTile.
            if (bugEvent.EndTile && bugEvent.WarpLocation != null)
            {
                Rectangle playerBB = p.HitboxWorld();
                if (playerBB.Intersects(bugEvent.HitboxWorld()))
                {
                    ScreenManager.audioManager.StopAllSounds();
                    ScreenManager.audioManager.PlaySoundIfNotPlaying("bug_game_levelup2");
                    p.EndTile = bugEvent;
                    return;
                }
            }
            // Overlaps are pushed out only when both sides have a collision type and are active.
            if (a == null || b == null || a.CollisionType == CollisionType.None || b.CollisionType == CollisionType.None || !a.Active || !b.Active)
            {
                return;
            }

            // The depth is added straight onto a's position below, so it holds the signed distance
            // that moves a out of b along each axis.
            Vector2 depth = RectangleExtensions.GetIntersectionDepth(a.HitboxWorld(), b.HitboxWorld());

            if (depth != Vector2.Zero)
            {
                float absDepthX = Math.Abs(depth.X);
                float absDepthY = Math.Abs(depth.Y);
                // Kept so the recursive re-check below runs only when this call actually moved a.
                Vector2 positionBefore = a.Position;

                // Resolve the collision along the shallow axis.
                if (absDepthY < absDepthX)
                {
                    // Only an impassable event pushes, and only a movable player is pushed; for
                    // any other pair the overlap is left and only the callbacks fire.
                    if (b.CollisionType == CollisionType.Impassable && a.Movable)
                    {
                        a.Position = new Vector2(a.Position.X, a.Position.Y + depth.Y);
                    }
                }
                else if (b.CollisionType == CollisionType.Impassable && a.Movable)
                {
                    a.Position = new Vector2(a.Position.X + depth.X, a.Position.Y);
                }
                // Called whether or not a push happened, so passable and fixed overlaps still
                // report contact. On a tie between the depths the push goes along X while the
                // callbacks report a top or bottom contact.
                handleHitCallbacks(a, b, absDepthX, absDepthY);
                // Checked again only after a moved; an overlap that nothing moves would repeat
                // forever.
                if (a.Position != positionBefore)
                {
                    HandleCollision(a, b);
                }
            }
        }

        /// <summary>
        /// Picks one side pair by comparing overlap depths, then uses the hitbox positions to
        /// decide which entity is on which side. Screen Y grows downward, so a larger Y means lower
        /// on screen.
        /// </summary>
        private void handleHitCallbacks(Entity a, Entity b, float depthX, float depthY)
        {
            if (depthY <= depthX)
            {
                // Example: a's hitbox top at Y 40 and b's at Y 24 puts a below b, so a's top
                // struck b's bottom.
                if (a.HitboxWorld().Y > b.HitboxWorld().Y)
                {
                    a.hitTop(b);
                    b.hitBottom(a);
                }
                else
                {
                    b.hitTop(a);
                    a.hitBottom(b);
                }
            }
            else if (depthY > depthX)
            {
                // Same rule on X: the entity whose hitbox starts further right was struck on its
                // left side.
                if (a.HitboxWorld().X > b.HitboxWorld().X)
                {
                    a.hitLeft(b);
                    b.hitRight(a);
                }
                else
                {
                    a.hitRight(b);
                    b.hitLeft(a);
                }
            }
        }

        /// <summary>
        /// The general pair routine that any two entities reach. For a player and an event in
        /// either order it applies the same start-tile, tunnel and end-tile rules as the Player
        /// overload, but it has no crystal-pickup branch.
        /// </summary>
        private void HandleCollision(Entity a, Entity b)
        {
            if (a != null && b != null)
            {
                if ((a is Player && b is Event) || (a is Event && b is Player))
                {
                    Event bugEvent;
                    Player p;

                    // Works out which argument is the event so the checks below do not depend on
                    // argument order.
                    if (a is Event)
                    {
                        bugEvent = (Event)a;
                        p = (Player)b;
                    }
                    else
                    {
                        bugEvent = (Event)b;
                        p = (Player)a;
                    }
                    if (bugEvent.StartTile || (bugEvent.Type == EVENT_ID.CRYSTAL && bugEvent.CollisionType == CollisionType.None) || bugEvent.Type == EVENT_ID.WATER_SPLASH)
                    {
                        return;
                    }
                    if (bugEvent.InsideTunnel > Enums.TunnelPosition.None)
                    {
                        Rectangle eventBB = bugEvent.HitboxWorld();
                        // Unlike the Player overload, this tunnel test fires on any overlap rather
                        // than only once the player's center is inside.
                        if (eventBB.Intersects(p.HitboxWorld()))
                        {
                            if (p.Level.color == Color.White && bugEvent.InsideTunnel == Enums.TunnelPosition.Start)
                            {
                                p.Level.TurnColor(Color.Black);
                                p.Level.TurnHollowTiles(false);
                                return;
                            }
                            else if (p.Level.color == Color.Black && bugEvent.InsideTunnel > Enums.TunnelPosition.Start)
                            {
                                p.Level.TurnColor(Color.White);
                                p.Level.TurnHollowTiles(true);
                                return;
                            }
                            return;
                        }
                    }
                    if (bugEvent.EndTile && bugEvent.WarpLocation != null)
                    {
                        Rectangle playerBB = p.HitboxWorld();
                        if (playerBB.Intersects(bugEvent.HitboxWorld()))
                        {
                            ScreenManager.audioManager.StopAllSounds();
                            ScreenManager.audioManager.PlaySoundIfNotPlaying("bug_game_levelup2");
                            p.EndTile = bugEvent;
                            return;
                        }
                    }
                }
            }
            // The a == b check skips an entity paired with itself, which happens when the same
            // list is passed as both groups.
            if (a == null || b == null || a == b || a.CollisionType == CollisionType.None || b.CollisionType == CollisionType.None || !a.Active || !b.Active)
            {
                return;
            }

            Vector2 depth = RectangleExtensions.GetIntersectionDepth(a.HitboxWorld(), b.HitboxWorld());

            if (depth != Vector2.Zero)
            {
                float absDepthX = Math.Abs(depth.X);
                float absDepthY = Math.Abs(depth.Y);
                Vector2 positionBefore = a.Position;

                // Resolve the collision along the shallow axis.
                if (absDepthY < absDepthX)
                {
                    // Only a is ever moved; b stays put even when it is movable, so a pair seen in
                    // both orders can move both entities.
                    if (b.CollisionType == CollisionType.Impassable && a.Movable)
                    {
                        a.Position = new Vector2(a.Position.X, a.Position.Y + depth.Y);
                    }
                }
                else if (b.CollisionType == CollisionType.Impassable && a.Movable)
                {
                    a.Position = new Vector2(a.Position.X + depth.X, a.Position.Y);
                }
                handleHitCallbacks(a, b, absDepthX, absDepthY);
                // Checked again only after a moved; an overlap that nothing moves would repeat
                // forever.
                if (a.Position != positionBefore)
                {
                    HandleCollision(a, b);
                }
            }
        }

        /// <summary>
        /// Every element of groupA is tried against every element of groupB through the general
        /// Entity overload.
        /// </summary>
        public void resolveCollisionWithGroups(List<Entity> groupA, List<Entity> groupB)
        {
            for (int a = 0; a < groupA.Count; a++)
            {
                for (int b = 0; b < groupB.Count; b++)
                {
                    HandleCollision(groupA[a], groupB[b]);
                }
            }
        }

        public void resolveCollisionWithGroups(List<Player> groupA, List<Event> groupB)
        {
            for (int a = 0; a < groupA.Count; a++)
            {
                for (int b = 0; b < groupB.Count; b++)
                {
                    // With these static types, overload resolution picks the Player/Event
                    // overload, so the crystal pickup and the center-based tunnel test apply on
                    // this path.
                    HandleCollision(groupA[a], groupB[b]);
                }
            }
        }

        /// <summary>
        /// Only events whose Type is one of the listed strings take part, on both sides. The inner
        /// index starts at a + 1, so when the same list is passed twice each pair is visited once
        /// and no event meets itself.
        /// </summary>
        public void resolveCollisionWithGroups(List<Event> groupA, List<Event> groupB)
        {
            for (int a = 0; a < groupA.Count; a++)
            {
                if (groupA[a] != null)
                {
                    if (groupA[a].Type == "426" || groupA[a].Type == "341" || groupA[a].Type == "344" || groupA[a].Type == "345" || groupA[a].Type == "1956" || groupA[a].Type == "2041" || groupA[a].Type == "2126" || groupA[a].Type == "2551")
                    {
                        for (int b = a + 1; b < groupB.Count; b++)
                        {
                            if (groupB[b] != null)
                            {
                                if (groupB[b].Type == "426" || groupB[b].Type == "341" || groupB[b].Type == "344" || groupB[b].Type == "345" || groupB[b].Type == "1956" || groupB[b].Type == "2041" || groupB[b].Type == "2126" || groupB[b].Type == "2551")
                                {
                                    HandleCollision(groupA[a], groupB[b]);
                                }
                            }
                        }
                    }
                }
            }
        }

        private void HandleCollisions(PhysicsEntity entity, Level level)
        {
            // An entity with this type string skips the early exit, so it goes through the bounds
            // and tile checks below even when it has no collision type or is inactive.
            if (entity != null && entity.Type == "1962")
            {
                // Deleted up when we touch the end tile, not before
            }
            else if (entity == null || entity.CollisionType == CollisionType.None || !entity.Active)
            {
                return;
            }

            if (entity is Event)
            {
                // Events that leave the level are removed instead of resolved. There is no check
                // on the top edge. With 20 tiles of width 16, an event at X 321 or at X -17 is
                // removed.
                if (entity.Position.X < -1 * Global.TileSizeX || entity.Position.X > level.Width * Global.TileSizeX || entity.Position.Y > level.Height * Global.TileSizeY)
                {
                    level.removeEvent(entity as Event);
                    return;
                }
            }

            Rectangle bounds = entity.HitboxWorld();

            int left = (int)Math.Floor((float)bounds.Left / Global.TileSizeX) - 1;
            int right = (int)Math.Ceiling((float)bounds.Right / Global.TileSizeX) + 1;
            int top = (int)Math.Floor((float)bounds.Top / Global.TileSizeY) - 1;
            int bottom = (int)Math.Ceiling((float)bounds.Bottom / Global.TileSizeY) + 1;

            // The search area becomes the 3x3 block around the tile holding the hitbox center. A
            // center in tile (10, 5) gives columns 9 to 11 and rows 4 to 6.
            Vector2 currentTile = level.convertPositionToTilePosition(new Vector2(entity.HitboxWorld().Center.X, entity.HitboxWorld().Center.Y));
            left = (int)currentTile.X - 1;
            right = (int)currentTile.X + 1;
            top = (int)currentTile.Y - 1;
            bottom = (int)currentTile.Y + 1;

            // Check the tiles below.
            CheckTilesBelow(entity, level, ref bounds, left, right, ref bottom);

            // Check tile in front of you
            if (entity.Velocity.X >= 0)
            {
                // Only the column on the side of travel is checked as a wall; standing still
                // counts as moving right. The bound is passed by ref so a resolved column can be
                // dropped from the loop below.
                CheckTilesInFront(entity, level, ref bounds, top, bottom, ref right);
            }
            else if (entity.Velocity.X < 0)
            {
                CheckTilesInFront(entity, level, ref bounds, top, bottom, ref left);
            }

            // For each potentially colliding tile
            for (int y = top; y <= bottom; ++y)
            {
                for (int x = left; x <= right; ++x)
                {
                    // If this tile is collidable
                    Entity tile = level.getTile(x, y);
                    // Tiles outside the level or inactive are skipped; getTile may return null for
                    // empty cells.
                    if (tile != null && tile.Active)
                    {
                        CollisionType tileCollision = tile.CollisionType;
                        if (tileCollision != CollisionType.None)
                        {
                            // Determine collision depth (with direction) and magnitude
                            Rectangle tileBounds = tile.HitboxWorld();
                            Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, tileBounds);

                            if (depth != Vector2.Zero)
                            {
                                float absDepthX = Math.Abs(depth.X);
                                float absDepthY = Math.Abs(depth.Y);

                                // Resolve the collision along the shallow axis.
                                if (absDepthY < absDepthX || tileCollision == CollisionType.Platform)
                                {
                                    if (tileCollision == CollisionType.Impassable && entity.Movable)
                                    {
                                        entity.Position = new Vector2(entity.Position.X, entity.Position.Y + depth.Y);
                                        // The hitbox is refreshed after every push so each later
                                        // tile in the block is measured against the moved
                                        // position.
                                        bounds = entity.HitboxWorld();
                                    }
                                }
                                else if (tileCollision == CollisionType.Impassable && y != bottom && entity.Movable)
                                {
                                    // Tiles in the bottom row never push sideways, so small seams
                                    // in the floor do not catch the entity on the X axis.
                                    entity.Position = new Vector2(entity.Position.X + depth.X, entity.Position.Y);
                                    bounds = entity.HitboxWorld();
                                }

                                handleHitCallbacks(entity, tile, absDepthX, absDepthY);
                            }
                        }
                        else if (tile.Type == "92" && entity.Type != "1956" && entity.Type != "2041")
                        {
                            // Tiles of this type string have no collision type, yet an overlap
                            // still reports a bottom contact for every entity type except the two
                            // excluded ones.
                            if (tile.HitboxWorld().Intersects(entity.HitboxWorld()))
                            {
                                entity.hitBottom(tile);
                            }
                        }
                    }
                }
            }
            // Stored for CheckTilesBelow, which on the next call compares it with the new bottom
            // to tell whether the entity stayed level.
            entity.PreviousBottom = bounds.Bottom;
        }

        /// <summary>
        /// Treats the column in front of the entity as one wall. Vertically adjacent impassable
        /// tiles are merged into a single rectangle, so the entity slides along the whole column
        /// instead of snagging on the seams between tiles.
        /// </summary>
        private void CheckTilesInFront(PhysicsEntity entity, Level level, ref Rectangle bounds, int topTile, int bottomTile, ref int tileInFrontOfYou)
        {
            Rectangle totalTileBounds = Rectangle.Empty;
            int lastY = -1;
            Entity collidedWith = null;

            for (int y = topTile; y <= bottomTile; ++y)
            {
                Entity tile = level.getTile(tileInFrontOfYou, y);
                if (tile != null && tile.Active)
                {
                    if (tile.CollisionType == CollisionType.Impassable)
                    {
                        // The merged rectangle keeps the first tile's X, Y and width and grows in
                        // height only while each new impassable tile sits directly under the
                        // previous one. An impassable tile after a gap is left out.
                        if (totalTileBounds == Rectangle.Empty)
                        {
                            lastY = y;
                            totalTileBounds = tile.HitboxWorld();
                        }
                        else if (lastY == y - 1)
                        {
                            lastY = y;
                            totalTileBounds = new Rectangle(totalTileBounds.X, totalTileBounds.Y, totalTileBounds.Width, totalTileBounds.Height + tile.HitboxWorld().Height);
                        }
                        // The callback target is the tile in the second row of the window, the row
                        // level with the hitbox center when the window starts one row above it.
                        if (y == topTile + 1)
                        {
                            collidedWith = tile;
                        }
                    }
                }
            }

            // Acts only when at least two tiles were merged; with tiles 16 high, a merged height
            // of 32 qualifies and a single 16-high tile is left to the per-tile loop.
            if (totalTileBounds.Height > Global.TileSizeY)
            {
                Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, totalTileBounds);

                if (depth != Vector2.Zero)
                {
                    float absDepthX = Math.Abs(depth.X);
                    float absDepthY = Math.Abs(depth.Y);
                    // Resolve the collision along the shallow axis.

                    if (absDepthX > absDepthY)
                    {
                        // A deeper X overlap means the contact is really vertical, so the wall is
                        // left to the per-tile loop.
                        return;
                    }
                    else
                    {
                        entity.Position = new Vector2(entity.Position.X + depth.X, entity.Position.Y);
                        bounds = entity.HitboxWorld();

                        // Moving right or standing lowers the right bound and moving left raises
                        // the left bound, so the resolved column drops out of the per-tile loop.
                        if (entity.Velocity.X >= 0)
                        {
                            tileInFrontOfYou -= 1;
                        }
                        else
                        {
                            tileInFrontOfYou += 1;
                        }

                        // If no impassable tile sat in the second row, collidedWith is still null
                        // when it is passed here.
                        handleHitCallbacks(entity, collidedWith, absDepthX, absDepthY);
                    }
                }
            }
        }

        /// <summary>
        /// Treats the row under the entity as one floor. Horizontally adjacent solid tiles are
        /// merged so the entity can run across tile seams without catching, and the row is removed
        /// from the later per-tile loop once resolved here.
        /// </summary>
        private void CheckTilesBelow(PhysicsEntity entity, Level level, ref Rectangle bounds, int leftTile, int rightTile, ref int bottomTile)
        {
            Rectangle combinedTileBounds = Rectangle.Empty;

            int lastX = -1;
            Entity collidedWith = null;

            // Fast path for running above the speed limit at a steady height, with solid tiles at
            // both ends of the row and nothing between them: the row is dropped and the entity is
            // kept from falling into the one-tile gap.
            if (Math.Abs(entity.Velocity.X) > Global.maxVelocityX)
            {
                if (Math.Abs(entity.PreviousBottom - entity.HitboxWorld().Bottom) <= 2)
                {
                    Entity topLeftTile = level.getTile(leftTile, bottomTile);
                    Entity middleTile = level.getTile(leftTile + 1, bottomTile);
                    Entity topRightTile = level.getTile(rightTile, bottomTile);
                    if (topLeftTile != null && topRightTile != null && topLeftTile.CollisionType == CollisionType.Impassable)
                    {
                        if (middleTile == null || middleTile.CollisionType == CollisionType.None)
                        {
                            if (topRightTile.CollisionType == CollisionType.Impassable)
                            {
                                bottomTile -= 1;
                                // Snaps Y down to a multiple of the tile height. With tiles 16
                                // high, Y 37 becomes 37 - 5 = 32.
                                entity.Position = new Vector2(entity.Position.X, entity.Position.Y - (entity.Position.Y % Global.TileSizeY));
                                return;
                            }
                        }
                    }
                }
            }

            Entity movingTile = null;

            for (int x = leftTile; x <= rightTile; ++x)
            {
                Entity tile = level.getTile(x, bottomTile);
                if (tile != null && tile.Active)
                {
                    if (tile.CollisionType != CollisionType.None)
                    {
                        // A tile with a Path is remembered so a moving platform gets the contact
                        // callback even when it is not the middle tile. If several have one, the
                        // last in the row wins.
                        if (tile.Path != null)
                        {
                            movingTile = tile;
                        }

                        if (combinedTileBounds == Rectangle.Empty)
                        {
                            lastX = x;
                            combinedTileBounds = tile.HitboxWorld();
                        }
                        else if (lastX == x - 1)
                        {
                            lastX = x;
                            combinedTileBounds = new Rectangle(combinedTileBounds.X, combinedTileBounds.Y, combinedTileBounds.Width + tile.HitboxWorld().Width, combinedTileBounds.Height);
                        }
                        if (x == leftTile + 1)
                        {
                            collidedWith = level.getTile(x, bottomTile);
                        }
                    }
                }
            }

            // Acts only when at least two adjacent solid tiles were merged; a lone tile is left to
            // the per-tile loop.
            if (combinedTileBounds.Width > Global.TileSizeX)
            {
                Vector2 depth = RectangleExtensions.GetIntersectionDepth(bounds, combinedTileBounds);

                if (depth != Vector2.Zero)
                {
                    float absDepthX = Math.Abs(depth.X);
                    float absDepthY = Math.Abs(depth.Y);

                    // Resolve the collision along the shallow axis.
                    if (absDepthY > absDepthX)
                    {
                        // A deeper Y overlap means a side contact, which this method leaves to the
                        // wall and per-tile checks.
                        return;
                    }
                    else
                    {
                        entity.Position = new Vector2(entity.Position.X, entity.Position.Y + depth.Y);
                        bounds = entity.HitboxWorld();

                        // Shrinking the bottom bound removes this row from the per-tile loop and
                        // from the wall column scan, which runs after this method.
                        bottomTile -= 1;

                        if (movingTile != null)
                        {
                            handleHitCallbacks(entity, movingTile, absDepthX, absDepthY);
                        }
                        else
                        {
                            // Without a moving tile, the callback goes to the middle tile of the
                            // row, which may be null when that cell is empty or has no collision
                            // type.
                            handleHitCallbacks(entity, collidedWith, absDepthX, absDepthY);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
