// Stand-in for Prism 4.1: only the members this project calls, written from its callers.
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IViewsCollection : IEnumerable<object>
    {
        bool Contains(object value);
    }

    public interface IRegion
    {
        string Name { get; }
        IViewsCollection Views { get; }
        void Add(object view);
    }

    public abstract class RegionBehavior
    {
        public IRegion Region { get; set; }

        public void Attach()
        {
            OnAttach();
        }

        protected abstract void OnAttach();
    }
}

namespace Microsoft.Practices.Prism.Regions
{
    using System.Collections;
    using System.Linq;
    using System.Windows.Controls;

    /// <summary>
    /// A named content area of a shell: the views added to it become the items of its host.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ItemsControl host;

        public Region(string name, ItemsControl host)
        {
            Name = name;
            this.host = host;
            Views = new ViewsCollection(host.Items);
        }

        public string Name { get; private set; }

        public IViewsCollection Views { get; private set; }

        public void Add(object view)
        {
            host.Items.Add(view);
        }

        private class ViewsCollection : IViewsCollection
        {
            private readonly ItemCollection items;

            public ViewsCollection(ItemCollection items)
            {
                this.items = items;
            }

            public bool Contains(object value)
            {
                return items.Contains(value);
            }

            public IEnumerator<object> GetEnumerator()
            {
                return items.Cast<object>().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }
    }
}
