/*
 * Root node of a selectable tree that holds driver child nodes and keeps its selection consistent
 * with them. Setting IsSelected pushes the value down to every child, while RefreshIsSelected
 * pulls state up, marking the root selected when any child is.
 */
using System.Linq;
using System.Collections.ObjectModel;

namespace PelnoDor.Models
{
    public class FilesListRootModel:TreeViewItemBase
    {
        string name;
        public FilesListRootModel()
        {
            Children = new ObservableCollection<FilesListDriverModel>();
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
        
        public ObservableCollection<FilesListDriverModel> Children
        {
            get; set;
        }

        public override bool IsSelected
        {
            get
            {
                return base.IsSelected;
            }
            set
            {
                base.IsSelected = value;
                foreach (var child in Children)
                {
                    child.IsSelected = value;
                }
            }
        }

        internal void RefreshIsSelected()
        {
            // Writes base.IsSelected directly so that the override's setter does not push the
            // value back down and overwrite the children's individual states.
            base.IsSelected = Children.Any(c => c.IsSelected);
        }
    }
}
