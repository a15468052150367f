/*
 * Bindable legend entry holding a count, a colour, a description and a selection flag. Each setter
 * ignores a value equal to the current one and otherwise raises PropertyChanged for that property
 * through Prism's NotificationObject.
 */
using System.Windows.Media;
using Microsoft.Practices.Prism.ViewModel;

namespace PelnoDor.Models
{
    public class LegendModel:NotificationObject
    {
        private int currentCount;
        private Color colorDenotation;
        private string description;
        private bool isSelected;

        public LegendModel()
        {
            // Count starts at -1 rather than 0, so a first assignment of 0 still raises
            // PropertyChanged.
            currentCount = -1;
            description = "...";
        }

        public int Count
        {
            get { return currentCount; }
            set
            {
                if (currentCount == value)
                    return;
                currentCount = value;
                RaisePropertyChanged(() => Count);
            }
        }

        public Color ColorDenotation
        {
            get { return colorDenotation; }
            set
            {
                if (colorDenotation == value)
                    return;
                colorDenotation = value;
                RaisePropertyChanged(() => ColorDenotation);
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                if (description == value)
                    return;
                description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        /// <summary>
        /// Virtual so that a derived legend can replace the selection behaviour.
        /// </summary>
        public virtual bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
