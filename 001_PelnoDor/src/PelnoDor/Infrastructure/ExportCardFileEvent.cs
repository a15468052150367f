using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using PelnoDor.Models;

namespace PelnoDor.Infrastructure
{
    /// <summary>
    /// Published with the files chosen for export.
    /// </summary>
    public class ExportCardFileEvent : CompositePresentationEvent<IEnumerable<FileModel>>
    {
    }
}
