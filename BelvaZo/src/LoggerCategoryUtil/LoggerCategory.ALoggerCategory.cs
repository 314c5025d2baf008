/*
 * Models logger categories as a tree of nodes named by dotted paths. A category built with a
 * parent checks its name, takes the parent's path plus its own segment, and adds itself to the
 * parent's child list. Descendant queries walk the children lazily, depth first, with a visited
 * set. Equality and hashing use only Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelvaZo.LoggerCategoryUtil
{ 
    [Serializable]
    public abstract class ALoggerCategory: ILoggerCategory, IEquatable<ILoggerCategory>
    {
        public string Name { get; } = "All";

        protected ALoggerCategory()
        {
            this.ChildrenList = new List<ILoggerCategory>();
        }
        
        protected ALoggerCategory(ILoggerCategory parent, string name)
            : this()
        {
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException(nameof(name));
            this.Parent = parent ?? throw new ArgumentNullException(nameof(parent));
            // Under a parent equal to LoggerCategories.All the segment stands alone; otherwise it
            // is joined to the parent's path, e.g. parent "Net" and name "Http" give "Net.Http".
            Name = parent.Equals(LoggerCategories.All) ? name : parent.Name + "." + name;
            // Runs inside the base constructor, so the parent holds this object before any derived
            // constructor body has run.
            parent.AddChild(this);
        }
        
        public ILoggerCategory Parent { get; }
        public IEnumerable<ILoggerCategory> Children => ChildrenList; 

        public IEnumerable<ILoggerCategory> Descendants => this.SelfAndDescendants.Skip(1);

        public IEnumerable<ILoggerCategory> SelfAndDescendants {
            get
            {
                var seen = new HashSet<ILoggerCategory>();
                foreach (ILoggerCategory loggerCategory in Traversal(this, n => n.Children, seen))
                {
                    yield return loggerCategory;
                }
            }
        } 
        
        protected List<ILoggerCategory> ChildrenList { get; }

        public void AddChild(ILoggerCategory child) => this.ChildrenList.Add(child);

        public bool Contains(ILoggerCategory category)
            => this.SelfAndDescendants.Contains(category);
        
        public bool Equals(ILoggerCategory other)
            => other is ALoggerCategory aLoggerCategory && this.Equals(aLoggerCategory);

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (this == obj) return true;
            if (obj.GetType() != this.GetType()) return false;
            return this.Equals((ALoggerCategory)obj);
        }

        public override int GetHashCode() => Name.GetHashCode();

        public override string ToString() => this.Name;

        /// <summary>
        /// Compares names only; Equals(object) checks the runtime type first,
        /// Equals(ILoggerCategory) does not.
        /// </summary>
        protected bool Equals(ALoggerCategory other) => this.Name.Equals(other.Name);

        private static IEnumerable<U> Traversal<U>(U item, Func<U, IEnumerable<U>> relation, HashSet<U> seen) {
            seen.Add(item); //if item already exists, seen not modified
            yield return item;
            // ToList snapshots the children before recursing; a node already in seen is skipped,
            // so cycles end and a node reached twice is yielded once.
            foreach (var n in relation(item).ToList())
                if (!seen.Contains(n))
                    foreach (var child in Traversal(n, relation, seen))
                    {
                        yield return child;
                    }
        }
    }
}
