/*
 * Keeps calendar events in insertion order, keyed by the lowercased text of each event's date. An
 * event can be found either by that text or by its position, and at most one event is kept per
 * distinct date text.
 */
using System;
using System.Collections;
using System.Reflection;
using dmsHelper;

namespace renvevex
{
    [DefaultMember("Item")]
    public class CCalanderEvents : IObjectRepository, IEnumerable
    {
        private System.Collections.Specialized.OrderedDictionary moCalanderEvents;
        private IPersistContext moPersistCtx;
        private IQuery moQuery;

        public void Add(CCalanderEvent poCalanderEvent)
        {
            // The key comes from EventDate.ToString(), which follows the current culture's date
            // format, so lookups must build their key the same way. A second event with the same
            // date and time is silently ignored.
            string psIndexKey = poCalanderEvent.EventDate.ToString();
            if (!this.Exist(psIndexKey))
            {
               moCalanderEvents.Add(psIndexKey.ToLower(), poCalanderEvent);
            }
        }

        /// <summary>
        /// Returns false for an out-of-range position, which it detects by catching the exception
        /// the indexer throws.
        /// </summary>
        public bool Exist(int piIndexKey)
        {
            try
            {
                CCalanderEvent poObject = (CCalanderEvent)moCalanderEvents[piIndexKey];
            }
            catch
            {
                return (false);
            }
            return (true);
        }

        public bool Exist(string psIndexKey)
        {
           return (moCalanderEvents.Contains(psIndexKey.ToLower()));
        }

        public void Remove(string psIndexKey)
        {
            if (moCalanderEvents.Contains(psIndexKey.ToLower()))
            {
                moCalanderEvents.Remove(psIndexKey.ToLower());
            }
        }

        /// <summary>
        /// Indexes at or past Count are ignored.
        /// </summary>
        public void Remove(int piIndexKey)
        {
            if (piIndexKey < moCalanderEvents.Count)
                moCalanderEvents.RemoveAt(piIndexKey);
        }

        public CCalanderEvent Item(int piIndexKey)
        {
            return (CCalanderEvent)moCalanderEvents[piIndexKey];
        }

        public CCalanderEvent Item(string psIndexKey)
        {
            return (CCalanderEvent)moCalanderEvents[psIndexKey.ToLower()];
        }

        public int Count
        {
            get
            {
                return moCalanderEvents.Count;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return moCalanderEvents.Values.GetEnumerator(); 
        }

        public IQuery Filter
        {
            get
            {
                return moQuery;
            }
            set
            {
                moQuery = value;
            }
        }

        /// <summary>
        /// The dictionary is replaced rather than emptied, so an enumerator taken earlier keeps
        /// reading the old events.
        /// </summary>
        public void Clear()
        {
            moCalanderEvents = new System.Collections.Specialized.OrderedDictionary();
        }

        public CCalanderEvents() { 
            moCalanderEvents = new System.Collections.Specialized.OrderedDictionary();
        }

        public void Init(IPersistContext poPersistContext, DependencyTypeEnum peDependencyType,
                                    int plReferenceID = 0, bool CacheObject = false, string psObjectSpaceID = "")
        {
            this.moPersistCtx = poPersistContext;
        }
    }
}
