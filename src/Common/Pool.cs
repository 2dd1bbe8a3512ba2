using System.Collections.Generic;

namespace BugGame.Common
{
    /// <summary>
    /// Something a pool can hand out again once it is no longer active.
    /// </summary>
    public interface Resettable
    {
        void SoftReset();
        bool isActive();
    }

    /// <summary>
    /// A fixed set of objects built up front; an inactive one is handed out again.
    /// </summary>
    public class Pool<T> where T : Resettable
    {
        private int capacity;
        private List<T> list;

        public Pool(int capacity)
        {
            this.capacity = capacity;
            list = new List<T>(capacity);
        }

        public void Add(T item)
        {
            list.Add(item);
        }

        /// <summary>
        /// The first object that is not active, soft-reset so that it is handed out clean; the
        /// default when every one is in use.
        /// </summary>
        public T getAvailableObject()
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (!list[i].isActive())
                {
                    list[i].SoftReset();
                    return list[i];
                }
            }
            return default(T);
        }

        public void SoftReset()
        {
            for (int i = 0; i < list.Count; i++)
            {
                list[i].SoftReset();
            }
        }

        public int Capacity
        {
            get { return capacity; }
        }

        public List<T> List
        {
            get { return list; }
        }
    }
}
