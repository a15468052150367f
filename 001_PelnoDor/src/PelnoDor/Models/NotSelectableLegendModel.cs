/*
 * Legend entry that never reports selection: IsSelected always reads false, and assignments are
 * ignored.
 */
namespace PelnoDor.Models
{
    public class NotSelectableLegendModel:LegendModel
    {
        public override bool IsSelected
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
