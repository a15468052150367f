namespace PelnoDor.Services
{
    /// <summary>
    /// Published through IMessageService when download files were added or removed.
    /// </summary>
    public class FilesUpdatedMessage
    {
    }

    /// <summary>
    /// Published through IMessageService when the stored drivers changed.
    /// </summary>
    public class DriversChangedMessage
    {
    }

    /// <summary>
    /// Published through IMessageService when the stored tasks changed.
    /// </summary>
    public class TasksChangedMessage
    {
    }
}
