/*
 * Sort state of a grid column, with None as the zero default.
 */
using System.ComponentModel.Composition;

namespace PelnoDor.Models
{
    public enum ColumnSortDirection
    {
        None=0,
        Ascending=1,
        Descending=2
    }
}
