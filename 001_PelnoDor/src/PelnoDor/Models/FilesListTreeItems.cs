/*
 * Tree nodes for the export file list: a base type with selection and expansion state, driver
 * nodes holding file nodes, and file nodes linked back to their driver. Setting a driver's
 * IsSelected pushes the value down to each of its files and then asks its root to refresh. Setting
 * a file's IsSelected makes its driver recompute its own state as "any child selected" and pass
 * the refresh upward, so Parent must be set before IsSelected changes.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using PelnoDor.Services;

namespace PelnoDor.Models
{
    public class TreeViewItemBase : NotificationObject
    {
        public TreeViewItemBase()
        {
            // Every node starts expanded.
            isExpanded = true;
        }

        private bool isSelected;
        public virtual bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (value != isSelected)
                {
                    isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        private bool isExpanded;

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (value != isExpanded)
                {
                    isExpanded = value;
                    RaisePropertyChanged(() => IsExpanded);
                }
            }
        }
    }

    public class FilesListDriverModel : TreeViewItemBase
    {
        private string name;

        public FilesListDriverModel()
        {
            Children = new ObservableCollection<FileModel>();
        }

        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public ObservableCollection<FileModel> Children { get; set; }

        /// <summary>
        /// Each child assignment calls back into RefreshIsSelected on this driver, which goes
        /// through the base setter rather than this override, so the change never cascades back
        /// down to the children.
        /// </summary>
        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                base.IsSelected = value;
                foreach (var item in Children)
                {
                    item.IsSelected = value;
                }
                Parent.RefreshIsSelected();
            }
        }

        public FilesListRootModel Parent { get; set; }

        internal void RefreshIsSelected()
        {
            // Uses the base setter so the children keep their own values; for example, one of
            // three files checked leaves the driver checked.
            base.IsSelected = Children.Any(c => c.IsSelected);
            Parent.RefreshIsSelected();
        }
    }

    public class FileModel : TreeViewItemBase
    {
        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                if (value != name)
                {
                    name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        public PelnoDor.Repository.FileData FileData;

        public override bool IsSelected
        {
            get { return base.IsSelected; }
            set
            {
                base.IsSelected = value;
                // The driver refreshes on every assignment, even when the value does not change.
                Parent.RefreshIsSelected();
            }
        }

        public FilesListDriverModel Parent { get; set; }
    }
}
