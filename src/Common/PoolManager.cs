/*
 * Preallocates fixed pools of entities and events, all built on one texture, and hands out pooled
 * objects that are already positioned and activated. SoftReset resets both pools and marks every
 * pooled object inactive, so the same objects can be reused for another stage without new
 * allocations.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BugGame.Collision;
using BugGame.LevelProcessing;
using BugGame.Gameplay;

namespace BugGame.Common
{
    public class PoolManager : Resettable
    {
        Pool<Entity> entityPool;

        Pool<Event> eventPool;

        /// <summary>
        /// The pool sizes come from Global.EntityPoolSize and Global.EventPoolSize, so those must
        /// be assigned before construction. Each pool is filled to its capacity up front.
        /// </summary>
        public PoolManager(Texture2D texture)
        {
            entityPool = new Pool<Entity>(Global.EntityPoolSize);
            for (int i = 0; i < entityPool.Capacity; i++)
            {
                entityPool.Add(new Entity(texture));
            }
            eventPool = new Pool<Event>(Global.EventPoolSize);
            for (int i = 0; i < eventPool.Capacity; i++)
            {
                eventPool.Add(new Event(texture));
            }
        }

        /// <summary>
        /// Both pools are reset first, then every pooled object is deactivated, including ones
        /// still in use.
        /// </summary>
        public void SoftReset()
        {
            entityPool.SoftReset();
            eventPool.SoftReset();
            for (int i = 0; i < entityPool.List.Count; i++)
            {  
               entityPool.List[i].Active = false;
            }
            for (int i = 0; i < eventPool.List.Count; i++)
            {
                eventPool.List[i].Active = false;
            }
        }
        public bool isActive()
        {
            return true;
        }
        #region Get Available objects
        /// <summary>
        /// Position is set before Activate is called with the same location and a right-facing
        /// direction. Both getters follow this pattern.
        /// </summary>
        public Entity getAvailableEntity(Vector2 location, string type, Level level)
        {
            Entity e = entityPool.getAvailableObject();
            e.Position = location;
            e.Activate(location, type, level, Facing.right);
            return e;
        }

        public Event getAvailableEvent(Vector2 location, string type, Level level)
        {
            Event e = eventPool.getAvailableObject();
            e.Position = location;
            e.Activate(location, type, level, Facing.right);
            return e;
        }
        #endregion
    }
}
